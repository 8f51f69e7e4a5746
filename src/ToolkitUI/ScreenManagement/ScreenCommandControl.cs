using System;
using System.Collections;
using System.Collections.Generic;

namespace ToolkitUI.ScreenManagement
{
    /// <summary>
    /// Queue of screen show and hide commands. One command is started per ProcessCommand call,
    /// and only once the screens of the previous one have finished their transition; starting a
    /// command raises OnCommandShow or OnCommandHide for each of its screens, in order.
    /// While grouping, commands are collected instead: all shows of the group form one command and
    /// all hides another, so their screens change together. SendPending queues the group once
    /// every screen it waits for has been created.
    /// </summary>
    public class ScreenCommandControl
    {
        private readonly Queue<ScreenCommand> mCommandQueue = new Queue<ScreenCommand>();
        private ScreenCommand mCurrentCommand;

        private bool mIsGrouping;
        private List<ScreenCommand> mGroupCommands = new List<ScreenCommand>();

        /// <summary>
        /// Grouped commands not yet queued, of the open group and of ended groups still waiting
        /// for their screens.
        /// </summary>
        private readonly List<ScreenCommand> mPendingCommands = new List<ScreenCommand>();

        public event Action<BaseScreen> OnCommandShow;
        public event Action<BaseScreen> OnCommandHide;

        public bool IsGrouping => mIsGrouping;

        /// <summary>
        /// True while commands are queued or the screens of the last started one are still
        /// transitioning.
        /// </summary>
        public bool InTransition
        {
            get
            {
                return mCommandQueue.Count > 0
                    || (mCurrentCommand != null && !mCurrentCommand.IsTransitionEnd());
            }
        }

        public void ProcessCommand()
        {
            if (mCurrentCommand != null)
            {
                if (!mCurrentCommand.IsTransitionEnd())
                {
                    return;
                }
                mCurrentCommand = null;
            }

            if (mCommandQueue.Count == 0)
            {
                return;
            }

            mCurrentCommand = mCommandQueue.Dequeue();

            Action<BaseScreen> handler = mCurrentCommand.Command == ScreenCommand.EScreenCommand.Show
                ? OnCommandShow
                : OnCommandHide;

            // Copied, because a handler may cause further screens to be linked.
            foreach (BaseScreen screen in new List<BaseScreen>(mCurrentCommand.ScreenList))
            {
                if (handler != null)
                {
                    handler(screen);
                }
            }
        }

        public void SendCommand(ScreenCommand.EScreenCommand aCommand, BaseScreen aScreen)
        {
            mCommandQueue.Enqueue(new ScreenCommand(aCommand, aScreen));
        }

        /// <summary>
        /// Adds the screen to the open group's command of the same kind. aScreen may be null when
        /// the screen is still to be created; FillPendingCommand links it then.
        /// </summary>
        public void PendingCommand(ScreenCommand.EScreenCommand aCommand, EScreen aScreenId, BaseScreen aScreen)
        {
            ScreenCommand command = mGroupCommands.Find(c => c.Command == aCommand);
            if (command == null)
            {
                command = new ScreenCommand(aCommand, aScreenId);
                mGroupCommands.Add(command);
                mPendingCommands.Add(command);
            }
            else
            {
                command.AddToGroup(aScreenId);
            }

            if (aScreen != null)
            {
                command.LinkScreen(aScreen);
            }
        }

        /// <summary>
        /// Links a created screen to the oldest pending command of that kind waiting for its id.
        /// </summary>
        public void FillPendingCommand(ScreenCommand.EScreenCommand aCommand, BaseScreen aScreen)
        {
            foreach (ScreenCommand command in mPendingCommands)
            {
                if (command.Command != aCommand || command.ScreenList.Contains(aScreen))
                {
                    continue;
                }

                command.LinkScreen(aScreen);
                if (command.ScreenList.Contains(aScreen))
                {
                    return;
                }
            }
        }

        public void BeginGroup()
        {
            mIsGrouping = true;
        }

        public void EndGroup()
        {
            mIsGrouping = false;
        }

        /// <summary>
        /// Takes the commands of the group that just ended, waits until each has all its screens,
        /// then queues them in the order they were first requested.
        /// </summary>
        public IEnumerator SendPending()
        {
            List<ScreenCommand> group = mGroupCommands;
            mGroupCommands = new List<ScreenCommand>();

            while (!group.TrueForAll(c => c.IsReady))
            {
                yield return null;
            }

            foreach (ScreenCommand command in group)
            {
                mPendingCommands.Remove(command);
                mCommandQueue.Enqueue(command);
            }
        }
    }
}
