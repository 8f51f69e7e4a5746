/*
 * Maps each EBackgroundVideo value to a VideoClip through the enum mapper base.
 */
using Allalor.Igloo.EnumMapper;
using UnityEngine.Video;

public class BackgroundVideoMap : EnumMapper<EBackgroundVideo, VideoClip> { }
