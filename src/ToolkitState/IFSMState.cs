/*
 * Declares the enter, exit and per-update hooks each state must provide.
 */
namespace ToolkitState
{
    public interface IFSMState
    {
        void EnterState();
        void ExitState();
        void UpdateState();
    }
}
