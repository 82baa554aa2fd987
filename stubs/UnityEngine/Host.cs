// Stand-in for the Unity engine's player loop: the host (start/ and tests) runs frames, feeds input and points at data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Runs the simulated player loop and feeds the engine stand-in's input, paths and resources.</summary>
	public static class Host
	{
		internal enum Phase
		{
			Fixed,
			Update,
			EndOfFrame,
		}

		internal sealed class PendingInvoke
		{
			public readonly MonoBehaviour Target;
			public readonly string MethodName;
			public float Due;
			public readonly float RepeatRate;

			public PendingInvoke(MonoBehaviour target, string methodName, float due, float repeatRate)
			{
				this.Target = target;
				this.MethodName = methodName;
				this.Due = due;
				this.RepeatRate = repeatRate;
			}
		}

		private const BindingFlags InstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static readonly List<GameObject> gameObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
		internal static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		internal static readonly Dictionary<string, List<Object>> resources = new Dictionary<string, List<Object>>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly HashSet<string> guiButtonsPressed = new HashSet<string>();

		internal static float time;
		internal static float realtime;
		internal static float fixedTime;
		internal static int frameCount;
		internal static float timeScale = 1f;
		internal static float fixedDeltaTime = 0.02f;
		internal static bool inFixedUpdate;

		internal static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

		private static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		private static string dataPath;
		private static string persistentDataPath;

		/// <summary>Simulated seconds per frame (1/30 by default).</summary>
		public static float FrameDeltaTime { get; set; } = 1f / 30f;

		public static bool QuitRequested { get; internal set; }

		public static Vector3 MousePosition { get; set; }

		/// <summary>The characters typed during the next frame.</summary>
		public static string InputString { get; set; } = string.Empty;

		public static string DataPath
		{
			get { return Host.dataPath ?? AppContext.BaseDirectory.TrimEnd('/', '\\'); }
			set { Host.dataPath = value; }
		}

		public static string PersistentDataPath
		{
			get { return Host.persistentDataPath ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "UnityEngineHost"); }
			set { Host.persistentDataPath = value; }
		}

		/// <summary>Destroys every object at once and puts time, input and the schedules back to their start.</summary>
		public static void Reset()
		{
			foreach (GameObject gameObject in Host.gameObjects.ToArray())
			{
				if (!gameObject.destroyed && gameObject.transform.parent == null)
				{
					Object.DestroyImmediate(gameObject);
				}
			}
			Host.gameObjects.Clear();
			Host.behaviours.Clear();
			Host.coroutines.Clear();
			Host.invokes.Clear();
			Host.pendingDestroys.Clear();
			Host.resources.Clear();
			Host.scenes.Clear();
			Host.guiButtonsPressed.Clear();
			Triggers.Clear();
			Host.keysHeld.Clear();
			Host.keysDown.Clear();
			Host.keysUp.Clear();
			Input.ClearMouse();
			Host.MousePosition = Vector3.zero;
			Host.InputString = string.Empty;
			Host.QuitRequested = false;
			Host.time = 0f;
			Host.realtime = 0f;
			Host.fixedTime = 0f;
			Host.frameCount = 0;
			Host.timeScale = 1f;
			Host.inFixedUpdate = false;
			PlayerPrefs.Forget();
		}

		/// <summary>Runs one frame of the player loop.</summary>
		public static void RunFrame()
		{
			Host.RunStarts();
			if (Host.fixedDeltaTime > 0f)
			{
				while (Host.fixedTime <= Host.time)
				{
					Host.inFixedUpdate = true;
					Host.CallAll("FixedUpdate");
					Triggers.Run();
					Host.RunCoroutines(Phase.Fixed);
					Host.inFixedUpdate = false;
					Host.fixedTime += Host.fixedDeltaTime;
				}
			}
			Host.CallAll("Update");
			Host.RunInvokes();
			Host.RunCoroutines(Phase.Update);
			Host.CallAll("LateUpdate");
			Host.CallAll("OnGUI");
			Host.guiButtonsPressed.Clear();
			Host.RunCoroutines(Phase.EndOfFrame);
			Host.RunDestroys();
			Host.keysDown.Clear();
			Host.keysUp.Clear();
			Input.ClearMouseEdges();
			Host.InputString = string.Empty;
			Host.time += Host.FrameDeltaTime * Host.timeScale;
			Host.realtime += Host.FrameDeltaTime;
			Host.frameCount++;
			Host.behaviours.RemoveAll(b => b.destroyed);
			Host.coroutines.RemoveAll(c => c.done);
		}

		/// <summary>Runs up to <paramref name="n"/> frames, stopping once Application.Quit was called; answers the frames run.</summary>
		public static int RunFrames(int n)
		{
			int frames = 0;
			while (frames < n && !Host.QuitRequested)
			{
				Host.RunFrame();
				frames++;
			}
			return frames;
		}

		public static int RunUntilQuit(int maxFrames)
		{
			return Host.RunFrames(maxFrames);
		}

		/// <summary>Presses or releases a key; the down/up edge is seen during the next frame.</summary>
		public static void SetKey(KeyCode key, bool down)
		{
			if (down && Host.keysHeld.Add(key))
			{
				Host.keysDown.Add(key);
			}
			else if (!down && Host.keysHeld.Remove(key))
			{
				Host.keysUp.Add(key);
			}
		}

		/// <summary>Presses or releases a mouse button (0 left, 1 right, 2 middle); the edge is seen during the next frame.</summary>
		public static void SetMouseButton(int button, bool down)
		{
			Input.SetMouseButton(button, down);
		}

		/// <summary>Sets an input axis, such as "Mouse ScrollWheel", until it is set again.</summary>
		public static void SetAxis(string axisName, float value)
		{
			Host.axes[axisName] = value;
		}

		/// <summary>Registers the scene built by <paramref name="build"/> under its name, for Application.LoadLevelAdditiveAsync.</summary>
		public static void RegisterScene(string name, Action build)
		{
			Host.scenes[name] = build;
		}

		/// <summary>Names a user layer, as the project's settings do.</summary>
		public static void SetLayerName(int layer, string name)
		{
			LayerMask.SetName(layer, name);
		}

		/// <summary>Presses the immediate-mode GUI button of that text: GUILayout.Button answers true for it during the next OnGUI.</summary>
		public static void PressGuiButton(string text)
		{
			Host.guiButtonsPressed.Add(text);
		}

		/// <summary>Registers an object for Resources.Load and Resources.LoadAll under a path such as "VFX/Items/Key".</summary>
		public static void RegisterResource(string path, Object obj)
		{
			List<Object> list;
			if (!Host.resources.TryGetValue(path, out list))
			{
				list = new List<Object>();
				Host.resources.Add(path, list);
			}
			list.Add(obj);
		}

		private static void RunStarts()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (MonoBehaviour behaviour in Host.behaviours.ToArray())
				{
					if (!behaviour.started && behaviour.onEnableCalled && !behaviour.destroyed)
					{
						behaviour.started = true;
						any = true;
						Host.CallMagic(behaviour, "Start");
					}
				}
			}
		}

		private static void CallAll(string methodName)
		{
			foreach (MonoBehaviour behaviour in Host.behaviours.ToArray())
			{
				if (behaviour.started && behaviour.onEnableCalled && !behaviour.destroyed)
				{
					Host.CallMagic(behaviour, methodName);
				}
			}
		}

		private static void RunInvokes()
		{
			foreach (PendingInvoke invoke in Host.invokes.ToArray())
			{
				if (invoke.Due > Host.time || !Host.invokes.Contains(invoke))
				{
					continue;
				}
				if (invoke.RepeatRate < 0f)
				{
					Host.invokes.Remove(invoke);
				}
				else
				{
					invoke.Due += invoke.RepeatRate;
				}
				if (!invoke.Target.destroyed)
				{
					Host.InvokeByName(invoke.Target, invoke.MethodName, null);
				}
			}
		}

		private static void RunCoroutines(Phase phase)
		{
			foreach (Coroutine coroutine in Host.coroutines.ToArray())
			{
				if (coroutine.IsReady(phase))
				{
					coroutine.Step();
				}
			}
		}

		private static void RunDestroys()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (KeyValuePair<Object, float> pending in Host.pendingDestroys.ToArray())
				{
					if (pending.Value <= Host.time)
					{
						any = true;
						Host.pendingDestroys.Remove(pending);
						Object.DestroyImmediate(pending.Key);
					}
				}
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine coroutine in Host.coroutines)
			{
				if (coroutine.Owner == owner && (match == null || match(coroutine)))
				{
					coroutine.done = true;
				}
			}
		}

		internal static void CancelInvokes(MonoBehaviour target, string methodName)
		{
			Host.invokes.RemoveAll(i => (object)i.Target == target && (methodName == null || i.MethodName == methodName));
		}

		/// <summary>The methods of that name, public or not, declared on the type or its bases, most derived first.</summary>
		private static MethodInfo[] FindMethods(Type type, string methodName)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!Host.methodCache.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo[]>();
				Host.methodCache.Add(type, byName);
			}
			MethodInfo[] methods;
			if (!byName.TryGetValue(methodName, out methods))
			{
				List<MethodInfo> found = new List<MethodInfo>();
				for (Type current = type; current != null && current != typeof(MonoBehaviour) && current != typeof(object); current = current.BaseType)
				{
					foreach (MethodInfo method in current.GetMethods(Host.InstanceMembers))
					{
						if (method.Name == methodName && !method.IsGenericMethodDefinition && method.GetParameters().Length <= 1)
						{
							found.Add(method);
						}
					}
				}
				methods = found.ToArray();
				byName.Add(methodName, methods);
			}
			return methods;
		}

		/// <summary>Calls a message method without argument (the most derived one); an IEnumerator result runs as a coroutine.</summary>
		internal static void CallMagic(MonoBehaviour behaviour, string methodName)
		{
			foreach (MethodInfo method in Host.FindMethods(behaviour.GetType(), methodName))
			{
				if (method.GetParameters().Length == 0)
				{
					IEnumerator routine = Host.Call(behaviour, method, null) as IEnumerator;
					if (routine != null && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
					{
						behaviour.StartCoroutine(routine);
					}
					return;
				}
			}
		}

		/// <summary>Calls the named method with the value (or without it when it takes none); false when there is no such method.</summary>
		internal static bool CallMessage(Component target, string methodName, object value)
		{
			MethodInfo[] methods = Host.FindMethods(target.GetType(), methodName);
			MethodInfo chosen = null;
			foreach (MethodInfo method in methods)
			{
				ParameterInfo[] parameters = method.GetParameters();
				if (parameters.Length == 1 && (value == null ? !parameters[0].ParameterType.IsValueType : parameters[0].ParameterType.IsInstanceOfType(value)))
				{
					chosen = method;
					break;
				}
				if (parameters.Length == 0 && chosen == null)
				{
					chosen = method;
				}
			}
			if (chosen == null)
			{
				return false;
			}
			Host.Call(target, chosen, chosen.GetParameters().Length == 0 ? null : new object[] { value });
			return true;
		}

		internal static object InvokeByName(MonoBehaviour target, string methodName, object value)
		{
			foreach (MethodInfo method in Host.FindMethods(target.GetType(), methodName))
			{
				int count = method.GetParameters().Length;
				if (count == 0 || value != null)
				{
					return Host.Call(target, method, count == 0 ? null : new object[] { value });
				}
			}
			Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + methodName + " couldn't be called.");
			return null;
		}

		private static object Call(object target, MethodInfo method, object[] arguments)
		{
			try
			{
				return method.Invoke(target, arguments);
			}
			catch (TargetInvocationException exception)
			{
				Debug.LogException(exception.InnerException ?? exception);
			}
			catch (Exception exception)
			{
				Debug.LogException(exception);
			}
			return null;
		}
	}
}
