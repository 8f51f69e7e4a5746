using System;
using UnityEngine;

/// <summary>
/// Logo shown for one region, filled in the LogoByRegionMap asset.
/// </summary>
[Serializable]
public class LogoInfo
{
    public Sprite m_Logo;
}
