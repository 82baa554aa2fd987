/*
 * Reads object graphs from XML by reflection. Deserialize picks the root type, either an extra
 * type named by the root element or the serializer's own type, and hands it to ReadObject.
 * ReadObject reads simple types from the element's text. For other types it builds an instance,
 * sets the attributes, then walks the child elements through a TypeMap. GetMap builds that TypeMap
 * once per type, and MapMember applies the overrides to each member as the map is built. Items of
 * repeated-element collections are gathered while reading and assigned once the element ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace Cyrotor.Xml.Serialization
{
	/// <summary>
	/// Reads objects from XML by the System.Xml.Serialization attributes on their members
	/// (XmlAttribute, XmlElement, XmlArray and XmlArrayItem, XmlText, XmlAnyElement, XmlIgnore,
	/// XmlType). Unlike the system serializer it also sets members with a non-public setter. Unknown
	/// attributes and elements are skipped.
	/// </summary>
	public class XmlSerializer
	{
		private readonly Type type;
		private readonly XmlAttributeOverride[] overrides;
		/// <summary>
		/// Keyed by element name; two extra types with the same element name leave the later one.
		/// </summary>
		private readonly Dictionary<string, Type> extraTypes = new Dictionary<string, Type>();
		/// <summary>
		/// Filled by GetMap and kept for the serializer's lifetime, so each type is reflected over
		/// once.
		/// </summary>
		private readonly Dictionary<Type, TypeMap> maps = new Dictionary<Type, TypeMap>();

		public XmlSerializer(Type type, XmlAttributeOverride[] overrides = null, XmlExtraType[] extraTypes = null)
		{
			this.type = type;
			// An empty array lets MapMember loop over the overrides with no null check.
			this.overrides = overrides ?? new XmlAttributeOverride[0];
			if (extraTypes != null)
			{
				foreach (XmlExtraType extraType in extraTypes)
				{
					// An extra type whose name FindType could not resolve is dropped.
					if (extraType.Type != null)
					{
						this.extraTypes[XmlSerializer.GetElementName(extraType.Type)] = extraType.Type;
					}
				}
			}
		}

		/// <summary>
		/// Reads the element the reader is on: as the extra type of that element's name if there is
		/// one, else as the serializer's type.
		/// </summary>
		public object Deserialize(System.Xml.XmlReader reader)
		{
			// MoveToContent skips the declaration, comments and whitespace, so LocalName is the
			// root element's name.
			reader.MoveToContent();
			Type elementType;
			if (!this.extraTypes.TryGetValue(reader.LocalName, out elementType))
			{
				elementType = this.type;
			}
			return this.ReadObject(reader, elementType);
		}

		/// <summary>
		/// The order of the checks matters: string comes first, so null text stays null for
		/// strings, while null text for a value type gives its default (0 for int, false for bool).
		/// A Nullable type gives null for empty text, so "" reads as null for int? and "5" reads as
		/// 5.
		/// </summary>
		internal static object ConvertFromString(string text, Type type)
		{
			if (type == typeof(string))
			{
				return text;
			}
			if (text == null)
			{
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			}
			Type underlyingType = Nullable.GetUnderlyingType(type);
			if (underlyingType != null)
			{
				return text.Length == 0 ? null : XmlSerializer.ConvertFromString(text, underlyingType);
			}
			if (type == typeof(StaticString))
			{
				return new StaticString(text);
			}
			if (type.IsEnum)
			{
				// Spaces become commas, so a flags value written "A B" parses as "A,B", the
				// inverse of ConvertToString.
				return Enum.Parse(type, text.Trim().Replace(' ', ','));
			}
			if (type == typeof(bool))
			{
				// Lowercasing lets "True" pass, since XmlConvert accepts only "true", "false", "1"
				// and "0".
				return System.Xml.XmlConvert.ToBoolean(text.Trim().ToLowerInvariant());
			}
			if (type == typeof(Type))
			{
				return XmlSerializer.FindType(text);
			}
			if (typeof(IConvertible).IsAssignableFrom(type))
			{
				// Parsing uses the invariant culture, so "1.5" reads as 1.5 in any locale.
				return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
			}
			return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
		}

		/// <summary>
		/// null gives an empty string, bool gives lowercase, flags "A, B" give "A B", and
		/// formattable values use the invariant culture.
		/// </summary>
		internal static string ConvertToString(object value)
		{
			if (value == null)
			{
				return string.Empty;
			}
			if (value is bool)
			{
				return (bool)value ? "true" : "false";
			}
			if (value is Enum)
			{
				return value.ToString().Replace(", ", " ");
			}
			IFormattable formattable = value as IFormattable;
			return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
		}

		/// <summary>
		/// Resolves a full or assembly-qualified type name in any loaded assembly.
		/// </summary>
		internal static Type FindType(string name)
		{
			// Type.GetType resolves assembly-qualified names. The loop then keeps the first loaded
			// assembly that knows the name, and null means none did.
			Type found = Type.GetType(name);
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				found = found ?? assembly.GetType(name);
			}
			return found;
		}

		/// <summary>
		/// The checks run in order: XmlType name, then XmlRoot name, then lowercase keywords for
		/// string, int, float and double. Otherwise the generic arity is cut, so List`1 gives
		/// "List".
		/// </summary>
		private static string GetElementName(Type type)
		{
			XmlTypeAttribute xmlType = type.GetCustomAttribute<XmlTypeAttribute>(false);
			if (xmlType != null && !string.IsNullOrEmpty(xmlType.TypeName))
			{
				return xmlType.TypeName;
			}
			XmlRootAttribute xmlRoot = type.GetCustomAttribute<XmlRootAttribute>(false);
			if (xmlRoot != null && !string.IsNullOrEmpty(xmlRoot.ElementName))
			{
				return xmlRoot.ElementName;
			}
			if (type == typeof(string) || type == typeof(int) || type == typeof(float) || type == typeof(double))
			{
				return type == typeof(int) ? "int" : type == typeof(float) ? "float" : type.Name.ToLowerInvariant();
			}
			int arity = type.Name.IndexOf('`');
			return arity < 0 ? type.Name : type.Name.Substring(0, arity);
		}

		/// <summary>
		/// Only arrays and List, IList, ICollection and IEnumerable of T count as collections; null
		/// means the member holds a single value.
		/// </summary>
		private static Type GetItemType(Type type)
		{
			if (type.IsArray)
			{
				return type.GetElementType();
			}
			if (type.IsGenericType && type != typeof(string))
			{
				Type definition = type.GetGenericTypeDefinition();
				if (definition == typeof(List<>) || definition == typeof(IList<>) || definition == typeof(ICollection<>) || definition == typeof(IEnumerable<>))
				{
					return type.GetGenericArguments()[0];
				}
			}
			return null;
		}

		private static bool IsSimple(Type type)
		{
			type = Nullable.GetUnderlyingType(type) ?? type;
			// A simple type is read from its element's text, never as child elements.
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(StaticString) || type == typeof(Type);
		}

		private static object ToCollection(IList items, Member member)
		{
			if (member.Type.IsArray)
			{
				Array array = Array.CreateInstance(member.ItemType, items.Count);
				items.CopyTo(array, 0);
				return array;
			}
			// List<T> can be assigned to every non-array collection type GetItemType recognizes.
			IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(member.ItemType));
			foreach (object item in items)
			{
				list.Add(item);
			}
			return list;
		}

		private static object ReadValue(string text, Type type, string name)
		{
			try
			{
				return XmlSerializer.ConvertFromString(text, type);
			}
			catch (Exception exception)
			{
				// The name gives the element, or the element and attribute as in "Unit.Speed", so
				// a bad value can be found in the file.
				throw new System.Xml.XmlException(string.Format("'{0}' has an invalid value '{1}' for type {2}.", name, text, type.Name), exception);
			}
		}

		/// <summary>
		/// Starts on the element's start tag and returns past its end tag, on every path.
		/// </summary>
		private object ReadObject(System.Xml.XmlReader reader, Type objectType)
		{
			string name = reader.LocalName;
			if (XmlSerializer.IsSimple(objectType))
			{
				return XmlSerializer.ReadValue(reader.ReadElementContentAsString(), objectType, name);
			}
			// true allows a non-public parameterless constructor.
			object instance = Activator.CreateInstance(objectType, true);
			TypeMap map = this.GetMap(objectType);
			if (reader.MoveToFirstAttribute())
			{
				do
				{
					Member member;
					// Attributes not in the map, xmlns among them, are ignored.
					if (map.Attributes.TryGetValue(reader.LocalName, out member))
					{
						member.Set(instance, XmlSerializer.ReadValue(reader.Value, member.Type, name + "." + reader.LocalName));
					}
				}
				while (reader.MoveToNextAttribute());
				// MoveToElement returns the reader to the element, so IsEmptyElement refers to it.
				reader.MoveToElement();
			}
			// A member whose element never appears is not in the dictionary and keeps its
			// constructed value.
			Dictionary<Member, ArrayList> collections = new Dictionary<Member, ArrayList>();
			if (reader.IsEmptyElement)
			{
				reader.Read();
			}
			else
			{
				reader.ReadStartElement();
				// The loop stops at this element's own end tag, because each child read consumes
				// its whole subtree.
				while (reader.MoveToContent() != System.Xml.XmlNodeType.EndElement)
				{
					ElementMap element;
					if (reader.NodeType == System.Xml.XmlNodeType.Element && map.Elements.TryGetValue(reader.LocalName, out element))
					{
						if (element.Member.ItemTypes != null)
						{
							// Each occurrence of a wrapped collection replaces the member, so if
							// the element appears twice the last one wins.
							element.Member.Set(instance, XmlSerializer.ToCollection(this.ReadItems(reader, element.Member), element.Member));
						}
						else if (element.Member.ItemType != null)
						{
							// Each occurrence adds one item, even when other elements come between
							// the occurrences.
							XmlSerializer.Collect(collections, element.Member).Add(this.ReadObject(reader, element.Type));
						}
						else
						{
							element.Member.Set(instance, this.ReadObject(reader, element.Type));
						}
					}
					else if (reader.NodeType == System.Xml.XmlNodeType.Element && map.Any != null)
					{
						// Each element with no mapping is read whole into an XmlNode item.
						XmlSerializer.Collect(collections, map.Any).Add(new System.Xml.XmlDocument().ReadNode(reader));
					}
					else if (reader.NodeType != System.Xml.XmlNodeType.Element && map.Text != null)
					{
						// ReadContentAsString joins consecutive text and CDATA nodes into one
						// value.
						map.Text.Set(instance, XmlSerializer.ReadValue(reader.ReadContentAsString(), map.Text.Type, name));
					}
					else
					{
						// Skip consumes the whole subtree, so unknown nested content is passed
						// over.
						reader.Skip();
					}
				}
				reader.ReadEndElement();
			}
			foreach (KeyValuePair<Member, ArrayList> collection in collections)
			{
				collection.Key.Set(instance, XmlSerializer.ToCollection(collection.Value, collection.Key));
			}
			return instance;
		}

		private static ArrayList Collect(Dictionary<Member, ArrayList> collections, Member member)
		{
			ArrayList items;
			if (!collections.TryGetValue(member, out items))
			{
				items = new ArrayList();
				collections.Add(member, items);
			}
			return items;
		}

		private ArrayList ReadItems(System.Xml.XmlReader reader, Member member)
		{
			ArrayList items = new ArrayList();
			if (reader.IsEmptyElement)
			{
				reader.Read();
				return items;
			}
			reader.ReadStartElement();
			while (reader.MoveToContent() != System.Xml.XmlNodeType.EndElement)
			{
				Type itemType;
				if (reader.NodeType == System.Xml.XmlNodeType.Element && member.ItemTypes.TryGetValue(reader.LocalName, out itemType))
				{
					items.Add(this.ReadObject(reader, itemType));
				}
				else
				{
					reader.Skip();
				}
			}
			reader.ReadEndElement();
			return items;
		}

		private TypeMap GetMap(Type mappedType)
		{
			TypeMap map;
			if (this.maps.TryGetValue(mappedType, out map))
			{
				return map;
			}
			map = new TypeMap();
			// Adding the map before its members are filled in makes it the cached entry for this
			// type.
			this.maps.Add(mappedType, map);
			HashSet<string> seen = new HashSet<string>();
			// From the most derived type up, so that each member is taken from the type declaring it
			// and a hidden or overridden member is taken once.
			for (Type declaringType = mappedType; declaringType != null && declaringType != typeof(object); declaringType = declaringType.BaseType)
			{
				foreach (MemberInfo info in declaringType.GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				{
					// The same name seen again in a base type is skipped.
					if ((info is PropertyInfo || info is FieldInfo) && seen.Add(info.Name))
					{
						this.MapMember(map, mappedType, info);
					}
				}
			}
			return map;
		}

		private void MapMember(TypeMap map, Type mappedType, MemberInfo info)
		{
			PropertyInfo property = info as PropertyInfo;
			FieldInfo field = info as FieldInfo;
			// Getter-only properties, indexers, readonly fields and XmlIgnore members are never
			// read. GetSetMethod(true) also finds a private setter, so
			// SimulationPropertyDescriptor reads XmlSerializableName, while its Name is XmlIgnore.
			if ((property != null && (property.GetSetMethod(true) == null || property.GetIndexParameters().Length > 0)) || (field != null && field.IsInitOnly) || Attribute.IsDefined(info, typeof(XmlIgnoreAttribute), true))
			{
				return;
			}
			string rename = null;
			foreach (XmlAttributeOverride attributeOverride in this.overrides)
			{
				// The override matches when its type is the mapped type or a base or interface of
				// it. A later match replaces an earlier rename, and Ignore drops the member at
				// once.
				if (attributeOverride.Type != null && attributeOverride.Type.IsAssignableFrom(mappedType) && attributeOverride.MemberName == info.Name)
				{
					if (attributeOverride.Ignore)
					{
						return;
					}
					rename = string.IsNullOrEmpty(attributeOverride.XmlName) ? null : attributeOverride.XmlName;
				}
			}
			Member member = new Member();
			member.Type = property != null ? property.PropertyType : field.FieldType;
			member.ItemType = XmlSerializer.GetItemType(member.Type);
			member.Set = property != null ? (Action<object, object>)property.SetValue : field.SetValue;
			Attribute[] attributes = Attribute.GetCustomAttributes(info, true);
			XmlAttributeAttribute xmlAttribute = attributes.OfType<XmlAttributeAttribute>().FirstOrDefault();
			XmlElementAttribute[] xmlElements = attributes.OfType<XmlElementAttribute>().ToArray();
			if (xmlAttribute != null)
			{
				// An XmlAttribute name wins over the member's own name, so
				// SimulationModifierDescriptor.XmlSerializablePath is read from the attribute
				// "Path".
				map.Attributes[rename ?? (string.IsNullOrEmpty(xmlAttribute.AttributeName) ? info.Name : xmlAttribute.AttributeName)] = member;
			}
			else if (attributes.OfType<XmlTextAttribute>().Any())
			{
				map.Text = member;
			}
			else if (attributes.OfType<XmlAnyElementAttribute>().Any())
			{
				map.Any = member;
			}
			else if (member.ItemType != null && xmlElements.Length == 0)
			{
				// A wrapped collection: one element holding an element per item.
				member.ItemTypes = new Dictionary<string, Type>();
				XmlArrayItemAttribute[] xmlArrayItems = attributes.OfType<XmlArrayItemAttribute>().ToArray();
				if (xmlArrayItems.Length == 0)
				{
					// With no XmlArrayItem, items are named after their type, so a
					// List<SimulationPropertyDescriptor> reads "SimulationPropertyDescriptor"
					// children.
					member.ItemTypes[XmlSerializer.GetElementName(member.ItemType)] = member.ItemType;
				}
				foreach (XmlArrayItemAttribute xmlArrayItem in xmlArrayItems)
				{
					Type itemType = xmlArrayItem.Type ?? member.ItemType;
					member.ItemTypes[string.IsNullOrEmpty(xmlArrayItem.ElementName) ? XmlSerializer.GetElementName(itemType) : xmlArrayItem.ElementName] = itemType;
				}
				XmlArrayAttribute xmlArray = attributes.OfType<XmlArrayAttribute>().FirstOrDefault();
				// A null ElementMap type marks a wrapped collection, whose items are typed through
				// ItemTypes.
				map.Elements[rename ?? (xmlArray != null && !string.IsNullOrEmpty(xmlArray.ElementName) ? xmlArray.ElementName : info.Name)] = new ElementMap(member, null);
			}
			else if (xmlElements.Length == 0)
			{
				map.Elements[rename ?? info.Name] = new ElementMap(member, member.ItemType ?? member.Type);
			}
			else
			{
				// An element per value; on a collection, each occurrence adds an item.
				foreach (XmlElementAttribute xmlElement in xmlElements)
				{
					Type elementType = xmlElement.Type ?? member.ItemType ?? member.Type;
					// The explicit ElementName comes first; failing that, the element name of an
					// explicit Type, and only then the member name.
					string elementName = !string.IsNullOrEmpty(xmlElement.ElementName) ? xmlElement.ElementName : (xmlElement.Type != null ? XmlSerializer.GetElementName(xmlElement.Type) : info.Name);
					map.Elements[rename ?? elementName] = new ElementMap(member, elementType);
				}
			}
		}

		/// <summary>
		/// ItemTypes set means a wrapped collection; ItemType alone means items read from repeated
		/// elements.
		/// </summary>
		private class Member
		{
			public Type Type;
			public Type ItemType;
			public Dictionary<string, Type> ItemTypes;
			public Action<object, object> Set;
		}

		private class ElementMap
		{
			public ElementMap(Member member, Type type)
			{
				this.Member = member;
				this.Type = type;
			}

			public Member Member { get; private set; }

			public Type Type { get; private set; }
		}

		/// <summary>
		/// Text and Any hold one member each, so a later member with the same XML attribute
		/// replaces the earlier one.
		/// </summary>
		private class TypeMap
		{
			public Dictionary<string, Member> Attributes = new Dictionary<string, Member>();
			public Dictionary<string, ElementMap> Elements = new Dictionary<string, ElementMap>();
			public Member Text;
			public Member Any;
		}
	}
}
