/// <summary>
/// Plain value that pairs a room with a string tag; as a struct, each copy is independent.
/// </summary>
public struct RoomTagCouple
{
    public Room Room;
    public string Tag;

    public RoomTagCouple(Room room, string tag)
    {
        Room = room;
        Tag = tag;
    }
}
