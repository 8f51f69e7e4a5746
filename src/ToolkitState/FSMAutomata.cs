/*
 * Keeps a stack of IFSMState objects where only the top is replaced or removed, but every state on
 * the stack is updated. Push calls EnterState before the state joins the stack, and Pop calls
 * ExitState while it is still on top.
 */
using System.Collections.Generic;
namespace ToolkitState
{
    public class FSMAutomata
    {
        private readonly Stack<IFSMState> mStack;


        public FSMAutomata()
        {
            mStack = new Stack<IFSMState>();
        }

        public void ChangeState(IFSMState aState)
        {
            // On an empty stack this only pushes.
            Pop();
            Push(aState);
        }

        public IFSMState GetCurrentState()
        {
            if(mStack.Count > 0)
            {
                return mStack.Peek();
            }
            return null;
        }

        bool Pop()
        {
            if (mStack.Count > 0)
            {
                mStack.Peek().ExitState();
                mStack.Pop();
                return true;
            }
            return false;
        }

        void Push(IFSMState aState)
        {
            aState.EnterState();
            mStack.Push(aState);
        }

        public void PushState(IFSMState aState)
        {
            Push(aState);
        }

        public bool PopState()
        {
           return Pop();
        }

        public void Update()
        {
            if(mStack.Count > 0)
            {
                // Copied so UpdateState may push or pop; Stack.ToArray lists the top state first,
                // so it updates first.
                IFSMState[] states = mStack.ToArray();
                foreach(IFSMState state in states)
                {
                    state.UpdateState();
                }
            }
        }

    }
}
