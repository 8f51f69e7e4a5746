/*
 * Inspector-set references to one avatar image and one name text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class PlayerHudData : MonoBehaviour
{
	public RawImage Avatar;
	public TextMeshProUGUI NameText;
}
