/*
 * Service that hands out XmlSerializer instances and caches them, so each type, or each type and
 * extra-type list, is built once. Serializers without extra types are keyed by Type, and those
 * with extra types by a string built from assembly-qualified names.
 */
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
        private Dictionary<string, XmlSerializer> cacheWithExtraTypes = new Dictionary<string, XmlSerializer>();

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
                // Constructing an XmlSerializer is costly, hence the cache.
                serializer = new XmlSerializer(type);
                this.cache.Add(type, serializer);
            }
            return serializer;
        }
        public XmlSerializer GetXmlSerializerForType(Type type, Type[] extraTypes)
        {
            Diagnostics.Assert(null != type, "[SerializationManager] GetXmlSerializerForType: invalid null type.");
            // No extra types means the plain serializer, so the same instance is shared with
            // GetXmlSerializerForType(type).
            if (extraTypes == null || extraTypes.Length == 0)
            {
                return this.GetXmlSerializerForType(type);
            }
            XmlSerializer serializer = null;
            // Keyed by type and the exact list of extraTypes.
            string key = GetExtraTypesKey(type, extraTypes);
            if (!this.cacheWithExtraTypes.TryGetValue(key, out serializer))
            {
                serializer = new XmlSerializer(type, extraTypes);
                this.cacheWithExtraTypes.Add(key, serializer);
            }
            return serializer;
        }

        /// <summary>
        /// Joins the assembly-qualified names with '|', so type T with extras [A, null] gives the
        /// names of T and A followed by a trailing '|'. The same types in another order, such as
        /// [B, A] versus [A, B], get separate cache entries.
        /// </summary>
        private static string GetExtraTypesKey(Type type, Type[] extraTypes)
        {
            string key = type.AssemblyQualifiedName;
            for (int i = 0; i < extraTypes.Length; i++)
            {
                key += "|" + (extraTypes[i] == null ? string.Empty : extraTypes[i].AssemblyQualifiedName);
            }
            return key;
        }
    }
}
