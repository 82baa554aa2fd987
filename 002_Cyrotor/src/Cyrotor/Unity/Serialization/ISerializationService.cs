using System;
using System.Xml.Serialization;
using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Serialization
{
    /// <summary>
    /// Hands out cached XML serializers, one per type.
    /// </summary>
    public interface ISerializationService : IService
    {
        XmlSerializer GetXmlSerializer<T>();

        XmlSerializer GetXmlSerializer<T>(Type[] extraTypes);

        XmlSerializer GetXmlSerializerForType(Type type);

        XmlSerializer GetXmlSerializerForType(Type type, Type[] extraTypes);
    }
}
