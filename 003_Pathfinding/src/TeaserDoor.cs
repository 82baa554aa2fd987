/*
 * Forces this object's local scale back to one every frame.
 */
using UnityEngine;

public class TeaserDoor : MonoBehaviour {

	void LateUpdate() {
		transform.localScale = Vector3.one;
	}
}
