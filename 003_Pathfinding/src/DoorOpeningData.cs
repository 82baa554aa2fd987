/// <summary>
/// A door opened during the level and the room it was opened from, saved in opening order.
/// </summary>
public class DoorOpeningData
{
	public int DoorID;

	public int OpeningRoomID;
}
