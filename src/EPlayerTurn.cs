/// <summary>
/// Whose turn it is, sent as one byte. A player's turn value is its id plus one, so 0 means no
/// turn has begun.
/// </summary>
public enum EPlayerTurn
{
    None = 0,
    Player1 = 1,
    Player2 = 2
}
