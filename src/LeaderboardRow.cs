/*
 * Holds three TextMeshPro label references, assigned in the editor, for one row.
 */
using TMPro;
using UnityEngine;

public class LeaderboardRow : MonoBehaviour
{
    public TextMeshProUGUI Rank;
    public TextMeshProUGUI Name;
    public TextMeshProUGUI Value;
}
