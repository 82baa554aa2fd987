/*
 * Controls a component's start-up and shutdown. Awake leaves it disabled. Ignite runs BindServices
 * as a coroutine step, then marks the manager ignited and enables it. Release calls Releasing,
 * then disables it again. The BindService variants check a provider once per frame until a service
 * of type T is registered, and some pass that service to a callback. LastError holds a status
 * code, and a non-zero code is logged when it is set through a message overload.
 */
using System;
using System.Collections;
using System.Diagnostics;
using UnityEngine;

namespace Cyrotor.Unity.Framework
{
	public partial class Manager : Behaviour
	{
		public bool HasBeenIgnited
		{
			get;
			private set;
		}

		public int LastError
		{
			get;
			private set;
		}

		public string LastMessage
		{
			get;
			private set;
		}

		public Manager()
		{
		}

		public virtual IEnumerator BindServices()
		{
			yield return null;
		}

		protected IEnumerator BindService<T>() where T : class, IService
		{
			T service = Services.GetService<T>();
			// The loop waits one frame per attempt and has no timeout, so the coroutine only ends
			// once T is registered. The found service is used only to end the wait.
			while ((object)service == null)
			{
				yield return null;
				service = Services.GetService<T>();
			}
			yield break;
		}

		protected IEnumerator BindService<T>(IServiceProvider serviceProvider) where T : class, IService
		{
			if (serviceProvider == null)
			{
				throw new ArgumentNullException("The specified service provider is null.");
			}
			T service = serviceProvider.GetService<T>();
			while ((object)service == null)
			{
				yield return null;
				service = serviceProvider.GetService<T>();
			}
			yield break;
		}

		protected IEnumerator BindService<T>(Action<T> action) where T : class, IService
		{
			T service = Services.GetService<T>();
			while ((object)service == null)
			{
				yield return null;
				service = Services.GetService<T>();
			}
			// A null callback makes this variant behave like a plain wait.
			if (action != null)
			{
				action(service);
			}
			yield break;
		}

		protected IEnumerator BindService<T>(IServiceProvider serviceProvider, Action<T> action) where T : class, IService
		{
			if (serviceProvider == null)
			{
				throw new ArgumentNullException("The specified service provider is null.");
			}
			T service = serviceProvider.GetService<T>();
			while ((object)service == null)
			{
				yield return null;
				service = serviceProvider.GetService<T>();
			}
			if (action != null)
			{
				action(service);
			}
			yield break;
		}

		protected override void Awake()
		{
			base.Awake();
			this.HasBeenIgnited = false;
			// The manager stays disabled until Ignite has finished binding.
			base.enabled = false;
		}

		public IEnumerator Ignite()
		{
			// A repeat call while ignited returns at once, so binding runs at most once per
			// Ignite/Release cycle.
			if (this.HasBeenIgnited)
			{
				yield break;
			}
			// An error code of 0 clears LastError, and the message is not logged because only
			// non-zero errors are logged.
			this.SetLastError(0, "Igniting...");
			// Binding runs only when the concrete type implements IService. Otherwise Ignite
			// finishes in the same step.
			if (typeof(IService).IsAssignableFrom(base.GetType()))
			{
				yield return this.BindServices();
			}
			this.HasBeenIgnited = true;
			base.enabled = true;
			if (this.LastError == 0)
			{
			}
			yield break;
		}

		public void Release()
		{
			// Release before Ignite, or a second Release, does nothing, so Releasing runs once per
			// ignition.
			if (!this.HasBeenIgnited)
			{
				return;
			}
			this.Releasing();
			this.HasBeenIgnited = false;
			base.enabled = false;
			if (this.LastError == 0)
			{
			}
		}

		protected virtual void Releasing()
		{
		}

		protected void SetLastError(int error)
		{
			this.LastError = error;
		}

		/// <summary>
		/// For example, SetLastError(5, "x") stores 5 and logs "x", while SetLastError(0, "x") only
		/// resets the code.
		/// </summary>
		protected void SetLastError(int error, string message)
		{
			this.LastError = error;
			if (error != 0)
			{
				Diagnostics.LogError(message, new object[0]);
			}
		}

		protected void SetLastError(int error, string format, params object[] args)
		{
			this.LastError = error;
			if (error != 0)
			{
				Diagnostics.LogError(format, args);
			}
		}

		/// <summary>
		/// Calls are removed at compile time unless ENABLE_PROFILER is defined, and their arguments
		/// are then not evaluated, so LastMessage stays unchanged.
		/// </summary>
		[Conditional("ENABLE_PROFILER")]
		protected void SetLastMessage(string message)
		{
			this.LastMessage = message;
		}

		[Conditional("ENABLE_PROFILER")]
		protected void SetLastMessage(string format, params object[] args)
		{
			this.LastMessage = string.Format(format, args);
		}
	}
}
