/*
 * Models one empire as a set of agencies, named passes grouped by context, and a route from order
 * types to agency methods. The lifecycle is Initialize, then Load or LoadGame, then Release. Each
 * of these steps is a coroutine that forwards to every registered agency in dictionary order, and
 * Load and LoadGame throw unless initialization has finished. AddAgency reads the
 * OrderProcessorAttribute list on each agency and records a handler per order type, which
 * PreprocessOrder and ProcessOrder look up by the order's runtime type. DoPasses sorts a context's
 * passes by their dependency names and yields each pass's action in turn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Cyrotor.Unity.Simulation;
using Cyrotor.Utilities;
using Cyrotor.Xml;
using Cyrotor.Xml.Serialization;

namespace Cyrotor.Unity.Game
{
	/// <summary>
	/// Represents an empire or a faction.
	/// </summary>
	public class Empire : SimulationObjectWrapper, System.IDisposable, IXmlSerializable
	{
		/// <summary>
		/// An entry in a context's pass list: the name other passes can depend on, the names this
		/// pass depends on, and the action it runs.
		/// </summary>
		private struct Pass
		{
			/// <summary>
			/// Tells the topological sort that a pass is identified by its Name and is ordered by
			/// the names listed in Dependencies.
			/// </summary>
			public class TopologicalMapper : TopologicalMapper<Empire.Pass, string>
			{
				public override IEnumerable<string> GetDependencies(Empire.Pass pass)
				{
					// A null dependency array yields nothing, so that pass carries no ordering
					// constraint.
					if (pass.Dependencies != null)
					{
						for (int i = 0; i < pass.Dependencies.Length; i++)
						{
							yield return pass.Dependencies[i];
						}
					}
					yield break;
				}

				public override string GetIndex(Empire.Pass t)
				{
					return t.Name;
				}
			}

			public string Name { get; private set; }

			public string[] Dependencies { get; private set; }

			public Agency.Action Action { get; private set; }

			/// <summary>
			/// Because dependencies is a params array, a call that passes no names gets an empty
			/// array.
			/// </summary>
			public Pass(string name, Agency.Action action, params string[] dependencies)
			{
				this.Name = name;
				this.Action = action;
				this.Dependencies = dependencies;
			}
		}

		private bool disposed;

		private bool disposing;

		/// <summary>
		/// Holds the passes registered so far for each context name. OnRelease clears it, so passes
		/// must be registered again after a release.
		/// </summary>
		private Dictionary<string, TopologicalSortedList<Empire.Pass, string>> passesByContext = new Dictionary<string, TopologicalSortedList<Empire.Pass, string>>();

		/// <summary>
		/// Keyed by the agency's exact runtime type, so there is at most one agency per concrete
		/// type. A lookup by a base type finds nothing unless that exact type was added.
		/// </summary>
		private Dictionary<System.Type, Agency> agenciesByType = new Dictionary<System.Type, Agency>();

		/// <summary>
		/// Maps an order's runtime type to the agency methods that handle it; only AddAgency fills
		/// it.
		/// </summary>
		private Dictionary<System.Type, Orders.OrderProcessorInfo> orderProcessorInfoByType = new Dictionary<System.Type, Orders.OrderProcessorInfo>();

		public IEnumerable<Agency> Agencies
		{
			get
			{
				return this.agenciesByType.Values;
			}
		}

		/// <summary>
		/// Gives a single-bit mask for this empire, e.g. Index 3 gives 1 &lt;&lt; 3 = 8. An int
		/// shift count is taken modulo 32, so masks are distinct only for indexes 0 to 31.
		/// </summary>
		public int Bits
		{
			get
			{
				return 1 << this.Index;
			}
		}

		public bool HasBeenInitialized
		{
			get;
			private set;
		}

		public bool HasBeenLoaded
		{
			get;
			private set;
		}

		public int Index
		{
			get;
			set;
		}

		public Empire(StaticString name)
			: base(name)
		{
		}

		protected Empire()
		{
		}

		public override void ReadXml(XmlReader reader)
		{
			int attribute = reader.GetAttribute<int>("Index");
			base.ReadXml(reader);
			// The Index attribute is used only to initialize an empire that is not yet
			// initialized; an already initialized empire keeps its current Index.
			if (!this.HasBeenInitialized)
			{
				// Drives initialization to completion synchronously, so each agency's Initialize
				// step has run before its saved state is read into it.
				Coroutine coroutine = Coroutine.StartCoroutine(this.Initialize(attribute), null);
				coroutine.RunUntilIsFinished();
			}
			reader.ReadStartElement("Agencies");
			while (reader.IsStartElement())
			{
				// Each child element names an agency type. Only an agency already registered under
				// that exact type receives the element's content.
				string attribute2 = reader.GetAttribute("AssemblyQualifiedName");
				System.Type type = System.Type.GetType(attribute2);
				Agency agency = this.GetAgency(type);
				if (agency != null)
				{
					reader.ReadElementSerializable<Agency>(ref agency);
				}
			}
			reader.ReadEndElement("Agencies");
		}

		public override void WriteXml(XmlWriter writer)
		{
			writer.WriteAttributeString("AssemblyQualifiedName", base.GetType().AssemblyQualifiedName);
			// ReadXml passes this Index to Initialize.
			writer.WriteAttributeString("Index", this.Index.ToString());
			writer.WriteAttributeString("Name", this.Name.ToString());
			base.WriteXml(writer);
			writer.WriteStartElement("Agencies");
			// Agencies are written in dictionary order, and ReadXml matches them by type name
			// rather than by position.
			foreach (Agency current in this.Agencies)
			{
				IXmlSerializable element = current;
				writer.WriteElementSerializable<IXmlSerializable>(ref element);
			}
			writer.WriteEndElement();
		}

		public IEnumerator DoPasses(string context)
		{
			// Yields nothing when no pass has been registered for the context.
			if (this.passesByContext.ContainsKey(context))
			{
				TopologicalSortedList<Empire.Pass, string> passes = this.passesByContext[context];
				// The list is sorted on every call, so passes registered since the last run are
				// also ordered by the names they depend on.
				passes.Sort<Empire.Pass.TopologicalMapper>();
				for (int pass = 0; pass < passes.Count; pass++)
				{
					// Each action receives the context and its own pass name. The enumerator it
					// returns is yielded to whatever runner drives DoPasses.
					yield return passes[pass].Action(context, passes[pass].Name);
				}
			}
			yield break;
		}

		public void RegisterPass(string context, string name, Agency.Action action, params string[] dependencies)
		{
			TopologicalSortedList<Empire.Pass, string> topologicalSortedList = null;
			// The context's list is created the first time a pass is registered for it.
			if (!this.passesByContext.TryGetValue(context, out topologicalSortedList))
			{
				topologicalSortedList = new TopologicalSortedList<Empire.Pass, string>();
				this.passesByContext.Add(context, topologicalSortedList);
			}
			topologicalSortedList.Add(new Empire.Pass(name, action, dependencies));
		}

		public Agency GetAgency(System.Type type)
		{
			Agency result;
			// Returns null for an unregistered type, including a base type of a registered agency.
			if (this.agenciesByType.TryGetValue(type, out result))
			{
				return result;
			}
			return null;
		}

		public T GetAgency<T>() where T : Agency
		{
			Agency agency;
			if (this.agenciesByType.TryGetValue(typeof(T), out agency))
			{
				return agency as T;
			}
			return (T)((object)null);
		}

		public IEnumerator Initialize(int index)
		{
			this.Index = index;
			yield return this.OnInitialize();
			// Set only after every agency's Initialize step has been yielded, so an exception
			// partway through leaves it false.
			this.HasBeenInitialized = true;
			yield break;
		}

		public IEnumerator Load()
		{
			// Iterator bodies run lazily, so this throws when the enumerator is first advanced,
			// not when Load is called.
			if (!this.HasBeenInitialized)
			{
				throw new InvalidOperationException("Empire must be initialized first.");
			}
			yield return this.OnLoad();
			this.HasBeenLoaded = true;
			yield break;
		}

		public IEnumerator LoadGame(Game game)
		{
			if (!this.HasBeenInitialized)
			{
				throw new InvalidOperationException("Empire must be initialized first.");
			}
			yield return this.OnLoadGame(game);
			yield break;
		}

		public bool PreprocessOrder(Orders.Order order)
		{
			if (order == null)
			{
				throw new ArgumentNullException("order");
			}
			Orders.OrderProcessorInfo orderProcessorInfo;
			// An order type with no registered handler passes preprocessing; otherwise the
			// agency's preprocessor decides.
			return !this.orderProcessorInfoByType.TryGetValue(order.GetType(), out orderProcessorInfo) || orderProcessorInfo.Preprocess(order);
		}

		public IEnumerator ProcessOrder(Orders.Order order)
		{
			if (order == null)
			{
				throw new ArgumentNullException("order");
			}
			Orders.OrderProcessorInfo orderProcessorInfo;
			// An order with no registered handler finishes immediately and nothing is done.
			if (this.orderProcessorInfoByType.TryGetValue(order.GetType(), out orderProcessorInfo))
			{
				yield return orderProcessorInfo.Process(order);
			}
			yield break;
		}

		public void Release()
		{
			// Releases the agencies and drops all passes, then marks the empire uninitialized so
			// it can be initialized again. The agencies themselves stay registered.
			this.OnRelease();
			this.HasBeenInitialized = false;
		}

		protected virtual void AddAgency(Agency agency)
		{
			// Throws before either dictionary is changed if an agency of the same concrete type
			// was added earlier.
			if (this.agenciesByType.ContainsKey(agency.GetType()))
			{
				throw new InvalidOperationException(string.Format("An agency of type '{0}' is already contained in the collection.", agency.GetType().ToString()));
			}
			this.agenciesByType.Add(agency.GetType(), agency);
			// Attributes are read with inherit set to true, so attributes on base agency classes
			// count too. Dictionary.Add throws for an order type that is already mapped, including
			// one mapped by another agency.
			Orders.OrderProcessorAttribute[] array = agency.GetType().GetCustomAttributes(typeof(Orders.OrderProcessorAttribute), true) as Orders.OrderProcessorAttribute[];
			for (int i = 0; i < array.Length; i++)
			{
				Orders.OrderProcessorInfo orderProcessorInfo = new Orders.OrderProcessorInfo();
				orderProcessorInfo.Initialize(agency, array[i]);
				this.orderProcessorInfoByType.Add(array[i].OrderType, orderProcessorInfo);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				this.disposing = disposing;
				// Agencies are disposed and both maps cleared only on explicit disposal.
				// base.Dispose runs on every call, including repeated ones.
				if (disposing)
				{
					foreach (Agency current in this.Agencies)
					{
						current.Dispose();
					}
					this.agenciesByType.Clear();
					this.orderProcessorInfoByType.Clear();
				}
				this.disposed = true;
			}
			base.Dispose(disposing);
		}

		protected virtual IEnumerator OnInitialize()
		{
			foreach (KeyValuePair<System.Type, Agency> kvp in this.agenciesByType)
			{
				yield return kvp.Value.Initialize();
			}
			yield break;
		}

		protected virtual IEnumerator OnLoad()
		{
			foreach (KeyValuePair<System.Type, Agency> kvp in this.agenciesByType)
			{
				yield return kvp.Value.Load();
			}
			yield break;
		}

		protected virtual IEnumerator OnLoadGame(Game game)
		{
			foreach (KeyValuePair<System.Type, Agency> kvp in this.agenciesByType)
			{
				yield return kvp.Value.LoadGame(game);
			}
			yield break;
		}

		protected virtual void OnRelease()
		{
			foreach (KeyValuePair<System.Type, Agency> current in this.agenciesByType)
			{
				current.Value.Release();
			}
			this.passesByContext.Clear();
		}
	}
}
