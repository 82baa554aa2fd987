/*
 * Manages a rectangular floor piece of a Room, measured in dungeon tiles. Init must run first: it
 * stores the owning room and derives the tile footprint from the transform's scale and rotation.
 * PlayDustLootVFX uses that footprint to spawn one effect per tile cell. A plain left click, not a
 * drag, builds the currently selected construction module in the parent room.
 */
using System.Collections.Generic;
using Cyrotor.Unity.Framework;
using UnityEngine;

public class FloorTile : MonoBehaviour
{
	public int Width { get; private set; }
	public int Height { get; private set; }
	public bool IsDoorFloor { get; set; }
	public bool IsVisible { get; set; }
	public List<RoofTile> RoofTiles { get; set; }

	private Room parentRoom;
	
	public void Init(Room parentRoom)
	{
		this.parentRoom = parentRoom;
		Vector3 tileSize = SingletonManager.Get<Dungeon>().GetTileSize();

		// Calculate width
		if (Mathf.Abs(transform.forward.x) > .9f)
		{
			Width = Mathf.RoundToInt(Mathf.Abs(transform.localScale.z) / tileSize.x);
		}
		else if(Mathf.Abs(transform.right.x) > .9f)
		{
			Width = Mathf.RoundToInt(Mathf.Abs(transform.localScale.x) / tileSize.x);
		}
		else
		{
			Width = Mathf.RoundToInt(Mathf.Abs(transform.localScale.y) / tileSize.x);
		}

		// Calculate height
		if (Mathf.Abs(transform.forward.z) > .9f)
		{
			Height = Mathf.RoundToInt(Mathf.Abs(transform.localScale.z) / tileSize.z);
		}
		else if(Mathf.Abs(transform.right.z) > .9f)
		{
			Height = Mathf.RoundToInt(Mathf.Abs(transform.localScale.x) / tileSize.z);
		}
		else
		{
			Height = Mathf.RoundToInt(Mathf.Abs(transform.localScale.y) / tileSize.z);
		}
	}

	public void PlayDustLootVFX(string vfxPrefabName, Vector3 targetPosition)
	{
		GameObject vfxPrefab = (GameObject) Resources.Load(vfxPrefabName, typeof(GameObject));
		// A prefab that fails to load spawns nothing.
		if (vfxPrefab != null)
		{
			Vector3 tileSize = SingletonManager.Get<Dungeon>().GetTileSize();
			// Offsets run symmetrically about the tile centre, one per cell: Width 3 gives -1, 0
			// and 1, and Width 2 gives -0.5 and 0.5.
			for (float w = -(Width - 1) / 2f; w <= (Width - 1) / 2f; w++)
			{
				for (float h = -(Height - 1) / 2f; h <= (Height - 1) / 2f; h++)
				{
					GameObject vfxInstance = (GameObject) Instantiate(vfxPrefab, this.transform.position + w * Vector3.right * tileSize.z
						+ h * Vector3.forward * tileSize.z, this.transform.rotation);
					// Each instance is parented to the tile and aimed at targetPosition through
					// its own Init.
					vfxInstance.transform.parent = this.transform;

					RoomDustLootVFX roomDustLootVFX = vfxInstance.GetComponent<RoomDustLootVFX>();
					roomDustLootVFX.Init(targetPosition);
				}
			}
		}
	}

	private void Awake()
	{
		IsDoorFloor = false;
		RoofTiles = new List<RoofTile>();
	}

	private void OnLeftClickUp(ClickUpInfo clickInfo)
	{
		// Clicks that ended a drag are ignored.
		if (clickInfo.Dragged)
		{
			return;
		}

		// Place module
		string moduleName = Services.GetService<IGameControlService>().ConstructionModuleName;
		// Building needs a selected module name and the mouse not covered by UI. parentRoom comes
		// from Init.
		if (moduleName == null || AgeManager.IsMouseCovered)
		{
			return;
		}
		parentRoom.BuildModule(moduleName, clickInfo.ClickDownInfo.WorldPosition);
	}
}
