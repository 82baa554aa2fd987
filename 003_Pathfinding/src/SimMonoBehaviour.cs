/*
 * Gives each game entity a simulation object wrapper, created in Awake and named after its sim
 * class plus a static counter. The wrapper starts with the database descriptor for that class when
 * one exists. Child entities attach their wrappers to this one and are tracked in simChildren.
 * Adding descriptors, setting base values or changing children calls Refresh, which recomputes the
 * values and walks up through the parents. The instance methods use simWrapper, so they need Awake
 * to have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Cyrotor;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Simulation;

/// <summary>
/// A game entity with a simulation object. It starts with the database descriptor named after its
/// sim class (GetSimClass), and sim children pass their modifiers to and from it.
/// </summary>
public class SimMonoBehaviour : UniqueIDMonoBehaviour
{
	/// <summary>
	/// This counter is shared by all instances, so names stay distinct: a class named Mob gets
	/// "Mob#0", then "Mob#1".
	/// </summary>
	private static int nextSimObjectID;

	private SimulationObjectWrapper simWrapper;

	private SimMonoBehaviour simParent;

	private List<SimMonoBehaviour> simChildren = new List<SimMonoBehaviour>();

	/// <summary>
	/// Null, with an error, when the database has no such descriptor.
	/// </summary>
	public static SimulationDescriptor GetDBDescriptorByName(StaticString descriptorName)
	{
		SimulationDescriptor descriptor;
		if (!Databases.GetDatabase<SimulationDescriptor>().TryGetValue(descriptorName, out descriptor))
		{
			Diagnostics.LogError("No simulation descriptor named " + descriptorName);
		}
		return descriptor;
	}

	public static SimulationDescriptor[] GetDBDescriptorsByType(StaticString descriptorType)
	{
		// Scans the whole database on every call, and returns an empty array when nothing matches.
		return Databases.GetDatabase<SimulationDescriptor>().Where(descriptor => descriptor.Type == descriptorType).ToArray();
	}

	public virtual Type GetSimClass()
	{
		return this.GetType();
	}

	public SimulationObjectWrapper GetSimWrapper()
	{
		return this.simWrapper;
	}

	public void AssertIsLoaded()
	{
		Diagnostics.Assert(this.simWrapper != null, this.name + " > simulation is not loaded");
	}

	public void AddDescriptor(SimulationDescriptor descriptor)
	{
		this.simWrapper.SimulationObject.AddDescriptor(descriptor);
		this.Refresh();
	}

	public SimulationDescriptor GetDescriptorByType(StaticString descriptorType)
	{
		return this.simWrapper.SimulationObject.GetDescriptorFromType(descriptorType);
	}

	public float GetSimPropertyValue(StaticString propertyName)
	{
		return this.simWrapper.GetPropertyValue(propertyName);
	}

	public void SetSimPropertyBaseValue(StaticString propertyName, float value)
	{
		this.simWrapper.SimulationObject.SetPropertyBaseValue(propertyName, value);
		this.Refresh();
	}

	public virtual void AddSimChild(SimMonoBehaviour child)
	{
		// A child coming from another parent is first dropped from that parent's list, so it stays
		// listed under one parent only.
		if (child.simParent != null && child.simParent != this)
		{
			child.simParent.simChildren.Remove(child);
		}
		this.simWrapper.AddChild(child.simWrapper);
		child.simParent = this;
		// Adding the same child again refreshes it without listing it twice.
		if (!this.simChildren.Contains(child))
		{
			this.simChildren.Add(child);
		}
		child.Refresh();
	}

	public void RemoveSimChild(SimMonoBehaviour child)
	{
		this.simWrapper.RemoveChild(child.simWrapper);
		// simParent is cleared only when the child really was in this list.
		if (this.simChildren.Remove(child))
		{
			child.simParent = null;
		}
		// The child is refreshed first, without a parent to climb to once it has been removed;
		// this object then recomputes and refreshes its own parents.
		child.Refresh();
		this.Refresh();
	}

	/// <summary>
	/// Computes the values, then runs Refresh on the sim children and on the sim parent as asked.
	/// </summary>
	public virtual void Refresh(bool refreshParent = true, bool refreshChildren = false)
	{
		this.simWrapper.Refresh();
		if (refreshChildren)
		{
			// A snapshot is taken in case a refresh changes the list. Children are refreshed
			// downward only, and parents upward only, so a refresh never bounces back between a
			// parent and a child.
			foreach (SimMonoBehaviour child in this.simChildren.ToArray())
			{
				child.Refresh(false, true);
			}
		}
		if (refreshParent && this.simParent != null)
		{
			this.simParent.Refresh(true, false);
		}
	}

	protected override void Awake()
	{
		base.Awake();
		this.simWrapper = new SimulationObjectWrapper(this.GetSimClass().Name + "#" + (SimMonoBehaviour.nextSimObjectID++));
		SimulationDescriptor classDescriptor;
		// When the class has no descriptor, the wrapper starts empty and, unlike
		// GetDBDescriptorByName, no error is logged.
		if (Databases.GetDatabase<SimulationDescriptor>().TryGetValue(this.GetSimClass().Name, out classDescriptor))
		{
			this.simWrapper.SimulationObject.AddDescriptor(classDescriptor);
			this.simWrapper.Refresh();
		}
	}

	protected virtual void OnDestroy()
	{
		if (this.simParent != null)
		{
			// This only takes the object off the parent's list; the parent is not refreshed here.
			this.simParent.simChildren.Remove(this);
		}
		this.simWrapper.Dispose();
	}
}
