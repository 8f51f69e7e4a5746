/// <summary>
/// Sound channels, one per sound diffuser in list order. The values run from 0 without gaps, and
/// a name followed by "Volume" is the mixer parameter of that channel.
/// </summary>
public enum EAudioType
{
    Music = 0,
    Sfx = 1
}
