/// <summary>
/// How a shown screen is recorded in the screen history.
/// </summary>
public enum EScreenHistory
{
    None
}
