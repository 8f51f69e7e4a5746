/// <summary>
/// Resource colour of a ship action, sent as one byte.
/// </summary>
public enum EActionColorType
{
    White = 0,
    Red = 1
}
