/*
 * Wraps a generic list in a settable Elements property that starts out null.
 */
using System.Collections.Generic;

namespace Cyrotor.Unity.Framework
{
	public class SerializableList<T>
	{
		public List<T> Elements
		{
			get;
			set;
		}

		public SerializableList()
		{
		}
	}
}
