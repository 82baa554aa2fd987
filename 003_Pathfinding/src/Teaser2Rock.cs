/*
 * Launches the rock with its initial force when Init is called, then adds one extra push on its
 * first collision.
 */
using UnityEngine;

public class Teaser2Rock : MonoBehaviour {

	[SerializeField] Vector3 initialForce;
	[SerializeField] Vector3 bounceForce;

	bool bounced;

	public void Init() {
		rigidbody.isKinematic = false;
		rigidbody.AddForce(initialForce);
	}

	void OnCollisionEnter(Collision collisionInfo) {
		if (bounced) return;
		rigidbody.AddForce(bounceForce);
		bounced = true;
	}
}
