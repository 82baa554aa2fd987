using UnityEngine;
using Pathfinding.Util;

[ExecuteInEditMode]
public class UnityReferenceHelper : MonoBehaviour {
	[HideInInspector]
	[SerializeField]
	private string guid;

	public string GetGUID () {
		return guid;
	}

	public void Awake () {
		Reset ();
	}

	/// <summary>
	/// Runs on every Awake, edit mode included. An empty id gets a fresh one. An id shared with
	/// another helper in the scene means this object was duplicated, so it is replaced.
	/// </summary>
	public void Reset () {
		if (guid == null || guid == string.Empty) {
			guid = Pathfinding.Util.Guid.NewGuid ().ToString ();
			Debug.Log ("Created new GUID - " + guid);
		} else {
			//Search for other UnityReferenceHelpers in the scene, if another one has the same GUID, then this object must have been duplicated
			foreach (UnityReferenceHelper urh  in FindObjectsOfType(typeof(UnityReferenceHelper)) as UnityReferenceHelper[]) {
				if (urh != this && guid == urh.guid) {
					guid = Pathfinding.Util.Guid.NewGuid ().ToString ();
					Debug.Log ("Created new GUID - " + guid);
					return;
				}
			}
		}
	}
}
