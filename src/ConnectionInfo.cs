using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Information about server to store in prefab in TitleScreen "Server List"
/// </summary>
[AddComponentMenu(" Modding / UI / Title / Connection Info")]
public class ConnectionInfo : MonoBehaviour
{
    /// <summary>
    /// Server's name (for display)
    /// </summary>
    public TextMeshProUGUI ServerName;

    /// <summary>
    /// Server's IP address (for connection)
    /// </summary>
    [HideInInspector]
    public string ServerIp;

    /// <summary>
    /// Text is gameobject is set to active if the corresponding game is full
    /// </summary>
    public GameObject IsFullText;
}
