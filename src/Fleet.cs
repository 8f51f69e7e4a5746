using System;

/// <summary>
/// Holds a player's fleet and skin selection with their unlock requirements and applies play link
/// selection messages to them. It raises OnFleetInformationChanged only when the fleet or skin
/// index actually changed.
/// </summary>
public class Fleet
{
	public int FleetIndex { get; set; }

	public int SkinIndex { get; set; }

	public RewardCategory FleetUnlockRequirement { get; set; }

	public RewardCategory SkinUnlockRequirement { get; set; }

	public bool PirateFleetUnlocked = false;

	public readonly bool[] FleetUnlockInformations = new bool[4] { false, false, false, false };

	public event Action<Fleet> OnFleetInformationChanged;

	/// <summary>Updates the model with received play link updates</summary>

	public void SetFromPlayLink(PlayLinkMessageFleetSelection message)
	{
		bool needUpdate = false;

		// A fleet change replaces both unlock requirements, and the skin is then chosen below.
		if(FleetIndex != message.FleetIndex)
		{
			FleetIndex = message.FleetIndex;

			this.FleetUnlockRequirement = message.FleetUnlockRequirement;
			this.SkinUnlockRequirement = message.SkinUnlockRequirement;
			needUpdate = true;
		}

        
		if(needUpdate)
		{
			// Outside CPU mode, the skin resets to 0 while the fleet selection screen is found;
			// otherwise the message's skin is taken.
			if(MonoSingleton<GameManager>.Instance.Battle.VsMode != EVsMode.Cpu)
			{
				FleetSelectionScreen fleetSelectionScreen = ToolkitUI.ScreenManagement.ScreenManager.Instance.GetScreen<FleetSelectionScreen>(EScreen.FleetSelection);

				if(fleetSelectionScreen != null)
				{
					SkinIndex = 0;
				}
				else
				{
					SkinIndex = message.SkinIndex;
				} 
			}
			else
			{
				SkinIndex = message.SkinIndex;
			}
		}
		else
		{
			// A skin-only change updates the skin and its unlock requirement.
			if(SkinIndex != message.SkinIndex)
			{
				SkinIndex = message.SkinIndex;

				this.SkinUnlockRequirement = message.SkinUnlockRequirement;
				needUpdate = true;
			}
		}

		bool isMine = MonoSingleton<GameManager>.Instance.PlayerId == message.PlayerId;

		// A message that repeats the current fleet and skin raises nothing, even if its
		// requirements differ.
		if(needUpdate)
		{
			OnFleetInformationChanged?.Invoke(this);
		}
	}
}
