/*
 * Maps each ERegion value to a LogoInfo through the enum mapper base.
 */
using Allalor.Igloo.EnumMapper;
using UnityEngine;

public class LogoByRegionMap : EnumMapper<ERegion, LogoInfo> { }
