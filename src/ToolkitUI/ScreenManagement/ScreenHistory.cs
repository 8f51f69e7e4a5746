using System.Collections.Generic;

namespace ToolkitUI.ScreenManagement
{
    /// <summary>
    /// Stack of the shown screens kept for back navigation; the top entry is the current screen.
    /// Only screens whose history mode is not EScreenHistory.None are recorded.
    /// </summary>
    public class ScreenHistory
    {
        public struct SScreenInfo
        {
            public EScreen mScreenId;
            public object mScreenParameters;
        }

        private readonly List<SScreenInfo> mHistory = new List<SScreenInfo>();

        public void Register(IBaseScreen aScreen, object aParameters)
        {
            if (aScreen.History == EScreenHistory.None)
            {
                return;
            }

            mHistory.Add(new SScreenInfo
            {
                mScreenId = aScreen.ScreenId,
                mScreenParameters = aParameters
            });
        }

        public bool HaveHistory()
        {
            return mHistory.Count > 0;
        }

        /// <summary>
        /// Returns the top entry without removing it; Unregister removes it.
        /// </summary>
        public SScreenInfo Back()
        {
            return mHistory[mHistory.Count - 1];
        }

        public void Unregister()
        {
            mHistory.RemoveAt(mHistory.Count - 1);
        }

        /// <summary>
        /// Removes entries from the top until aScreenId is on top. If it is not in the history, the
        /// history ends up empty.
        /// </summary>
        public void PopUntil(EScreen aScreenId)
        {
            while (mHistory.Count > 0 && mHistory[mHistory.Count - 1].mScreenId != aScreenId)
            {
                mHistory.RemoveAt(mHistory.Count - 1);
            }
        }
    }
}
