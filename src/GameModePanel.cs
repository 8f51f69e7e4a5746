/*
 * Turns a panel's game mode buttons fully on or off, and turns them back on whenever the panel is
 * enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameModePanel : MonoBehaviour
{
	[SerializeField]
	private Button[] GameModeButtons;
	private void OnEnable()
	{
		ToggleGameModeButtons(true);
	}
	public void ToggleGameModeButtons(bool active)
	{
		for (int i = 0; i < GameModeButtons.Length; i++)
		{
			GameModeButtons[i].enabled = active;
			GameModeButtons[i].interactable = active;
		}
	}
}
