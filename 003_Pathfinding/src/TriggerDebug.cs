using UnityEngine;
using Cyrotor;

[RequireComponent (typeof (Collider))]
public class TriggerDebug :  MonoBehaviour {

  /// <summary>
  /// Logs trigger contacts. It needs a Collider, which RequireComponent adds.
  /// </summary>
  private void OnTriggerEnter(Collider other) {
    Diagnostics.Log("OnTriggerEnter other=" + other, this.gameObject);
  }

  private void OnCollisionEnter(Collision collision)
  {
    // Reads collision.rigidbody, which is null when the other object has no Rigidbody; the collider name is used then.
    Diagnostics.Log("OnCollisionEnter other=" + (collision.rigidbody != null ? collision.rigidbody.name : collision.collider.name), this.gameObject);
  }
}
