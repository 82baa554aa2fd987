/// <summary>
/// The slot the crystal sits in: the start room's, or an exit slot, where plugging the crystal wins
/// the level. It opens when the crystal is taken out of it (exit slots wait open) and closes when
/// the crystal is plugged in.
/// </summary>
public class CrystalModuleSlot : ModuleSlot
{
	public bool IsExitSlot { get; private set; }

	public void Init(Room parentRoom, bool isExitSlot)
	{
		this.Init(parentRoom);
		this.IsExitSlot = isExitSlot;
		if (isExitSlot)
		{
			this.OpenSlot();
		}
	}

	public void OpenSlot()
	{
		this.spriteAnim.Play("Open", false, null, false, 1f, null);
	}

	public void CloseSlot()
	{
		this.spriteAnim.Play("Close", false, null, false, 1f, null);
	}
}
