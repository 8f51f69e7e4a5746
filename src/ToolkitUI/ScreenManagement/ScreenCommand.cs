/*
 * Describes a show or hide request for one screen or a group of screens. A command built from an
 * id lists the screens it still needs and becomes ready once LinkScreen has supplied each of them.
 * A command built from a screen instance is ready at once. IsTransitionEnd then reports whether
 * every linked screen has finished animating.
 */
using System;
using System.Collections.Generic;
using Core;

namespace ToolkitUI.ScreenManagement
{
	public class ScreenCommand
	{
        public enum EScreenCommand
	    {
            Show,
            Hide,
	    }

        private const string TAG = "ScreenCommand";

	    private EScreenCommand mCommand;
	    private BaseScreen mScreen;
        private List<BaseScreen> mSubScreenList = new List<BaseScreen>();

        private HashSet<EScreen> mScreenNeeded = new HashSet<EScreen>();

        private bool mIsReady;

	    public ScreenCommand(EScreenCommand aCommand, EScreen aScreenId)
	    {
	        mCommand = aCommand;
            AddToGroup(aScreenId);
	        mIsReady = false;
	    }

        /// <summary>
        /// Only this constructor sets Screen; commands built from an id keep it null and expose
        /// their screens through ScreenList.
        /// </summary>
        public ScreenCommand(EScreenCommand aCommand, BaseScreen aScreen)
        {
            mCommand = aCommand;
            mScreen = aScreen;
            mSubScreenList.Add(mScreen);
            mIsReady = true;
        }

        public EScreenCommand Command => mCommand;

        public BaseScreen Screen => mScreen;

        public bool IsReady => mIsReady;

        public List<BaseScreen> ScreenList => mSubScreenList;

        public void AddToGroup(EScreen aScreenId)
        {
            // Adding an id that is already pending changes nothing; a new one makes the command
            // not ready again.
            if (!mScreenNeeded.Contains(aScreenId)) {
                mScreenNeeded.Add(aScreenId);
                mIsReady = false;
            }
        }

        public void LinkScreen(BaseScreen aScreen)
        {
            if (mScreenNeeded.Contains(aScreen.ScreenId))
            {
                mSubScreenList.Add(aScreen);
                mScreenNeeded.Remove(aScreen.ScreenId);

                mIsReady = mScreenNeeded.Count == 0;
            }
        }

        public bool IsTransitionEnd()
        {
            for (int i = 0; i < this.mSubScreenList.Count; i++)
            {
                if (this.mSubScreenList[i].IsTransitionning)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
