using UnityEngine;

using ToolkitUI.Core.Asset;

/// <summary>
/// Describe  all possible action of every ship
/// </summary>
[CreateAssetMenu]
public class ShipAction : ScriptableObject
{
    public EActionColorType ActionColorType;
    public ETargetingType TargetingType;

    /// <summary>
    /// Number of targets for this action; stored as a byte, so 0 to 255.
    /// </summary>
    public byte NbTargeting;
    public int Cost;
    public bool IsMine;

    public string Description;
    public ShipActionEffectZone[] ActionEffectZone;
}
