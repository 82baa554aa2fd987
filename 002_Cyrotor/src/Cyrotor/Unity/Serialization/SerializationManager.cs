using Cyrotor.Unity.Framework;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Cyrotor.Unity.Serialization
{
    [Diagnostics.Tag("Serialization")]
    public class SerializationManager : Manager, IService, ISerializationService
    {
        private Dictionary<Type, XmlSerializer> cache = new Dictionary<Type, XmlSerializer>();
        private Dictionary<Type, XmlSerializer> cacheWithExtraTypes = new Dictionary<System.Type, XmlSerializer>();

        public override IEnumerator BindServices()
        {
            yield return base.BindServices();
            Services.AddService<ISerializationService>(this);
        }

        public XmlSerializer GetXmlSerializer<T>()
        {
            return this.GetXmlSerializerForType(typeof(T));
        }
        public XmlSerializer GetXmlSerializer<T>(System.Type[] extraTypes)
        {
            return this.GetXmlSerializerForType(typeof(T), extraTypes);
        }
        public XmlSerializer GetXmlSerializerForType(Type type)
        {
            Diagnostics.Assert(null != type, "[SerializationManager] GetXmlSerializerForType: invalid null type.");
            XmlSerializer serializer = null;
            if (!this.cache.TryGetValue(type, out serializer))
            {
                serializer = new XmlSerializer(type);
                this.cache.Add(type, serializer);
            }
            return serializer;
        }
        public XmlSerializer GetXmlSerializerForType(Type type, Type[] extraTypes)
        {
            Diagnostics.Assert(null != type, "[SerializationManager] GetXmlSerializerForType: invalid null type.");
            // Null or empty extras use the plain cache.
            if (extraTypes == null || extraTypes.Length == 0)
            {
                return this.GetXmlSerializerForType(type);
            }
            XmlSerializer serializer = null;
            // Keyed by type alone. The first extraTypes given for a type win, and later calls with
            // different extras get that same serializer.
            if (!this.cacheWithExtraTypes.TryGetValue(type, out serializer))
            {
                serializer = new XmlSerializer(type, extraTypes);
                this.cacheWithExtraTypes.Add(type, serializer);
            }
            return serializer;
        }
    }
}
