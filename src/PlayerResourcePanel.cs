/*
 * Shows a resource count as a units text and a tens text, and plays a "+" or "-" animation with
 * the size of each change.
 */
using UnityEngine;
using TMPro;

public class PlayerResourcePanel : MonoBehaviour {
    [SerializeField]
    private TextMeshProUGUI m_FirstDigitText;

    [SerializeField]
    private TextMeshProUGUI m_SecondDigitText;

    [SerializeField]
    private TextMeshProUGUI addedResourcesText;

    [SerializeField]
    private TextMeshProUGUI sign;

    private Animator animator;

    private void Awake() {
        ValidateAnimator();
        // Cleared so the first UpdateValue rebuilds the previous value from the units text alone.
        m_SecondDigitText.text = string.Empty;

    }

    public void UpdateValue(int value) {
        // Concatenating tens then units restores the shown number, e.g. "1" and "2" give 12.
        int last = int.Parse(m_SecondDigitText.text + m_FirstDigitText.text);
        m_FirstDigitText.text = (value % 10).ToString();
        // Integer division already floors, e.g. 37 shows "3" and "7", and 5 shows an empty tens
        // text and "5".
        var tens = Mathf.FloorToInt(value / 10);
        m_SecondDigitText.text = tens == 0 ? string.Empty : tens.ToString();
        if (last != value) {
            // Going from 12 to 9 shows quantity 3 with a "-" sign.
            PlayAddedResourcesAnimation(Mathf.Abs(last - value), value > last);
        }
    }

    public void PlayAddedResourcesAnimation(int quantity, bool positive) {
        addedResourcesText.text = quantity.ToString();
        sign.text = positive ? "+" : "-";

        ValidateAnimator().SetTrigger("Play");
    }

    private Animator ValidateAnimator() {
        if (animator == null) {
            // Looked up once and cached, so Awake and later calls share the same Animator.
            animator = GetComponentInChildren<Animator>();
        }
        return animator;
    }
}
