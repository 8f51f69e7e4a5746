/*
 * Maps each ETargetingType value to a TargetOverlayBase through the enum mapper base.
 */
using ToolkitUI.Core.Asset;

using Allalor.Igloo.EnumMapper;
using UnityEngine;

public class TargetMap : EnumMapper<ETargetingType, TargetOverlayBase> { }
