using System;

/// <summary>
/// The skins of one fleet, indexed by skin index.
/// </summary>
[Serializable]
public class SkinData
{
    public SkinIconPair[] FleetSkins;
}
