/*
 * Holds one player's name, avatar and avatar background for the waiting panel; FlipPlayerAvatar
 * mirrors the avatar by setting its Y rotation to 180 degrees.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WaitingForOpponentPlayerData : MonoBehaviour
{
    public TextMeshProUGUI PlayerName;
    public RawImage Avatar;
    public GameObject AvatarBackground;

    public void FlipPlayerAvatar()
    {
        Vector3 rotation = Avatar.transform.eulerAngles;
        rotation.y = 180f;
        Avatar.transform.eulerAngles = rotation;
    }
}
