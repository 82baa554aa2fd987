using UnityEngine;

/// <summary>
/// A light of an unpowered room: at its own intensity while a hero is in the room, dimmed to
/// lowIntensity when not.
/// </summary>
public class DirtyLight : RoomLight
{
	[SerializeField]
	private float lowIntensity;

	private float highIntensity;

	public void ToggleLightIntensity(bool on)
	{
		this.light.intensity = on ? this.highIntensity : this.lowIntensity;
	}

	private void Awake()
	{
		this.highIntensity = this.light.intensity;
	}
}
