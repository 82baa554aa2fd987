using UnityEngine;
using System.Collections.Generic;
using Cyrotor;

/// <summary>
/// IDs are per type and start at 1: the first component gets 1, the third gets 3.
/// </summary>
public class UniqueIDManager
{
	private static Dictionary<System.Type, List<Component>> uniqueIDComponentsByType = new Dictionary<System.Type, List<Component>>();
	
#region public methods
	
	// Creates a components of a given type (to be called in the Awake function) and returns his ID
	public static int RequestUniqueID(Component obj)
	{
		System.Type type = obj.GetType();
		if(!uniqueIDComponentsByType.ContainsKey(type))
		{
            uniqueIDComponentsByType[type] = new List<Component>();
        }

		uniqueIDComponentsByType[type].Add(obj);
		
		// The ID is the list count after adding, so an ID equals its index plus one.
		return uniqueIDComponentsByType[type].Count;
	}
	
	// Returns unique ID of a given type
	public static T Get<T>(int uniqueID) where T:Component
	{
		System.Type type = typeof(T);
		// Only an ID above the count is rejected here; IDs of zero or below pass this test.
		if(!uniqueIDComponentsByType.ContainsKey(type)
		   ||(uniqueIDComponentsByType[type]==null)
		   ||(uniqueIDComponentsByType[type].Count<uniqueID))
		{
			Diagnostics.LogError("Enable to find unique ID "+uniqueID+" of type "+type);
			
			return null;
		}
		
        return (T)uniqueIDComponentsByType[type][uniqueID-1];
    }
	
	// Clear the DB
	public static void ClearDB()
	{
		// IDs restart at 1 per type after this, so any IDs handed out before no longer resolve.
		uniqueIDComponentsByType.Clear();
	}
	
#endregion
}
