/*
 * Maps each EScreenLayers value to its ScreenLayerData through EnumMapper.
 */
using Allalor.Igloo.EnumMapper;
using UnityEngine;

public class ScreenLayerMap : EnumMapper<EScreenLayers, ScreenLayerData>
{

}
