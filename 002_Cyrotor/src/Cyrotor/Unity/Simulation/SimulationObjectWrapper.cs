/*
 * Wraps one SimulationObject and forwards the child, property, refresh and XML calls to it.
 * Refresh raises Refreshed with the wrapper itself as the argument, after the object's own Refresh
 * has returned. Dispose disposes the object and then drops it, so the wrapper must not be used
 * afterwards.
 */
using System;
using Cyrotor.Xml;
using Cyrotor.Xml.Serialization;

namespace Cyrotor.Unity.Simulation
{
	/// <summary>
	/// Owns a simulation object for a game entity; Refresh raises Refreshed once the values are
	/// computed.
	/// </summary>
	public class SimulationObjectWrapper : IDisposable, IXmlSerializable
	{
		public SimulationObjectWrapper(StaticString name)
		{
			// The name passed here becomes the object's Name; the parameterless constructor leaves
			// the object to ReadXml, which starts it with StaticString.Empty.
			this.SimulationObject = new SimulationObject(name);
		}

		/// <summary>
		/// For deserialization: ReadXml creates the simulation object.
		/// </summary>
		protected SimulationObjectWrapper()
		{
		}

		public event Action<object> Refreshed;

		public SimulationObject SimulationObject { get; private set; }

		public StaticString Name
		{
			get
			{
				return this.SimulationObject.Name;
			}
		}

		public void AddChild(SimulationObjectWrapper child)
		{
			this.SimulationObject.AddChild(child.SimulationObject);
		}

		public void RemoveChild(SimulationObjectWrapper child)
		{
			this.SimulationObject.RemoveChild(child.SimulationObject);
		}

		public float GetPropertyValue(StaticString propertyName)
		{
			return this.SimulationObject.GetPropertyValue(propertyName);
		}

		public void Refresh()
		{
			this.SimulationObject.Refresh();
			// Refreshed is raised only when a handler is attached.
			if (this.Refreshed != null)
			{
				this.Refreshed(this);
			}
		}

		public virtual void ReadXml(XmlReader reader)
		{
			// A wrapper built with a name already holds an object, and the XML is read into that
			// same object; only a wrapper from the parameterless constructor gets a new one here.
			if (this.SimulationObject == null)
			{
				this.SimulationObject = new SimulationObject(StaticString.Empty);
			}
			this.SimulationObject.ReadXml(reader);
		}

		public virtual void WriteXml(XmlWriter writer)
		{
			this.SimulationObject.WriteXml(writer);
		}

		public void Dispose()
		{
			this.Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
			// With disposing false the object is not disposed, but the reference is still cleared.
			if (disposing && this.SimulationObject != null)
			{
				this.SimulationObject.Dispose();
			}
			this.SimulationObject = null;
		}
	}
}
