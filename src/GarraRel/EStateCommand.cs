/// <summary>
/// Requests queued on the state machine.
/// </summary>
public enum EStateCommand
{
    ChangeState,
    Override,
    PushState,
    PopState,
    PopAllState
}
