// Stand-in for the Unity engine: the player loop and script messages, driven by the host (EngineHost is not Unity API).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		public const float FrameTime = 1f / 60f;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

		static int suspended;
		static readonly List<GameObject> pending = new List<GameObject>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static double fixedAccumulator;

		public static bool QuitRequested { get; internal set; }

		public static void Setup(string playerPrefsFile, string resourcesRoot, int screenWidth, int screenHeight)
		{
			PlayerPrefs.Open(playerPrefsFile);
			Resources.root = resourcesRoot;
			Screen.width = screenWidth;
			Screen.height = screenHeight;
		}

		public static void SetMouseButton(bool down) { Input.held = down; }

		public static void PressEscape() { Input.escapePending = true; }

		public static void SetNetwork(bool on)
		{
			Application.internetReachability = on ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
		}

		public static void SendToBackground(float seconds)
		{
			Broadcast("OnApplicationPause", true);
			Time.Pass(seconds);
			Broadcast("OnApplicationPause", false);
		}

		public static GameObject CreatePrefab(string name)
		{
			GameObject go = new GameObject(name);
			go.isPrefabRoot = true;
			return go;
		}

		/// <summary>
		/// One frame: scene loads, Start, fixed steps with physics, Update, Invoke, coroutines,
		/// tweens and LateUpdate.
		/// </summary>
		public static void Frame()
		{
			Time.BeginFrame(FrameTime);
			Input.BeginFrame();
			SceneManager.RunPendingLoads();
			RunStarts();
			fixedAccumulator += Time.deltaTime;
			int steps = 0;
			while (fixedAccumulator >= Time.fixedDeltaTime && steps++ < 20)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.inFixedStep = true;
				foreach (MonoBehaviour b in Live()) Call(b, "FixedUpdate");
				Physics2D.Simulate(Time.fixedDeltaTime);
				Time.inFixedStep = false;
			}
			RunStarts();
			foreach (MonoBehaviour b in Live()) Call(b, "Update");
			foreach (MonoBehaviour b in behaviours.ToList()) b.Tick();
			LeanTween.Update(Time.deltaTime);
			foreach (MonoBehaviour b in Live()) Call(b, "LateUpdate");
		}

		static IEnumerable<MonoBehaviour> Live()
		{
			return behaviours.Where(b => b.enableSent && b.started).ToList();
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour b in behaviours.Where(b => b.enableSent && !b.started).ToList())
			{
				if (!b.enableSent || b.started) continue;
				b.started = true;
				Call(b, "Start");
			}
		}

		internal static void Register(GameObject go)
		{
			objects.Add(go);
			if (suspended > 0) pending.Add(go);
		}

		internal static IEnumerable<GameObject> SceneObjects(bool includeInactive)
		{
			return objects.Where(go => go.inScene && (includeInactive || go.activeInHierarchy));
		}

		/// <summary>
		/// While suspended (a scene builder, an Instantiate), Awake and OnEnable wait until the
		/// outermost Resume, so every object of the batch exists first.
		/// </summary>
		internal static void Suspend() { suspended++; }

		internal static void Resume()
		{
			if (--suspended > 0) return;
			List<GameObject> batch = pending.ToList();
			pending.Clear();
			foreach (GameObject go in batch) Refresh(go);
		}

		internal static void Refresh(GameObject go, bool tree = true)
		{
			if (suspended > 0)
			{
				if (!pending.Contains(go)) pending.Add(go);
				return;
			}
			RefreshObject(go);
			if (!tree) return;
			foreach (Transform child in go.transform) Refresh(child.gameObject);
		}

		/// <summary>
		/// Brings each script of the object in line with its state: Awake on first activation in the
		/// scene, then OnEnable; OnDisable (and the end of its coroutines) when it goes inactive.
		/// </summary>
		static void RefreshObject(GameObject go)
		{
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
			{
				if (b.destroyed) continue;
				if (go.activeInHierarchy && go.inScene)
				{
					if (!b.awakened)
					{
						b.awakened = true;
						Call(b, "Awake");
					}
					if (b.enabled && !b.enableSent && go.activeInHierarchy)
					{
						b.enableSent = true;
						Call(b, "OnEnable");
					}
				}
				else if (b.enableSent)
				{
					b.enableSent = false;
					b.StopAllCoroutines();
					Call(b, "OnDisable");
				}
				else if (!go.activeInHierarchy)
				{
					b.StopAllCoroutines();
				}
			}
		}

		internal static void EnabledChanged(MonoBehaviour b)
		{
			if (!b.awakened || !b.gameObject.activeInHierarchy || !b.gameObject.inScene) return;
			b.enableSent = b.enabled;
			Call(b, b.enabled ? "OnEnable" : "OnDisable");
		}

		/// <summary>Destroys a root object and its children: OnDisable, then OnDestroy.</summary>
		internal static void DestroyTree(GameObject go)
		{
			foreach (Transform child in go.transform) DestroyTree(child.gameObject);
			foreach (Component c in go.components.ToList()) DestroyComponent(c);
			go.destroyed = true;
			objects.Remove(go);
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour b)
			{
				if (b.enableSent) Call(b, "OnDisable");
				b.enableSent = false;
				b.StopAllCoroutines();
				b.CancelInvoke();
				if (b.awakened) Call(b, "OnDestroy");
				behaviours.Remove(b);
			}
			c.destroyed = true;
		}

		/// <summary>Sends a message to every active script of the scene.</summary>
		internal static void Broadcast(string message, params object[] args)
		{
			foreach (MonoBehaviour b in behaviours.Where(b => b.enableSent).ToList()) Call(b, message, args);
		}

		/// <summary>Sends a message to the awake scripts of one object.</summary>
		internal static void Send(GameObject go, string message, params object[] args)
		{
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().Where(b => b.awakened && !b.destroyed).ToList()) Call(b, message, args);
		}

		/// <summary>
		/// Calls the script's method of that name (private too, the most derived first); an
		/// exception is logged and the loop goes on, as in Unity.
		/// </summary>
		internal static void Call(MonoBehaviour b, string message, params object[] args)
		{
			MethodInfo m = FindMethod(b.GetType(), message, args.Length);
			if (m == null) return;
			try
			{
				m.Invoke(b, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			string key = type.FullName + ":" + name + ":" + argCount;
			if (methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
			}
			methods[key] = found;
			return found;
		}
	}
}
