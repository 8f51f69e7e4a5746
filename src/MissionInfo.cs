using System;
using UnityEngine;

/// <summary>
/// One campaign mission as listed on the mission selection screen. Title and Description are
/// localization terms.
/// </summary>
[Serializable]
public class MissionInfo
{
    public Texture Icon;
    public string Title;
    public string Description;
}
