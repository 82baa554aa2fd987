/// <summary>
/// Unsigned identifiers for three music cues and one music parameter.
/// </summary>
public enum AudioCueID : uint
{
    MUSICCUE_ENDLESSDUNGEON_EXPLORATION = 1u,
    MUSICCUE_ENDLESSDUNGEON_OPENDOOR = 3u,
    MUSICCUE_ENDLESSDUNGEON_ENDBATTLE = 6u
}

public enum AudioParameterID : uint
{
    MUSICPARAM_ENDLESSDUNGEON_JINGLE = 1u
}
