/// <summary>
/// Ship kinds, sent as one byte. Cancel, Randomize, Ready and EndTurn are not ships: they ride in
/// the type field of a ship position message to carry those commands.
/// </summary>
public enum EShipType
{
    Commander,
    AircraftCarrier,
    Battleship,
    Destroyer,
    Submarine,
    PatrolBoat,
    Cancel,
    Randomize,
    Ready,
    EndTurn
}
