/// <summary>
/// Message tags of the PlayLink protocol. A tag travels as one byte, and 0 is never used because a
/// zero tag ends the parsing of a received buffer.
/// </summary>
public enum PlayLinkMessageType
{
    // Link
    NetworkTest = 1,
    VersionValidation = 2,
    Connection = 3,
    MessageConsummation = 4,

    // Console state
    PlayerInfo = 5,
    GameState = 6,
    FleetSelection = 7,
    GridState = 8,
    ResultStats = 9,
    AllShips = 10,
    ShipSunk = 11,
    TimerUpdate = 12,
    RessourceUpdate = 13,
    RequestAvatarStream = 14,
    TorpedoArrow = 15,
    ShipActionStatus = 16,
    MandatoryTargets = 17,
    MenuLockState = 18,
    CampaignUnavailableShips = 19,
    ShipPosition = 20,
    InGameMessage = 21,
    ReadyStatusChange = 22,
    Statistics = 23,
    CampaignResultScreen = 24,
    ShipAnimation = 25,
    LeaderboardEntries = 26,
    Text = 27,
    UnlockedRewards = 28,
    OnToast = 29,
    OnlineStatusUpdate = 30,
    TurnRandomization = 31,
    Region = 32,

    // Requests from the app
    Input = 33,
    MenuSelection = 34,
    MenuSelected = 35,
    MenuUpdateRequest = 36,
    PlayerInputPress = 37,
    RequestNewGameMode = 38,
    RequestData = 39,
    UpdateFleetSelection = 40,
    UpdateShipPosition = 41,
    SHIP_POS_DIR = 42,
    PlacementShipOnGrid = 43,
    PlacementShipRemovedFromGrid = 44,
    SHIP_ABILITY_SELECTED = 45,
    Target = 46,
    UseAbility = 47,
    EndTurn = 48,
    ShootAtGridCell = 49
}
