/*
 * A marker attribute with no data, allowed once per property or field.
 */
using System;

namespace Cyrotor.Unity.Framework
{
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple=false)]
	public class ServiceAttribute : Attribute
	{
		public ServiceAttribute()
		{
		}
	}
}
