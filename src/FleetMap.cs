/*
 * Maps each EFleetType value to its FleetData through the enum mapper base.
 */
using Allalor.Igloo.EnumMapper;

using UnityEngine.Events;

public class FleetMap : EnumMapper<EFleetType, FleetData> { }
