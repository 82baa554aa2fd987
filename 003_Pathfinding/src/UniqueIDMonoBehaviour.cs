/*
 * Gets a per-type ID from UniqueIDManager, counted from 1 within the exact type. It does this on
 * Awake when requestUniqueIDOnAwake is set, and when uniqueName is set it appends the ID to the
 * object's name as #ID.
 */
using UnityEngine;
using Cyrotor;

public class UniqueIDMonoBehaviour : MonoBehaviour
{
#region inspector fields
	[SerializeField] protected bool requestUniqueIDOnAwake;

	[SerializeField] protected bool uniqueName = true;
#endregion
	
#region public properties

	public int UniqueID { get; private set; }

#endregion
	
#region mono behaviour
	protected virtual void Awake()
	{
		if (this.requestUniqueIDOnAwake)
		{
			this.RequestUniqueID();
		}
	}

#endregion

#region public methods

	protected void RequestUniqueID()
	{
		this.UniqueID = UniqueIDManager.RequestUniqueID(this);

		if(this.uniqueName)
		{
			// A name that already holds # is logged, but it still gets another suffix.
			if(this.name.Contains("#"))
			{
				Diagnostics.LogError(this.GetScenePath()+" > name already contains a unique ID!");
            }
			
			this.name = this.name+"#"+UniqueID;
        }
    }

#endregion
}
