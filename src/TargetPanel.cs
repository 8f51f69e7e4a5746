/*
 * Stores an auto-fire flag and shows it through the toggle Animator's Activated bool. On enable in
 * Classic mode, it reapplies the stored flag, because changes made while inactive are only stored.
 */
using UnityEngine;

public class TargetPanel : MonoBehaviour
{
    [SerializeField]
    private Animator autoFireToggleAnimator;

    private bool autoFire;

    private void OnEnable()
    {
        if (GameManager.Instance.Battle.GameMode == EGameMode.Classic)
        {
            SetToggleState(autoFire);
        }
    }

    public void SetToggleState(bool on)
    {
        autoFire = on;
        if (gameObject.activeSelf)
        {
            autoFireToggleAnimator.SetBool("Activated", on);
        }
    }
}
