/*
 * Message stored on the blackboard. LayerID picks its layer, ID stays 0 until the blackboard
 * assigns one, and TimeOut counts down per Tick. WriteXml emits the concrete type's
 * AssemblyQualifiedName, which Blackboard.ReadXml uses with Activator.CreateInstance, so the
 * concrete type needs a parameterless constructor.
 */
using Cyrotor.Xml;
using Cyrotor.Xml.Serialization;


namespace Cyrotor.Unity.AI
{
	public class BlackboardMessage<T> : IXmlSerializable
	{
		public BlackboardMessage(T id, int timeOut)
		{
			this.LayerID = id;
			this.ID = 0UL;
			this.TimeOut = timeOut;
		}

		public virtual void ReadXml(XmlReader reader)
		{
			this.ID = reader.GetAttribute<ulong>("ID");
			this.LayerID = reader.GetAttribute<T>("LayerID");
			this.TimeOut = reader.GetAttribute<int>("TimeOut");
			reader.ReadStartElement();
		}

		public virtual void WriteXml(XmlWriter writer)
		{
			writer.WriteAttributeString<string>("AssemblyQualifiedName", GetType().AssemblyQualifiedName);
			writer.WriteAttributeString<ulong>("ID", ID);
			writer.WriteAttributeString<T>("LayerID", LayerID);
			writer.WriteAttributeString<int>("TimeOut", TimeOut);
		}

		public T LayerID
		{
			get;
			private set;
		}

		public ulong ID
		{
			get;
			internal set;
		}

		public int TimeOut
		{
			get;
			set;
		}
	}
}
