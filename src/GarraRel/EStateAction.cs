/// <summary>
/// Callbacks a state of the state machine can hold. The values run from 0 without gaps, and Count
/// stays last: it sizes the callback array.
/// </summary>
public enum EStateAction
{
    OnEnter = 0,
    OnExit,
    OnForward,
    OnBackward,
    Update,
    FixedUpdate,
    LateUpdate,
    Count
}
