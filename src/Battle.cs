
/// <summary>
/// Groups a battle's mode, turn and network state as observable properties with its two grids, each
/// created along with the battle.
/// </summary>
public class Battle
{
	public ObservableProperty<EGameMode> GameMode { get; } = new ObservableProperty<EGameMode>();
	public ObservableProperty<EBattle> BattleType { get; } = new ObservableProperty<EBattle>();
	public ObservableProperty<EVsMode> VsMode { get; } = new ObservableProperty<EVsMode>();
	public ObservableProperty<EPlayerTurn> PlayerTurn { get; } = new ObservableProperty<EPlayerTurn>();
	public ObservableProperty<ETurnState> TurnState { get; } = new ObservableProperty<ETurnState>();
	public ObservableProperty<ENetworkGameState> NetworkState { get; } = new ObservableProperty<ENetworkGameState>();

	/// <summary>
	/// Always exactly two grids, indexed 0 and 1.
	/// </summary>
	public BattleGrid[] Grids = new BattleGrid[] { new BattleGrid(), new BattleGrid() };
}
