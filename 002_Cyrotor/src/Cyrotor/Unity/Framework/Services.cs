/*
 * A process-wide static registry that maps each type to one IService instance, filled through
 * AddService. Lookups return null when nothing is registered under the requested type.
 */
using System;
using System.Collections.Generic;

namespace Cyrotor.Unity.Framework
{
	public static class Services
	{
		private static Dictionary<Type, IService> services;

		static Services()
		{
			Services.services = new Dictionary<Type, IService>();
		}

		public static void AddService(Type type, IService service)
		{
			// Dictionary.Add throws on a duplicate type, so each type can be registered only once.
			Services.services.Add(type, service);
		}

		public static void AddService<T>(T service)
		where T : IService
		{
			Services.services.Add(typeof(T), service);
		}

		public static IService GetService(Type type)
		{
			IService service = null;
			if (Services.services.TryGetValue(type, out service))
			{
				return service;
			}
			return null;
		}

		public static T GetService<T>()
		where T : class, IService
		{
			IService service = null;
			if (Services.services.TryGetValue(typeof(T), out service))
			{
				// The as cast returns null when an entry added through the non-generic AddService
				// under T's type is not actually a T.
				return service as T;
			}
			return (T)null;
		}
	}
}
