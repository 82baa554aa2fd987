/// <summary>
/// A light of a room that is on while the room is powered.
/// </summary>
public class CleanLight : RoomLight
{
}
