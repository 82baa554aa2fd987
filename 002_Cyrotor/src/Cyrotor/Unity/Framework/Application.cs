using System;
using System.Collections;
using System.Collections.Generic;

namespace Cyrotor.Unity.Framework
{
	/// <summary>
	/// The application object of the boot scene. Its Start ignites the managers on its object and
	/// below it, started in their scene order, and waits until every one is ignited. Its Update
	/// raises OnApplicationUpdate. The registry is kept in the user directory.
	/// </summary>
	public class Application : Behaviour
	{
		private static Registry registry;

		public static event Action OnApplicationUpdate;

		public static string Name { get; set; }

		public static Version Version { get; set; }

		public static Registry Registry
		{
			get
			{
				if (Application.registry == null)
				{
					Application.registry = new Registry(System.IO.Path.Combine(Application.UserDirectory, "Registry.xml"));
				}
				return Application.registry;
			}
		}

		/// <summary>
		/// The user's folder under the engine's persistent data path, created when first asked for.
		/// </summary>
		public static string UserDirectory
		{
			get
			{
				string directory = System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "User");
				System.IO.Directory.CreateDirectory(directory);
				return directory;
			}
		}

		protected override IEnumerator Start()
		{
			yield return base.Start();
			Manager[] managers = base.GetComponentsInChildren<Manager>();
			Diagnostics.Log("Igniting {0} managers...", managers.Length);
			// Started together, so a manager that binds a service of a later one waits for it.
			List<UnityCoroutine> ignitions = new List<UnityCoroutine>();
			for (int index = 0; index < managers.Length; index++)
			{
				ignitions.Add(UnityCoroutine.StartCoroutine(managers[index], managers[index].Ignite()));
			}
			while (ignitions.Exists(ignition => !ignition.IsFinished))
			{
				yield return null;
			}
			Diagnostics.Log("The application has ignited its managers.");
		}

		protected virtual void Update()
		{
			if (Application.OnApplicationUpdate != null)
			{
				Application.OnApplicationUpdate();
			}
		}
	}
}
