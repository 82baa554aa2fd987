using UnityEngine;

// This component is used on in-game particle effects to elevate them a bit so Z-fighting is avoided
public class YLocalPositionAutoSetter : MonoBehaviour
{
	[SerializeField] private float yLocalPosition;

	void Awake()
	{
		// Only Y is changed; X and Z of the local position keep their values.
		this.transform.localPosition+= (this.yLocalPosition-this.transform.localPosition.y)*Vector3.up;
	}
}
