using System;
using UnityEngine;

using ToolkitUI.Core.Asset;

/// <summary>
/// Defines a fleet
/// </summary>
[Serializable, CreateAssetMenu]
public class FleetData : ScriptableObject
{
    /// <summary>
    /// Fleet type assigned to this scriptable object
    /// </summary>
    public EFleetType FleetType;

    /// <summary>
    /// List of available ships to be used in this fleet
    /// </summary>
    public ShipData[] Ships;

    /// <summary>
    /// Name key of the available fleets
    /// </summary>
    public string FleetNameLocKey;

    /// <summary>
    /// Skin assets tied to this fleet, kept next to its ships and name key.
    /// </summary>
    public SkinData SkinData;
}
