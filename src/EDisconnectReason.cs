/// <summary>
/// Why the console closed the link, sent as one byte. None is 0.
/// </summary>
public enum EDisconnectReason
{
    None = 0,
    Full,
    InvalidMode,
    UpdatePS4,
    UpdateApplication,
    UsingTwoControllers,
    NoInputTypeSelected
}
