/// <summary>
/// Short notices the console sends during a battle, sent as one byte.
/// </summary>
public enum ToastType
{
    NoRessource = 0,
    InvalidAction = 1,
    NbTurnLeft = 2
}
