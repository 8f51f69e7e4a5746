/*
 * Maps each EInGameMessage value to a string through the enum mapper base.
 */
using Allalor.Igloo.EnumMapper;
using UnityEngine;

public class IGMessageMap : EnumMapper<EInGameMessage, string> { }
