/*
 * Acts as the service container for a running game and the root of its Ancillary components.
 * Ignite collects the ancillaries under this object, starts all their ignitions at once, and waits
 * for each in turn. It throws a GameException on the first recorded exception and otherwise sets
 * HasBeenInitialized. Release, which runs only after a completed ignition, calls OnRelease,
 * releases the ancillaries and empties the service map. Disposal, reached from OnDestroy or the
 * finalizer, releases the game only when called explicitly, then drops ancillaries and services
 * either way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Simulation;
using Cyrotor.Xml;
using Cyrotor.Xml.Serialization;
using UnityEngine;

namespace Cyrotor.Unity.Game
{
	/// <summary>
	/// Represents the base class for launching and managing a game.
	/// </summary>
	[Diagnostics.Tag("Game")]
	public class Game : Cyrotor.Unity.Framework.Behaviour, IDisposable, IServiceContainer, Cyrotor.Unity.Framework.IServiceProvider, IGame, IXmlSerializable
	{
		/// <summary>
		/// Keyed by the type given at registration, not the service's runtime type. Dictionary.Add
		/// throws on a second registration under the same key.
		/// </summary>
		private Dictionary<System.Type, IService> services;

		private Ancillary[] ancillaries;

		private bool disposed;

		private bool disposing;

		public bool HasBeenInitialized
		{
			get;
			private set;
		}

		public IServiceContainer Services
		{
			get
			{
				return this;
			}
		}

		protected Ancillary[] Ancillaries
		{
			get
			{
				return this.ancillaries;
			}
		}

		public Game()
		{
			this.services = new Dictionary<System.Type, IService>();
		}

		public virtual void ReadXml(XmlReader reader)
		{
			reader.ReadStartElement();
			SimulationGlobal.ReadXml(reader);
		}

		public virtual void WriteXml(XmlWriter writer)
		{
			writer.WriteAttributeString("AssemblyQualifiedName", base.GetType().AssemblyQualifiedName);
			SimulationGlobal.WriteXml(writer);
		}

		public void AddService(System.Type type, IService service)
		{
			this.services.Add(type, service);
		}

		public void AddService<T>(T service) where T : IService
		{
			this.services.Add(typeof(T), service);
		}

		public void Dispose()
		{
			this.Dispose(true);
		}

		public IService GetService(System.Type type)
		{
			IService result = null;
			if (this.services.TryGetValue(type, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// Returns null when nothing is registered under exactly typeof(T), and also when the
		/// registered object is not a T.
		/// </summary>
		public T GetService<T>() where T : class, IService
		{
			IService service = null;
			if (this.services.TryGetValue(typeof(T), out service))
			{
				return service as T;
			}
			return (T)((object)null);
		}

		internal IEnumerator Ignite()
		{
			yield return this.OnIgnite();
			HasBeenInitialized = true;
			yield break;
		}

		internal void Release()
		{
			// A game whose ignition never completed is not released.
			if (!HasBeenInitialized)
			{
				return;
			}
			this.OnRelease();
			if (this.ancillaries != null)
			{
				for (int i = 0; i < this.ancillaries.Length; i++)
				{
					this.ancillaries[i].Release();
				}
			}
			this.HasBeenInitialized = false;
			this.services.Clear();
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				UnityEngine.Debug.Log(string.Format("Disposing({0})...", disposing.ToString()));
				this.disposing = disposing;
				if (disposing)
				{
					this.Release();
				}
				// Runs on both paths, including finalization, where Release is skipped.
				this.ancillaries = null;
				this.services.Clear();
				this.disposed = true;
			}
		}

		~Game()
		{
			this.Dispose(false);
		}

		protected virtual void OnDestroy()
		{
			this.Dispose();
		}

		protected virtual IEnumerator OnIgnite()
		{
			// Ancillaries are collected at ignition time, so only those present under this object
			// then are ignited and later released.
			this.ancillaries = base.GetComponentsInChildren<Ancillary>();
			UnityCoroutine[] coroutines = new UnityCoroutine[this.ancillaries.Length];
			for (int i = 0; i < this.ancillaries.Length; i++)
			{
				// Every ancillary coroutine is started before any is awaited, so their ignitions
				// run side by side.
				coroutines[i] = UnityCoroutine.StartCoroutine(this, this.ancillaries[i].Ignite(this), null);
			}
			Diagnostics.Log("Waiting for the ignition of all game ancillaries...", new object[0]);
			for (int j = 0; j < this.ancillaries.Length; j++)
			{
				// Checks once per frame. An exception recorded while an ancillary is still running
				// aborts ignition at once.
				while (!coroutines[j].IsFinished)
				{
					if (coroutines[j].LastException != null)
					{
						throw new GameException("The game has encountered an error while igniting one of its ancillaries.", coroutines[j].LastException);
					}
					yield return null;
				}
				// Checked again after the ancillary finishes, because it may fail on its last
				// step.
				if (coroutines[j].LastException != null)
				{
					throw new GameException("The game has encountered an error while igniting one of its ancillaries.", coroutines[j].LastException);
				}
				Diagnostics.Log("The ancillary {0} has been ignited.", new object[]
				{
					this.ancillaries[j].GetType().ToString()
				});
			}
			Diagnostics.Log("All game ancillaries have been ignited.", new object[0]);
			yield break;
		}

		protected virtual void OnRelease()
		{
		}
	}
}
