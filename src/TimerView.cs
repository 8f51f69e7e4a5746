/*
 * Shows a minutes:seconds countdown from the seconds sent with each OnTimerUpdate event, which it
 * listens for from Start until OnDestroy, and sets the animator's RedState while ten seconds or
 * fewer remain.
 */
using ToolkitEvent;
using UnityEngine;

public class TimerView : MonoBehaviour
{
	public const string TIMER_FORMAT = "{0}:{1:00}";

	public TMPro.TextMeshProUGUI TimerText;

	private Animator animator;

	private bool blinking;

	private void Awake()
	{
		animator = GetComponent<Animator>();
	}

	private void Start()
	{
		TimerText.text = string.Empty;
		MonoSingleton<EventManager>.Instance.AddListener<int>(EGlobalEvent.OnTimerUpdate, UpdateTimer);
	}

	private void OnDestroy()
	{
		MonoSingleton<EventManager>.Instance.RemoveListener<int>(EGlobalEvent.OnTimerUpdate, UpdateTimer);
	}

	private void UpdateTimer(int timeLeft)
	{
		// In campaign battles, a zero that arrives while the label is still empty is ignored, so
		// the label stays blank.
		if (MonoSingleton<GameManager>.Instance.Battle != null && MonoSingleton<GameManager>.Instance.Battle.BattleType == EBattle.Campaign && TimerText.text == string.Empty && timeLeft == 0)
			return;

		// For 125 this gives 2:05; for -5 both parts clamp to zero, giving 0:00.
		int minutes = Mathf.Max(timeLeft / 60, 0);
		int seconds = Mathf.Max(timeLeft % 60, 0);

		TimerText.text = string.Format(TIMER_FORMAT, minutes, seconds);

		if (minutes == 0 && seconds < 11)
		{
			// The blinking flag means the animator is only set when the state changes.
			if (!blinking)
			{
				animator.SetBool("RedState", true);
				blinking = true;
			}
		}
		else if (blinking)
		{
			animator.SetBool("RedState", false);
			blinking = false;
		}
	}
}
