/*
 * Asset holding an array of MissionInfo entries, creatable from the Unity asset menu.
 */
using TMPro;
using UnityEngine;
[CreateAssetMenu()]
public class MissionInfos : ScriptableObject 
{
    public MissionInfo[] Infos;
}
