/*
 * Maps each EScreen value to its ScreenData through EnumMapper.
 */
using Allalor.Igloo.EnumMapper;
using UnityEngine;

public class ScreenMap : EnumMapper<EScreen, ScreenData> {
}
