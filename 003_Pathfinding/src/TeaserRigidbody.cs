/*
 * Knocks a body loose after a delay, then freezes it again. It enables physics and applies an
 * instant velocity and spin, and it restores its starting scale every frame.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(BoxCollider))]
public class TeaserRigidbody : MonoBehaviour {

	[SerializeField] float hitDelay;
	[SerializeField] float physicsDuration;
	[SerializeField] Vector3 hitForce;
	[SerializeField] Vector3 hitTorque;

	Vector3 initLocalScale;

	void Awake() {
		initLocalScale = transform.localScale;
	}

	void LateUpdate() {
		transform.localScale = initLocalScale;
	}

	public void Init() {
		Invoke("Hit", hitDelay);
		// Both timers start together, so physics runs for physicsDuration seconds after the hit.
		Invoke("StopPhysics", hitDelay + physicsDuration);
	}

	void Hit() {
		rigidbody.isKinematic = false;
		rigidbody.AddForce(hitForce, ForceMode.VelocityChange);
		rigidbody.AddTorque(hitTorque, ForceMode.VelocityChange);
	}

	void StopPhysics() {
		rigidbody.isKinematic = true;
	}
}
