/// <summary>
/// Ids of smart buttons and toggles. None is 0: a button left with it is not registered.
/// </summary>
public enum EButtonId
{
    None = 0
}
