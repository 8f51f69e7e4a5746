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
		// In campaign battles, a zero that arrives before any time has been shown keeps the text
		// blank.
		if (MonoSingleton<GameManager>.Instance.Battle != null && ((EBattle)MonoSingleton<GameManager>.Instance.Battle.BattleType == EBattle.Campaign) && TimerText.text == string.Empty && timeLeft == 0)
			return;

		// Negative input clamps to 0:00.
		int Minutes = Mathf.Max((int)(timeLeft / 60), 0);
		int Seconds = Mathf.Max(timeLeft % 60, 0);

		TimerText.text = string.Format(TIMER_FORMAT, Minutes, Seconds);

		// Turns red from 0:10 down; the flag makes each animator change happen only once.
		if (Minutes == 0 && Seconds < 11)
		{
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
