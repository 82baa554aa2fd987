/*
 * Shows a room's power state by swapping one image between the configured textures; SetState(true)
 * picks the powered-up texture, false the powered-down one.
 */
using UnityEngine;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Gui;
using Cyrotor.Unity.Localization;

public class RoomEnergyPanel : GuiPanel
{
	[SerializeField]
	private AgePrimitiveImage roomImage;

	[SerializeField]
	private Texture2D poweredDownImage;

	[SerializeField]
	private Texture2D poweredUpImage;

	public void SetState(bool on)
	{
		roomImage.Image = on ? poweredUpImage : poweredDownImage;
	}
}
