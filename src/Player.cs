/*
 * Holds one participant's id, observable profile and confirmation state, fleet choice and two
 * resource counters.
 */
using UnityEngine;

public class Player
{
	public Player(int id)
	{
		Id = id;
    }
	public int Id { get; set; }
	public ObservableProperty<string> Name { get; set; } = new ObservableProperty<string> { Value = string.Empty };
	public ObservableProperty<string> OnlineID { get ; set;} = new ObservableProperty<string> { Value = string.Empty }; 
	/// <summary>
	/// Replacing Fleet leaves any handlers subscribed to the previous instance's event on that old
	/// instance.
	/// </summary>
	public Fleet Fleet { get; set; } = new Fleet();
	public ObservableProperty<PlayLinkMessageResultStats> ResultStats { get; } = new ObservableProperty<PlayLinkMessageResultStats>();
	public ObservableProperty<Texture2D> Avatar { get; set; } = new ObservableProperty<Texture2D>();

	/// <summary>
	/// Looked up from the GameManager on every read by the current fleet index, so it follows
	/// changes to Fleet.
	/// </summary>
	public FleetData FleetData => MonoSingleton<GameManager>.Instance.GetFleetDataByIndex(Fleet.FleetIndex);

	public ObservableProperty<int> AvatarIndex { get; set; } = new ObservableProperty<int>();

	public ObservableProperty<bool> HasConfirmedShips { get; set; } = new ObservableProperty<bool> { Value = false };
	public ObservableProperty<bool> HasConfirmedFleet { get; set; } = new ObservableProperty<bool> { Value = false };



	public int[] Resources = new int[2];
}
