using System;
using System.Collections.Generic;
using Cyrotor.Xml.Serialization;

namespace Cyrotor.Unity.Framework
{
	/// <summary>
	/// One database per element type. Loads go into the revision after CurrentRevision; Commit
	/// makes that the current revision, and RollbackTo removes from every database what later
	/// revisions added.
	/// </summary>
	public static class Databases
	{
		private static readonly Dictionary<Type, IDatabaseControl> databases = new Dictionary<Type, IDatabaseControl>();

		public static int CurrentRevision { get; private set; }

		public static void Commit()
		{
			Databases.CurrentRevision++;
		}

		/// <summary>
		/// The database of T, or, when none was loaded, null or a KeyNotFoundException as asked.
		/// </summary>
		public static IDatabase<T> GetDatabase<T>(bool throwExceptionIfNotFound = true) where T : IDatatableElement
		{
			IDatabaseControl database;
			if (Databases.databases.TryGetValue(typeof(T), out database))
			{
				return (IDatabase<T>)database;
			}
			if (throwExceptionIfNotFound)
			{
				throw new KeyNotFoundException("There is no database of type '" + typeof(T) + "'.");
			}
			return null;
		}

		public static bool LoadDatabase<T>(string path, XmlAttributeOverride[] overrides = null, XmlExtraType[] extraTypes = null) where T : IDatatableElement
		{
			return Databases.LoadDatabase(typeof(T), path, overrides, extraTypes);
		}

		public static bool LoadDatabase(Type type, string path, XmlAttributeOverride[] overrides = null, XmlExtraType[] extraTypes = null)
		{
			IDatabaseControl database;
			if (!Databases.databases.TryGetValue(type, out database))
			{
				database = (IDatabaseControl)Activator.CreateInstance(typeof(Database<>).MakeGenericType(type));
				Databases.databases.Add(type, database);
			}
			return database.LoadFile(path, overrides, extraTypes);
		}

		public static void RollbackTo(int revision)
		{
			foreach (IDatabaseControl database in Databases.databases.Values)
			{
				database.RollbackTo(revision);
			}
			Databases.CurrentRevision = revision;
		}
	}
}
