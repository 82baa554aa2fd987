using System;
using System.Collections;
using Cyrotor.Xml;
using Cyrotor.Xml.Serialization;

namespace Cyrotor.Unity.Game
{
	/// <summary>
	/// A part of an empire, with its own order processors (OrderProcessorAttribute). The empire
	/// initializes, loads, releases, saves and disposes its agencies.
	/// </summary>
	public abstract class Agency : IDisposable, IXmlSerializable
	{
		/// <summary>
		/// A named pass of a context, registered on the empire (Empire.RegisterPass).
		/// </summary>
		public delegate IEnumerator Action(string context, string name);

		public virtual IEnumerator Initialize()
		{
			yield break;
		}

		public virtual IEnumerator Load()
		{
			yield break;
		}

		public virtual IEnumerator LoadGame(Game game)
		{
			yield break;
		}

		public virtual void Release()
		{
		}

		public void Dispose()
		{
			this.Dispose(true);
		}

		/// <summary>
		/// The empire finds the agency to read back by this type name (Empire.ReadXml).
		/// </summary>
		public virtual void WriteXml(XmlWriter writer)
		{
			writer.WriteAttributeString("AssemblyQualifiedName", this.GetType().AssemblyQualifiedName);
		}

		public virtual void ReadXml(XmlReader reader)
		{
			reader.ReadStartElement();
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}
}
