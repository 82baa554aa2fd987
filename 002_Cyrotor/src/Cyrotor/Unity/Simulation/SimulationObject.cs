/*
 * Keeps a tree of named simulation objects, each holding properties, tags and descriptors whose
 * modifiers flow along paths to other objects. Adding or removing a descriptor, child or tag sets
 * the static provider and isRemoving fields, then runs the shared path navigator, whose callbacks
 * attach or detach modifier providers on every object the path reaches. Changes only mark state
 * dirty: per-property bits in propertyBits plus the Dirty flags, which bubble up to parents.
 * Refresh then walks dirty children, rebuilds a dependency-sorted evaluation order if needed, and
 * recomputes dirty property values in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrotor.Extensions;
using Cyrotor.Path;
using Cyrotor.Unity.Framework;
using Cyrotor.Xml;
using Cyrotor.Xml.Serialization;
using UnityEngine;

namespace Cyrotor.Unity.Simulation
{
	[Serializable]
	public class SimulationObject : IDisposable, IPathCompliant<SimulationObject>, IXmlSerializable
	{
		/// <summary>
		/// Bit flags OR-ed into Dirty; Refresh reads the ModifierOrders, Properties and Children
		/// bits, and All sets every bit.
		/// </summary>
		public enum DirtyFlags : uint
		{
			None = 0u,
			ModifierOrders = 1u,
			Properties = 2u,
			Children = 4u,
			Tags = 8u,
			ChildrenOrder = 16u,
			All = uint.MaxValue
		}

		public static Tags GlobalTags = new Tags();

		/// <summary>
		/// Shared by every object; its three callbacks read the static provider and isRemoving, so
		/// callers must set both right before each Traverse call.
		/// </summary>
		private static SimulationPathNavigator pathNavigator = new SimulationPathNavigator(PathNavigator_Found, PathNavigator_BeforeMoveToChildren, PathNavigator_BeforeMoveToParent, true);

		/// <summary>
		/// Current provider for the traversal in progress; the move callbacks replace it with a
		/// copy carrying the new path index, so it changes during a traversal.
		/// </summary>
		private static SimulationModifierProvider provider;

		/// <summary>
		/// Tells the navigator callbacks whether to attach (false) or detach (true) providers;
		/// every method that traverses sets it first.
		/// </summary>
		private static bool isRemoving;

		/// <summary>
		/// Evaluation order as indices into Properties, operands before the properties whose
		/// modifiers read them; null until UpdatePropertiesOrder first builds it. Indices are
		/// stored as bytes.
		/// </summary>
		private byte[] orderedProperties;

		/// <summary>
		/// One dirty bit per property index: property i lives in byte i / 8, bit i % 8. AddProperty
		/// grows it one byte at a time.
		/// </summary>
		private byte[] propertyBits = new byte[1];

		[UnityEngine.SerializeField]
		private List<SimulationProperty> properties;

		private List<SimulationObjectDependency> dependencies = new List<SimulationObjectDependency>();

		[UnityEngine.SerializeField]
		private Tags tags;

		public List<SimulationModifierProvider> AscendantProviders
		{
			get;
			private set;
		}

		public List<SimulationObject> Children
		{
			get;
			private set;
		}

		public List<SimulationModifierProvider> DescendantProviders
		{
			get;
			private set;
		}

		public List<SimulationDescriptorHolder> DescriptorHolders
		{
			get;
			private set;
		}

		public uint Dirty
		{
			get;
			private set;
		}

		public ModifierForwardType ModifierForward
		{
			get;
			set;
		}

		public StaticString Name
		{
			get;
			private set;
		}

		public SimulationObject Parent
		{
			get;
			private set;
		}

		public List<SimulationProperty> Properties
		{
			get
			{
				return this.properties;
			}
			private set
			{
				this.properties = value;
			}
		}

		public Tags Tags
		{
			get
			{
				return this.tags;
			}
			private set
			{
				this.tags = value;
			}
		}

		/// <summary>
		/// Dirty starts with every flag set, so the first Refresh builds the property order before
		/// evaluating anything. A new object has no parent, so it is registered as a root.
		/// </summary>
		public SimulationObject(StaticString name)
		{
			this.Name = name;
			this.Children = new List<SimulationObject>();
			this.AscendantProviders = new List<SimulationModifierProvider>();
			this.DescendantProviders = new List<SimulationModifierProvider>();
			this.DescriptorHolders = new List<SimulationDescriptorHolder>();
			this.Properties = new List<SimulationProperty>();
			this.Tags = new Tags();
			this.Dirty = uint.MaxValue;
			SimulationGlobal.AddRoot(this);
		}

		/// <summary>
		/// The finalizer only drops references; it does not detach from parent or children, since
		/// that touches other managed objects.
		/// </summary>
		~SimulationObject()
		{
			Dispose(false);
		}

		/// <summary>
		/// Reads the layout WriteXml produces: a Name attribute, then Descriptors, Properties and
		/// Tags elements. Descriptors must come first, because they create the properties whose
		/// base values follow.
		/// </summary>
		public virtual void ReadXml(XmlReader reader)
		{
			this.Name = (StaticString)reader.GetAttribute("Name");
			reader.ReadStartElement();
			// When there is no descriptor database, or a name is not found in it, the descriptor
			// is skipped without error.
			IDatabase<SimulationDescriptor> descriptorDatabase = Databases.GetDatabase<SimulationDescriptor>(false);
			SimulationDescriptor descriptor = null;
			reader.ReadStartElement("Descriptors");
			while (reader.IsStartElement("Descriptor"))
			{
				string descriptorName = reader.GetAttribute("Name");
				reader.ReadStartElement("Descriptor");
				if (descriptorDatabase != null && descriptorDatabase.TryGetValue((StaticString)descriptorName, out descriptor))
				{
					AddDescriptor(descriptor);
				}
			}
			reader.ReadEndElement("Descriptors");
			reader.ReadStartElement("Properties");
			while (reader.IsStartElement("Property"))
			{
				string propertyName = reader.GetAttribute("Name");
				reader.ReadStartElement("Property");
				// A value whose property does not exist on this object is read and dropped,
				// because SetPropertyBaseValue ignores unknown names.
				float value = reader.ReadString<float>();
				if (!string.IsNullOrEmpty(propertyName))
				{
					SetPropertyBaseValue(propertyName, value);
				}
				reader.ReadEndElement("Property");
			}
			reader.ReadEndElement("Properties");
			string tagsText = reader.ReadElementString("Tags");
			if (!string.IsNullOrEmpty(tagsText))
			{
				this.Tags.ParseTags(tagsText);
			}
		}

		/// <summary>
		/// Writes only descriptors and properties marked serializable, and stores base values
		/// rather than computed values, so ReadXml can rebuild computed values by re-adding
		/// descriptors.
		/// </summary>
		public virtual void WriteXml(XmlWriter writer)
		{
			writer.WriteAttributeString<StaticString>("Name", this.Name);
			writer.WriteStartElement("Descriptors");
			for (int i = 0; i < DescriptorHolders.Count; i++)
			{
				SimulationDescriptorHolder descriptorHolder = DescriptorHolders[i];
				if (descriptorHolder.Descriptor.IsSerializable)
				{
					writer.WriteStartElement("Descriptor");
					writer.WriteAttributeString<StaticString>("Name", descriptorHolder.Descriptor.Name);
					writer.WriteEndElement();
				}
			}
			writer.WriteEndElement();
			writer.WriteStartElement("Properties");
			for (int i = 0; i < Properties.Count; i++)
			{
				SimulationProperty property = Properties[i];
				if (property.IsSerializable)
				{
					writer.WriteStartElement("Property");
					writer.WriteAttributeString<StaticString>("Name", property.Name);
					writer.WriteString(property.BaseValue);
					writer.WriteEndElement();
				}
			}
			writer.WriteEndElement();
			writer.WriteElementString("Tags", this.Tags.ToString());
		}

		#region IPathCompliant Methods

		/// <summary>
		/// Called when the path matches the current object: attaches or detaches the provider on
		/// the property it targets.
		/// </summary>
		public static PathNavigator<SimulationObject>.Result PathNavigator_Found(SimulationObject current)
		{
			current.ApplyModifierProvider(provider, SimulationObject.isRemoving);
			return PathNavigator<SimulationObject>.Result.Continue;
		}

		/// <summary>
		/// Before descending, stores a copy of the provider at the next path index on the current
		/// object as a descendant provider, so children added later also receive it. A zero index
		/// is logged as an error and processing continues.
		/// </summary>
		public static void PathNavigator_BeforeMoveToChildren(SimulationObject current, int pathIndex)
		{
			if (pathIndex == 0)
			{
				Diagnostics.LogError("the path index is 0. {0}.", provider.DescriptorHolder.Descriptor.Name);
			}
			provider = new SimulationModifierProvider(provider.DescriptorHolder, provider.ModifierDescriptor, pathIndex);
			current.ApplyDescendantProvider(provider, SimulationObject.isRemoving);
		}

		/// <summary>
		/// Mirrors the children callback for upward paths: the copy is kept as an ascendant
		/// provider on the current object.
		/// </summary>
		public static void PathNavigator_BeforeMoveToParent(SimulationObject current, int pathIndex)
		{
			provider = new SimulationModifierProvider(provider.DescriptorHolder, provider.ModifierDescriptor, pathIndex);
			current.ApplyAscendantProvider(provider, SimulationObject.isRemoving);
		}

		#endregion

		/// <summary>
		/// Children stay sorted by name so BinarySearch works. A child whose name is already
		/// present is rejected, as are null and empty-named children. A child attached elsewhere is
		/// detached first.
		/// </summary>
		public void AddChild(SimulationObject child)
		{
			if (child == null)
			{
				Diagnostics.LogWarning("Cannot add a null simulation object, ignoring...");
				return;
			}
			if (StaticString.IsNullOrEmpty(child.Name))
			{
				Diagnostics.LogWarning("Cannot add a simulation object with an empty name, ignoring...");
				return;
			}
			// A negative result is the complement of the insertion point; Insert(~index) below
			// uses it to keep the list sorted.
			int index = Children.BinarySearch(match => match.Name.CompareTo(child.Name));
			if (index >= 0)
			{
				Diagnostics.Assert(child.Parent == this);
				Diagnostics.LogWarning("Cannot add a simulation object twice to the same parent, ignoring...");
				return;
			}
			if (child.Parent != null)
			{
				Diagnostics.Assert(child.Parent != this);
				child.Parent.RemoveChild(child);
			}
			// Providers whose path matches Root at their index were applied to the child because
			// it was a root. They are withdrawn now that it gets a parent; RemoveChild applies
			// them again.
			SimulationModifierProvider ascendantProvider = null;
			for (int i = 0; i < child.AscendantProviders.Count; i++)
			{
				ascendantProvider = child.AscendantProviders[i];
				if (ascendantProvider.ModifierDescriptor.Path.ContainsAt(Cyrotor.Path.Path<SimulationObject>.Root, ascendantProvider.PathIndex))
				{
					child.ApplyModifierProvider(ascendantProvider, true);
				}
			}
			child.Parent = this;
			Children.Insert(~index, child);
			SimulationGlobal.RemoveRoot(child);
			// This object's descendant providers flow down into the new subtree, and the child's
			// ascendant providers flow up from this object.
			isRemoving = false;
			for (int i = 0; i < DescendantProviders.Count; i++)
			{
				provider = DescendantProviders[i];
				pathNavigator.Traverse(child, provider.ModifierDescriptor.Path, provider.PathIndex);
			}
			for (int i = 0; i < child.AscendantProviders.Count; i++)
			{
				provider = child.AscendantProviders[i];
				pathNavigator.Traverse(this, provider.ModifierDescriptor.Path, provider.PathIndex);
			}
			// The whole subtree has new inputs, so every property bit is set and dependents and
			// the parent are asked to recheck.
			SetDirtyFlags((uint)DirtyFlags.Children);
			SetAllPropertyBitsDirty();
			TrimExcess();
			child.TrimExcess();
		}

		/// <summary>
		/// Adds each declared property that is not present yet, at its sorted position. It tags the
		/// object with the descriptor's name and starts each modifier's path from this object at
		/// index 0.
		/// </summary>
		public void AddDescriptor(SimulationDescriptor descriptor)
		{
			if (descriptor == null)
			{
				return;
			}
			for (int i = 0; (descriptor.SimulationPropertyDescriptors != null) && (i < descriptor.SimulationPropertyDescriptors.Length); i++)
			{
				int index = Properties.BinarySearch(match => match.Name.CompareTo(descriptor.SimulationPropertyDescriptors[i].Name));
				if (index >= 0)
				{
					continue;// the property has already been added
				}
				AddProperty(~index, new SimulationProperty(descriptor.SimulationPropertyDescriptors[i]));
			}
			// The tag must be present before the traversals, so paths that test this object's own
			// tags can match it.
			this.Tags.AddTag(descriptor.Name);
			isRemoving = false;
			SimulationDescriptorHolder descriptorHolder = new SimulationDescriptorHolder(this, descriptor);
			if (descriptor.SimulationModifierDescriptors != null)
			{
				for (int i = 0; i < descriptor.SimulationModifierDescriptors.Length; i++)
				{
					provider = new SimulationModifierProvider(descriptorHolder, descriptor.SimulationModifierDescriptors[i], 0);
					pathNavigator.Traverse(this, provider.ModifierDescriptor.Path, provider.PathIndex);
				}
			}
			// The new tag may now satisfy providers held by the parent, children or existing
			// descriptors. The holder is added only afterwards, so this check does not traverse
			// its own modifiers a second time.
			CheckProvidersAgainstNewTag(descriptor.Name);
			DescriptorHolders.Add(descriptorHolder);
			SetDirtyFlags((uint)DirtyFlags.Tags);
			TrimExcess();
		}

		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Returns the first holder whose descriptor type matches, or null; the name variant below
		/// returns StaticString.Empty instead.
		/// </summary>
		public SimulationDescriptor GetDescriptorFromType(StaticString type)
		{
			SimulationDescriptorHolder holder = this.DescriptorHolders.Find(holder1 => holder1.Descriptor.Type == type);
			if (holder == null)
			{
				return null;
			}
			return holder.Descriptor;
		}

		public StaticString GetDescriptorNameFromType(StaticString type)
		{
			SimulationDescriptorHolder holder = this.DescriptorHolders.Find(holder1 => holder1.Descriptor.Type == type);
			if (holder == null)
			{
				return StaticString.Empty;
			}
			return holder.Descriptor.Name;
		}

		/// <summary>
		/// Returns null when no property with that name exists.
		/// </summary>
		public SimulationProperty GetProperty(StaticString name)
		{
			int index = GetPropertyIndex(name);

			if (index >= 0)
			{
				return Properties[index];
			}

			return null;
		}

		/// <summary>
		/// Compute the modifier and property dependency to get the basevalue
		/// </summary>
		public float GetPropertyBaseValue(StaticString name)
		{
			SimulationProperty property = GetProperty(name);

			if (property == null)
			{
				return 0f;
			}

			// Unlike PropertyRefresh, the result is returned without being stored in Value and
			// without clearing the dirty bit.
			SimulationPropertyRefreshContext context = SimulationPropertyRefreshContext.GetContext();

			context.Process(property, this, true, null);

			return context.CurrentValue;
		}

		/// <summary>
		/// Depends on Properties being kept sorted by name, which AddProperty's callers do through
		/// ~index inserts. Returns a negative number when the name is absent.
		/// </summary>
		public int GetPropertyIndex(StaticString name)
		{
			return Properties.BinarySearch(match => match.Name.CompareTo(name));
		}

		public float GetPropertyValue(StaticString name)
		{
			SimulationProperty property = GetProperty(name);
			if (property == null)
			{
				return 0f;
			}

			return property.Value;
		}

		public bool IsPropertyDirty(StaticString propertyName)
		{
			return IsPropertyDirty(GetPropertyIndex(propertyName));
		}

		/// <summary>
		/// Children refresh first, then the order is rebuilt if modifiers changed, then values are
		/// computed. The rebuild must come before PropertiesRefresh, which walks orderedProperties.
		/// Clearing Dirty at the end also drops Tags and any other bits.
		/// </summary>
		public void Refresh()
		{
			if ((Dirty & (uint)DirtyFlags.Children) > 0u)
			{
				for (int i = 0; i < Children.Count; i++)
				{
					Children[i].Refresh();
				}
			}

			if ((this.Dirty & (uint)DirtyFlags.ModifierOrders) > 0u)
			{
				UpdatePropertiesOrder();
			}

			if ((Dirty & (uint)DirtyFlags.Properties) > 0u)
			{
				PropertiesRefresh();
			}

			Dirty = 0u;
		}

		/// <summary>
		/// Removes from the end so each removal leaves earlier indices valid. Afterwards every base
		/// value of any properties still present is reset to 0.
		/// </summary>
		public void RemoveAllDescriptors()
		{
			while (DescriptorHolders.Count > 0)
			{
				SimulationDescriptorHolder holder = DescriptorHolders[DescriptorHolders.Count - 1];
				RemoveDescriptor(holder);
			}
			if (this.Properties != null)
			{
				for (int i = 0; i < Properties.Count; i++)
				{
					this.Properties[i].BaseValue = 0;
				}
			}
		}

		/// <summary>
		/// Does the reverse of AddChild: providers are withdrawn in both directions while the link
		/// still exists, then the child becomes a root again. Its root-matching ascendant providers
		/// are applied to it once more.
		/// </summary>
		public void RemoveChild(SimulationObject child)
		{
			if (child == null)
			{
				return;
			}
			if (!Children.Contains(child))
			{
				return;
			}
			// Detaching must happen before Parent is cleared, because the traversals walk from
			// this object into the child and back.
			isRemoving = true;
			for (int i = 0; i < child.AscendantProviders.Count; i++)
			{
				provider = child.AscendantProviders[i];
				pathNavigator.Traverse(this, provider.ModifierDescriptor.Path, provider.PathIndex);
			}
			for (int i = 0; i < DescendantProviders.Count; i++)
			{
				provider = DescendantProviders[i];
				pathNavigator.Traverse(child, provider.ModifierDescriptor.Path, provider.PathIndex);
			}
			child.Parent = null;
			Children.Remove(child);
			SimulationGlobal.AddRoot(child);
			for (int i = 0; i < child.AscendantProviders.Count; i++)
			{
				provider = child.AscendantProviders[i];
				if (provider.ModifierDescriptor.Path.ContainsAt(Cyrotor.Path.Path<SimulationObject>.Root, provider.PathIndex))
				{
					child.ApplyModifierProvider(child.AscendantProviders[i], false);
				}
			}
			SetDirtyFlags((uint)DirtyFlags.Children);
			SetAllPropertyBitsDirty();
		}

		/// <summary>
		/// Matches by descriptor name, not by reference; the first holder with that name is
		/// removed.
		/// </summary>
		public void RemoveDescriptor(SimulationDescriptor descriptor)
		{
			if (descriptor == null)
			{
				return;
			}
			SimulationDescriptorHolder descriptorHolder = this.DescriptorHolders.Find(match => match.Descriptor.Name == descriptor.Name);

			if (descriptorHolder == null)
			{
				return;
			}

			RemoveDescriptor(descriptorHolder);
		}

		public void RemoveDescriptorByName(StaticString descriptorName)
		{
			SimulationDescriptorHolder descriptorHolder = this.DescriptorHolders.Find(match => match.Descriptor.Name == descriptorName);

			if (descriptorHolder == null)
			{
				return;
			}

			RemoveDescriptor(descriptorHolder);
		}

		/// <summary>
		/// Iterates backwards so removing a holder does not skip the one after it.
		/// </summary>
		public void RemoveDescriptorsByType(StaticString descriptorType)
		{
			for (int i = DescriptorHolders.Count - 1; i >= 0; i--)
			{
				if (DescriptorHolders[i].Descriptor.Type == descriptorType)
				{
					RemoveDescriptor(DescriptorHolders[i]);
				}
			}
		}

		/// <summary>
		/// Refused while parented: the parent's Children list is sorted by name, and renaming would
		/// break its binary searches.
		/// </summary>
		public void Rename(StaticString newName)
		{
			if (this.Parent != null)
			{
				Diagnostics.LogWarning("Cannot rename the object as it already has a parent.");
				return;
			}

			this.Name = newName;
		}

		/// <summary>
		/// Unknown names are ignored. A value equal to the current base value causes no dirty
		/// marking or propagation.
		/// </summary>
		public void SetPropertyBaseValue(string propertyName, float value)
		{
			Diagnostics.Assert(!string.IsNullOrEmpty(propertyName), "[SimulationObjectWrapper] SetPropertyBaseValue: cannot set a base property when the property name is not set.");

			int propertyIndex = this.GetPropertyIndex((StaticString)propertyName);
			if (propertyIndex < 0 || propertyIndex >= properties.Count)
			{
				return;
			}

			SimulationProperty property = properties[propertyIndex];
			if (property.BaseValue != value)
			{
				property.BaseValue = value;
				this.SetPropertyDirty(propertyIndex);
			}
		}

		/// <summary>
		/// Caller passes the sorted insertion point. Dirty bits and orderedProperties entries at or
		/// above that index are shifted up by one so they still describe the same properties.
		/// </summary>
		internal void AddProperty(int propertyIndex, SimulationProperty property)
		{
			// Grows the bit array when it has no spare bit for the new property; for example, 8
			// properties in one byte grow it to two bytes.
			if (properties.Count >= propertyBits.Length * 8)
			{
				Array.Resize(ref this.propertyBits, this.propertyBits.Length + 1);
			}
			// Shifts bits at and above the insertion bit one place left within its byte and ORs
			// them back in. For example, inserting at 3 into 0b00001000 gives 0b00011000, so the
			// property that moved to 4 stays dirty.
			if (propertyIndex != Properties.Count)
			{
				byte marker = 128;

				int index = propertyIndex / 8;
				int shift = propertyIndex % 8;

				int bit = this.propertyBits[index] & marker;
				byte i = (byte)(255 << shift);
				i = (byte)(propertyBits[index] & i);
				i <<= 1;
				propertyBits[index] |= i;

				// Each following byte moves left by one, taking in the old top bit of the byte
				// before it as its lowest bit.
				int previous = 0;
				for (index++; index < propertyBits.Length; index++)
				{
					previous = propertyBits[index] & marker;
					propertyBits[index] <<= 1;
					if (bit != 0)
					{
						propertyBits[index]++;
					}
					bit = previous;
				}
			}
			Properties.Insert(propertyIndex, property);

			// Existing entries at or above the new index are bumped and the new index is appended
			// last. For example, [1,0] with an insert at 1 becomes [2,0,1]. A later ModifierOrders
			// rebuild fixes its position.
			if (orderedProperties != null)
			{
				for (int i = 0; i < orderedProperties.Length; i++ )
				{
					if ( orderedProperties[i] >= propertyIndex )
					{
						orderedProperties[i]++;
					}
				}
				Array.Resize(ref this.orderedProperties, orderedProperties.Length + 1);
				orderedProperties[orderedProperties.Length - 1] = (byte)propertyIndex;
			}

			SetPropertyDirty(propertyIndex);
		}

		/// <summary>
		/// Applies a tag added across the tree to this object and then to each descendant,
		/// reattaching providers whose paths now match.
		/// </summary>
		internal void AddGlobalTag(StaticString tag)
		{
			isRemoving = false;
			CheckProvidersAgainstNewTag(tag);
			SetDirtyFlags((uint)DirtyFlags.Tags);
			for (int i = 0; i < Children.Count; i++)
			{
				Children[i].AddGlobalTag(tag);
			}
		}

		/// <summary>
		/// Return true if the property have been marked as dirty ...
		/// </summary>
		internal bool IsPropertyDirty(int propertyIndex)
		{
			if (propertyIndex < 0 || propertyIndex >= properties.Count)
			{
				return false;
			}
			// For example, index 10 reads byte 1, bit 2. Indices outside Properties report false,
			// so the spare bits SetAllPropertyBitsDirty sets are never seen.
			int index = propertyIndex / 8;
			int shift = propertyIndex % 8;
			byte bits = propertyBits[index];
			return (bits & (1 << shift)) > 0;
		}

		/// <summary>
		/// Clean properties are skipped. A dirty one is recomputed through the shared refresh
		/// context, stored in Value, and has its bit cleared.
		/// </summary>
		internal void PropertyRefresh(int propertyIndex)
		{
			if (IsPropertyDirty(propertyIndex))
			{
				SimulationPropertyRefreshContext propertyContex = SimulationPropertyRefreshContext.GetContext();
				SimulationProperty property = Properties[propertyIndex];
				propertyContex.Process(property, this, false, null);
				property.Value = propertyContex.CurrentValue;
				SetPropertyBitRefreshed(propertyIndex);
			}
		}

		internal void PropertyRefresh(StaticString propertyName)
		{
			int propertyIndex = GetPropertyIndex(propertyName);
			PropertyRefresh(propertyIndex);
		}

		/// <summary>
		/// The reverse of AddGlobalTag: providers that passed through this object on that tag are
		/// withdrawn, here and in every descendant.
		/// </summary>
		internal void RemoveGlobalTag(StaticString tag)
		{
			isRemoving = true;
			CheckProvidersAgainstRemovingTag(tag);
			SetDirtyFlags((uint)DirtyFlags.Tags);
			for (int i = 0; i < Children.Count; i++)
			{
				Children[i].RemoveGlobalTag(tag);
			}
		}

		/// <summary>
		/// With disposing true, it detaches from the parent and the root list, disposes children
		/// depth-first, removes descriptors so their modifiers leave other objects, and disposes
		/// properties. Each removed child is added back as a root, then removes itself from the
		/// root list in its own Dispose.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (Parent != null)
				{
					Parent.RemoveChild(this);
				}
				SimulationGlobal.RemoveRoot(this);
				if (null != Children)
				{
					while (0 < Children.Count)
					{
						SimulationObject child = Children[0];
						RemoveChild(child);
						child.Dispose();
					}
				}
				if (null != DescriptorHolders)
				{
					while (0 < DescriptorHolders.Count)
					{
						RemoveDescriptor(DescriptorHolders[0]);
					}
				}
				if (null != Properties)
				{
					foreach (SimulationProperty property in Properties)
					{
						property.Dispose();
					}
				}
			}
			// References are dropped in both the Dispose and finalizer paths.
			Parent = null;
			DescriptorHolders = null;
			Properties = null;
			AscendantProviders = null;
			DescendantProviders = null;
			Tags = null;
		}

		/// <summary>
		/// Counts how many modifier links make the given object depend on this one; a second link
		/// only raises the count.
		/// </summary>
		private void AddDependency(SimulationObject dependency)
		{
			SimulationObjectDependency simulationObjectDependency = this.dependencies.Find(item => item.Dependency == dependency);
			if (simulationObjectDependency.Dependency == dependency)
			{
				simulationObjectDependency.ReferenceCount++;
				return;
			}
			dependencies.Add(new SimulationObjectDependency(dependency, 1));
			dependencies.TrimExcess();
		}

		/// <summary>
		/// On removal, the first provider with the same modifier descriptor and the same source
		/// context is removed; otherwise the provider is appended.
		/// </summary>
		private void ApplyAscendantProvider(SimulationModifierProvider provider, bool removing)
		{
			if (removing)
			{
				for (int i = 0; i < AscendantProviders.Count; i++)
				{
					if (AscendantProviders[i].ModifierDescriptor == provider.ModifierDescriptor && AscendantProviders[i].DescriptorHolder.Context == provider.DescriptorHolder.Context)
					{
						AscendantProviders.RemoveAt(i);
						break;
					}
				}
				return;
			}
			AscendantProviders.Add(provider);
		}

		private void ApplyDescendantProvider(SimulationModifierProvider provider, bool removing)
		{
			if (removing)
			{
				for (int i = 0; i < DescendantProviders.Count; i++)
				{
					if (DescendantProviders[i].ModifierDescriptor == provider.ModifierDescriptor && DescendantProviders[i].DescriptorHolder.Context == provider.DescriptorHolder.Context)
					{
						DescendantProviders.RemoveAt(i);
						break;
					}
				}
				return;
			}
			DescendantProviders.Add(provider);
		}

		/// <summary>
		/// Removal finds the first provider matching by descriptor and source context, removes it,
		/// marks the property dirty and releases bind-on-source dependencies. Properties that do
		/// not exist or are sealed ignore the provider either way.
		/// </summary>
		private void ApplyModifierProvider(SimulationModifierProvider provider, bool removing)
		{
			if (removing)
			{
				int propertyIndex = GetPropertyIndex(provider.ModifierDescriptor.TargetPropertyName);
				if (propertyIndex < 0 || propertyIndex >= properties.Count)
				{
					return;
				}
				SimulationProperty property = properties[propertyIndex];
				if (property.PropertyDescriptor.IsSealed)
				{
					return;
				}
				for (int i = 0; i < property.ModifierProviders.Count; i++)
				{
					if (property.ModifierProviders[i].ModifierDescriptor == provider.ModifierDescriptor && property.ModifierProviders[i].DescriptorHolder.Context == provider.DescriptorHolder.Context)
					{
						property.ModifierProviders.RemoveAt(i);
						this.SetPropertyDirty(propertyIndex);
						SimulationModifierDescriptor.ForEachPropertyOperandFunction forEachPropertyOperation = target =>
						{
							if (provider.ModifierDescriptor.IsBindOnSource && provider.DescriptorHolder.Context != this)
							{
								provider.DescriptorHolder.Context.RemoveDependency(this);
							}
							return true;
						};
						provider.ModifierDescriptor.ForEachPropertyOperand(forEachPropertyOperation);
						break;
					}
				}
				return;
			}

			int targetPropertyIndex = GetPropertyIndex(provider.ModifierDescriptor.TargetPropertyName);
			if (targetPropertyIndex < 0 || targetPropertyIndex >= properties.Count)
			{
				return;
			}

			SimulationProperty targetProperty = properties[targetPropertyIndex];
			if (targetProperty.PropertyDescriptor.IsSealed)
			{
				return;
			}

			// A bind-on-source modifier from another object reads that object's properties. The
			// source records this object as dependent, so its later changes trigger this object's
			// CheckForDirtyProperties.
			if (provider.ModifierDescriptor.IsBindOnSource && provider.DescriptorHolder.Context != this)
			{
				provider.DescriptorHolder.Context.AddDependency(this);
			}
			else
			{
				// The callback returns false when the target comes before an operand in the
				// current order. Such a false result sets ModifierOrders so Refresh rebuilds the
				// order.
				SimulationModifierDescriptor.ForEachPropertyOperandFunction isOrderedAfterOperand = dependancy =>
				{
					int dependentIndex = GetPropertyIndex(dependancy);
					for (int i = 0; i < orderedProperties.Length; i++)
					{
						if (orderedProperties[i] == targetPropertyIndex)
						{
							return false;
						}
						if (orderedProperties[i] == dependentIndex)
						{
							break;
						}
					}
					return true;
				};
				if (orderedProperties != null && !provider.ModifierDescriptor.ForEachPropertyOperand(isOrderedAfterOperand))
				{
					this.SetDirtyFlags((uint)DirtyFlags.ModifierOrders);
				}
			}
			// Providers stay sorted by priority, then operation, then source object name; an equal
			// key inserts at the found position.
			int index = targetProperty.ModifierProviders.BinarySearch(match =>
			{
				int result = match.ModifierDescriptor.Priority.CompareTo(provider.ModifierDescriptor.Priority);
				if (result == 0)
				{
					result = match.ModifierDescriptor.Operation.CompareTo(provider.ModifierDescriptor.Operation);
					if (result == 0)
					{
						result = match.DescriptorHolder.Context.Name.CompareTo(provider.DescriptorHolder.Context.Name);
					}
				}
				return result;
			});
			if (index < 0)
			{
				index = ~index;
			}
			targetProperty.ModifierProviders.Insert(index, provider);
			SetPropertyDirty(targetPropertyIndex);
		}

		/// <summary>
		/// Scans ordered positions after orderedPropertyIndex, or all of them at -1, and sets the
		/// bit of each property whose NeedRefresh reports it out of date. When something became
		/// dirty or a start position was given, the check spreads to dependents and the parent.
		/// </summary>
		private void CheckForDirtyProperties(int orderedPropertyIndex = -1)
		{
			bool dirty = false;
			if (orderedProperties == null || properties == null)
			{
				return;
			}
			if (orderedProperties.Length != properties.Count)
			{
				Diagnostics.LogWarning("The ordered properties and the properties collections have not the same size.", new object[0]);
			}
			// Only later positions can read the changed property. For example, with order [2,0,1]
			// and property 2 changed, properties 0 and 1 are checked.
			for (int i = orderedPropertyIndex + 1; i < orderedProperties.Length; i++)
			{
				int index = orderedProperties[i];
				if (IsPropertyDirty(index))
				{
					continue;
				}
				if (properties[index].NeedRefresh(this))
				{
					dirty = true;
					SetPropertyBitDirty(index);
				}
			}
			if (dirty || orderedPropertyIndex >= 0)
			{
				SetDirtyFlags((uint)DirtyFlags.Properties);
				for (int i = 0; i < dependencies.Count; i++)
				{
					dependencies[i].Dependency.CheckForDirtyProperties();
				}
				if (Parent != null)
				{
					Parent.CheckForDirtyProperties();
				}
			}
		}

		/// <summary>
		/// Called after this object gains a tag. It re-runs every provider whose path, at its
		/// current index, expects that tag: from the parent's descendants, from the children's
		/// ascendants, and from this object's own descriptors at index 0.
		/// </summary>
		private void CheckProvidersAgainstNewTag(StaticString tag)
		{
			if (Parent != null)
			{
				for (int i = 0; i < Parent.DescendantProviders.Count; i++)
				{
					provider = Parent.DescendantProviders[i];
					if (provider.ModifierDescriptor.Path.ContainsAt(tag, provider.PathIndex))
					{
						pathNavigator.Traverse(this, provider.ModifierDescriptor.Path, provider.PathIndex);
					}
				}
			}
			for (int i = 0; i < Children.Count; i++)
			{
				for (int j = 0; j < Children[i].AscendantProviders.Count; j++)
				{
					provider = Children[i].AscendantProviders[j];
					if (provider.ModifierDescriptor.Path.ContainsAt(tag, provider.PathIndex))
					{
						pathNavigator.Traverse(this, provider.ModifierDescriptor.Path, provider.PathIndex);
					}
				}
			}
			for (int i = 0; i < DescriptorHolders.Count; i++)
			{
				if (DescriptorHolders[i].Descriptor.SimulationModifierDescriptors == null)
				{
					continue;
				}
				for (int j = 0; j < DescriptorHolders[i].Descriptor.SimulationModifierDescriptors.Length; j++)
				{
					SimulationModifierDescriptor modifierDescriptor = DescriptorHolders[i].Descriptor.SimulationModifierDescriptors[j];
					if (modifierDescriptor.Path.ContainsAt(tag, 0))
					{
						provider = new SimulationModifierProvider(DescriptorHolders[i], modifierDescriptor, 0);
						pathNavigator.Traverse(this, provider.ModifierDescriptor.Path, provider.PathIndex);
					}
				}
			}
		}

		/// <summary>
		/// Called before a tag is removed. Stored providers whose previous path element, the one
		/// that matched this object, is that tag are withdrawn from the children or parent and
		/// dropped. Index 0 has no previous element and is skipped.
		/// </summary>
		private void CheckProvidersAgainstRemovingTag(StaticString tag)
		{
			for (int i = 0; i < DescendantProviders.Count; i++)
			{
				if (DescendantProviders[i].PathIndex == 0)
				{
					continue;
				}
				if (DescendantProviders[i].ModifierDescriptor.Path.ContainsAt(tag, DescendantProviders[i].PathIndex - 1))
				{
					provider = DescendantProviders[i];
					for (int j = 0; j < Children.Count; j++)
					{
						pathNavigator.Traverse(Children[j], provider.ModifierDescriptor.Path, provider.PathIndex);
					}
					DescendantProviders.RemoveAt(i);
					// Steps back after RemoveAt so the element that moved into slot i is examined
					// too.
					i--;
				}
			}
			for (int i = 0; i < AscendantProviders.Count; i++)
			{
				if (AscendantProviders[i].PathIndex == 0)
				{
					continue;
				}
				if (AscendantProviders[i].ModifierDescriptor.Path.ContainsAt(tag, AscendantProviders[i].PathIndex - 1))
				{
					if (Parent != null)
					{
						provider = AscendantProviders[i];
						pathNavigator.Traverse(Parent, provider.ModifierDescriptor.Path, provider.PathIndex);
					}
					AscendantProviders.RemoveAt(i);
					i--;
				}
			}
		}

		/// <summary>
		/// Inserts the properties this property's modifiers read just before its position in
		/// propertyOrdered, recursing into their own operands. Bind-on-source operands belong to
		/// another object and are skipped. Returns false for an unknown operand or a cycle.
		/// </summary>
		private bool InsertDependencies(int propertyIndex, SimulationProperty property, List<SimulationProperty> propertyOrdered)
		{
			SimulationModifierProvider provider = null;
			SimulationModifierDescriptor.ForEachPropertyOperandFunction foreachPropertyOperation = target =>
				{
					if (!provider.ModifierDescriptor.IsBindOnSource || provider.DescriptorHolder.Context == this)
					{
						SimulationProperty simulationProperty = GetProperty(target);
						if (simulationProperty == null)
						{
							Diagnostics.LogError("Invalid target name: {0} on object {1}.", target, Name);
							return false;
						}
						// An operand already placed before the property is fine. One found at or
						// after it means the chain came back to a property still being placed,
						// which is a cycle.
						int index = propertyOrdered.IndexOf(simulationProperty);
						if (index >= 0)
						{
							if (index >= propertyIndex)
							{
								Diagnostics.LogWarning("A cylic reference have been found in the modifiers of the properties {0}.", property.Name);
								return false;
							}
							return true;
						}
						// The operand takes the property's slot and the property moves one place
						// right. For example, [B] with B reading A becomes [A, B], then A's own
						// operands are placed before it.
						propertyOrdered.Insert(propertyIndex, simulationProperty);
						propertyIndex++;
						return InsertDependencies(propertyIndex - 1, simulationProperty, propertyOrdered);
					}
					return true;
				};
			for (int i = 0; i < property.ModifierProviders.Count; i++)
			{
				provider = property.ModifierProviders[i];
				if (!provider.ModifierDescriptor.ForEachPropertyOperand(foreachPropertyOperation))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Follows the dependency order, so each property's operands already hold fresh values when
		/// it is computed.
		/// </summary>
		private void PropertiesRefresh()
		{
			for (int i = 0; i < Properties.Count; i++)
			{
				PropertyRefresh(orderedProperties[i]);
			}
		}

		/// <summary>
		/// Decrements the reference count and forgets the dependent object when the count reaches
		/// zero.
		/// </summary>
		private void RemoveDependency(SimulationObject dependency)
		{
			SimulationObjectDependency simulationObjectDependency = dependencies.Find(item => item.Dependency == dependency);
			if (simulationObjectDependency.Dependency == dependency)
			{
				simulationObjectDependency.ReferenceCount--;
				if (simulationObjectDependency.ReferenceCount == 0)
				{
					dependencies.Remove(simulationObjectDependency);
				}
			}
		}

		/// <summary>
		/// Detaches the descriptor's modifiers everywhere their paths reach, then removes the
		/// holder. Its properties are removed unless another remaining holder also declares them.
		/// </summary>
		private void RemoveDescriptor(SimulationDescriptorHolder descriptorHolder)
		{
			if (descriptorHolder == null)
			{
				return;
			}
			if (descriptorHolder.Descriptor == null)
			{
				return;
			}
			isRemoving = true;
			if (descriptorHolder.Descriptor.SimulationModifierDescriptors != null)
			{
				for (int i = 0; i < descriptorHolder.Descriptor.SimulationModifierDescriptors.Length; i++)
				{
					provider = new SimulationModifierProvider(descriptorHolder, descriptorHolder.Descriptor.SimulationModifierDescriptors[i], 0);
					pathNavigator.Traverse(this, provider.ModifierDescriptor.Path, provider.PathIndex);
				}
			}
			Diagnostics.Assert(this.DescriptorHolders != null);
			this.DescriptorHolders.Remove(descriptorHolder);
			if (descriptorHolder.Descriptor.SimulationPropertyDescriptors != null)
			{
				for (int i = 0; i < descriptorHolder.Descriptor.SimulationPropertyDescriptors.Length; i++)
				{
					int index = Properties.BinarySearch(match => match.Name.CompareTo(descriptorHolder.Descriptor.SimulationPropertyDescriptors[i].Name));
					if (index < 0)
					{
						continue;
					}
					// The holder has already been removed, so this only finds other descriptors
					// that declare the same property name.
					bool found = DescriptorHolders.Exists(holder => holder.Descriptor.SimulationPropertyDescriptors != null && holder.Descriptor.SimulationPropertyDescriptors.Any(propertyDescriptor => propertyDescriptor.Name == descriptorHolder.Descriptor.SimulationPropertyDescriptors[i].Name));
					if (found)
					{
						continue;
					}
					RemovePropertyAt(index);
				}
			}
			// Providers that reached this object through the descriptor's name are withdrawn
			// before the tag itself is removed.
			CheckProvidersAgainstRemovingTag(descriptorHolder.Descriptor.Name);
			this.Tags.RemoveTag(descriptorHolder.Descriptor.Name);
			SetDirtyFlags((uint)DirtyFlags.Tags);
		}

		/// <summary>
		/// Removes the property and releases the dependencies its remote providers created. It also
		/// takes its index out of orderedProperties, renumbering higher entries.
		/// </summary>
		private void RemovePropertyAt(int propertyIndex)
		{
			SimulationProperty property = properties[propertyIndex];

			for (int i = propertyIndex; i < propertyBits.Length; i++)
			{
				if (i + 1 < propertyBits.Length)
				{
					propertyBits[i] = propertyBits[i + 1];
				}
				else
				{
					propertyBits[i] = 0;
				}
			}
			for (int i = 0; i < property.ModifierProviders.Count; i++)
			{
				if (property.ModifierProviders[i].DescriptorHolder.Context != this)
				{
					property.ModifierProviders[i].DescriptorHolder.Context.RemoveDependency(this);
				}
			}

			property.ModifierProviders.Clear();

			// Entries above the index are decremented and the removed index is closed up. For
			// example, [2,0,3,1] without 2 becomes [0,2,1].
			if (orderedProperties != null)
			{
				bool needMoving = false;
				for (int i = 0; i < orderedProperties.Length; i++)
				{
					if (orderedProperties[i] > propertyIndex)
					{
						orderedProperties[i]--;
					}
					else if (orderedProperties[i] == propertyIndex)
					{
						needMoving = true;
						continue;
					}
					if (needMoving == true)
					{
						orderedProperties[i - 1] = orderedProperties[i];
					}
				}
				Array.Resize(ref this.orderedProperties, orderedProperties.Length - 1);
			}

			// Both flags are needed: values may change, and the evaluation order must be rebuilt
			// without this property.
			SetDirtyFlags((uint)(DirtyFlags.Properties | DirtyFlags.ModifierOrders));
			properties.RemoveAt(propertyIndex);
		}

		/// <summary>
		/// Marks every bit, including spare ones, then sets Properties and asks dependents and the
		/// parent to recheck against this object's changed state.
		/// </summary>
		private void SetAllPropertyBitsDirty()
		{
			for (int i = 0; i < propertyBits.Length; i++)
			{
				propertyBits[i] = 255;
			}
			SetDirtyFlags((uint)DirtyFlags.Properties);
			for (int i = 0; i < dependencies.Count; i++)
			{
				dependencies[i].Dependency.CheckForDirtyProperties();
			}
			if (Parent != null)
			{
				Parent.CheckForDirtyProperties();
			}
		}

		/// <summary>
		/// Ancestors only get the Children flag, so Refresh finds this object. Propagation stops at
		/// the first ancestor that already has it, since everything above was marked then.
		/// </summary>
		private void SetDirtyFlags(uint newFlag)
		{
			Dirty |= newFlag;
			if (Parent != null && (Parent.Dirty & (uint)DirtyFlags.Children) == 0u)
			{
				Parent.SetDirtyFlags((uint)DirtyFlags.Children);
			}
		}

		/// <summary>
		/// Does nothing if the bit is already set. Otherwise it marks the property and checks later
		/// properties in the order, which may read it.
		/// </summary>
		private void SetPropertyDirty(int propertyIndex)
		{
			if (!IsPropertyDirty(propertyIndex))
			{
				SetPropertyBitDirty(propertyIndex);
				SetDirtyFlags((uint)DirtyFlags.Properties);
				if (orderedProperties != null)
				{
					int index = Array.IndexOf<byte>(orderedProperties, (byte)propertyIndex);
					CheckForDirtyProperties(index);
				}
			}
		}

		/// <summary>
		/// Sets bit propertyIndex % 8 of byte propertyIndex / 8; for example, index 9 sets bit 1 of
		/// byte 1.
		/// </summary>
		private void SetPropertyBitDirty(int propertyIndex)
		{
			int index = propertyIndex / 8;
			int shift = propertyIndex % 8;
			byte bit = this.propertyBits[index];
			this.propertyBits[index] = (byte)(bit | (1 << shift));
		}

		private void SetPropertyBitRefreshed(int propertyIndex)
		{
			int index = propertyIndex / 8;
			int shift = propertyIndex % 8;
			byte bit = propertyBits[index];
			propertyBits[index] = (byte)(bit & (~(1 << shift)));
		}

		/// <summary>
		/// Releases spare list capacity after structural changes, including each property's
		/// provider list.
		/// </summary>
		private void TrimExcess()
		{
			AscendantProviders.TrimExcess();
			Children.TrimExcess();
			DescendantProviders.TrimExcess();
			DescriptorHolders.TrimExcess();
			Properties.TrimExcess();
			Tags.TrimExcess();
			dependencies.TrimExcess();
			for (int i = 0; i < Properties.Count; i++)
			{
				Properties[i].ModifierProviders.TrimExcess();
			}
		}

		/// <summary>
		/// Rebuilds orderedProperties so each property follows every property its local modifiers
		/// read. Properties are taken from a stack, last first. A failed dependency insert, such as
		/// a cycle or unknown operand, returns at once without marking anything dirty.
		/// </summary>
		private void UpdatePropertiesOrder()
		{
			if (orderedProperties == null || orderedProperties.Length != Properties.Count)
			{
				orderedProperties = new byte[Properties.Count];
			}
			// Stack pops in reverse list order. For example, with [A, B] and A reading B, B is
			// placed first and A follows.
			Stack<SimulationProperty> propertyStack = new Stack<SimulationProperty>(Properties);
			List<SimulationProperty> propertyOrdered = new List<SimulationProperty>();
			while (propertyStack.Count > 0)
			{
				SimulationProperty simulationProperty = propertyStack.Pop();
				if (propertyOrdered.Contains(simulationProperty))
				{
					continue;
				}
				int index = propertyOrdered.Count;
				propertyOrdered.Add(simulationProperty);
				if (!InsertDependencies(index, simulationProperty, propertyOrdered))
				{
					return;
				}
			}
			// Maps each ordered property back to its sorted index in Properties.
			for (int i = 0; i < propertyOrdered.Count; i++)
			{
				byte index = (byte)GetPropertyIndex(propertyOrdered[i].Name);
				orderedProperties[i] = index;
			}
			// With a new order, every value is recomputed on the next refresh.
			this.SetAllPropertyBitsDirty();
		}
	}
}
