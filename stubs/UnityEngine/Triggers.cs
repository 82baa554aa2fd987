// Stand-in for the Unity engine's trigger contacts, kept small: after each FixedUpdate, every pair of enabled colliders
// where one is a trigger and one of the two objects has a Rigidbody or is a CharacterController is compared by world
// bounds; OnTriggerEnter/OnTriggerExit(Collider) go to both objects' behaviours when an overlap starts or ends.
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Triggers
	{
		private static readonly HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();

		internal static void Clear()
		{
			Triggers.touching.Clear();
		}

		internal static void Run()
		{
			List<Collider> colliders = new List<Collider>();
			foreach (GameObject gameObject in Host.gameObjects.ToArray())
			{
				if (!gameObject.destroyed && gameObject.activeInHierarchy)
				{
					foreach (Component component in gameObject.components)
					{
						Collider collider = component as Collider;
						if (collider != null && !collider.destroyed && collider.enabled)
						{
							colliders.Add(collider);
						}
					}
				}
			}
			HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					if ((a.isTrigger || b.isTrigger) && (Triggers.IsBody(a) || Triggers.IsBody(b)) && a.bounds.Intersects(b.bounds))
					{
						now.Add(new KeyValuePair<Collider, Collider>(a, b));
					}
				}
			}
			foreach (KeyValuePair<Collider, Collider> pair in now)
			{
				if (!Triggers.touching.Contains(pair))
				{
					Triggers.Send(pair, "OnTriggerEnter");
				}
			}
			foreach (KeyValuePair<Collider, Collider> pair in Triggers.touching)
			{
				if (!now.Contains(pair))
				{
					Triggers.Send(pair, "OnTriggerExit");
				}
			}
			Triggers.touching.Clear();
			Triggers.touching.UnionWith(now);
		}

		private static bool IsBody(Collider collider)
		{
			return collider is CharacterController || collider.attachedRigidbody != null;
		}

		private static void Send(KeyValuePair<Collider, Collider> pair, string message)
		{
			Triggers.SendTo(pair.Key, pair.Value, message);
			Triggers.SendTo(pair.Value, pair.Key, message);
		}

		private static void SendTo(Collider target, Collider other, string message)
		{
			if (target.destroyed)
			{
				return;
			}
			foreach (Component component in target.gameObject.components.ToArray())
			{
				MonoBehaviour behaviour = component as MonoBehaviour;
				if (behaviour != null && !behaviour.destroyed && behaviour.enabled)
				{
					Host.CallMessage(behaviour, message, other);
				}
			}
		}
	}
}
