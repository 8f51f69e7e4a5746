/*
 * An editor-created asset that holds one screen identifier.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Background_", menuName = "Create BackgroundConfig data", order = 2)]
public class SOBackgroundConfig : ScriptableObject
{
    public EScreen m_ScreenId;
}
