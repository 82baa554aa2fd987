/*
 * Keeps one component per exact runtime type in a static dictionary shared by the whole program.
 * Set registers a new type, replaces a destroyed entry and rejects a live duplicate. Get looks up
 * by exact type, so a subclass instance is not found through its base type.
 */
using UnityEngine;
using System.Collections.Generic;
using Cyrotor;

public class SingletonManager
{
	private static Dictionary<System.Type, Component> singletonsByType = new Dictionary<System.Type, Component>();

#region public methods

	// Sets a singleton of a given type
	public static bool Set(Component obj)
	{
		System.Type type = obj.GetType();
		if(!singletonsByType.ContainsKey(type))
		{
            singletonsByType.Add(type, obj);
			return true;
		}
		else
		{
			// A destroyed Unity object compares equal to null, so a registration left behind by a
			// destroyed component can be taken over.
			if(singletonsByType[type]==null)
			{
				Diagnostics.LogWarning("Replacing missing singleton of type "+type+" by "+obj.name);
				singletonsByType[type] = obj;
				return true;
			}
			
			Diagnostics.LogError("Enable to set singleton of type "+type+","+singletonsByType[type].name+" is already in place");
			return false;
		}
	}

	// Returns singleton of a given type
	public static T Get<T>(bool mandatory=true) where T:Component
	{
		System.Type type = typeof(T);
		if(!singletonsByType.ContainsKey(type))
		{
			if(mandatory)
				Diagnostics.LogError("No singleton of type "+type+" ever defined");
			
			return null;
		}
        
		if(singletonsByType[type]==null)
		{
			if(mandatory)
				Diagnostics.LogError("Singleton of type "+type+" is now null");
			
			return null;
		}

        return (T)singletonsByType[type];
    }

#endregion
}
