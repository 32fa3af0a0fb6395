// Stand-in for the Unity engine: Time, Input, Screen, Application, Debug, PlayerPrefs, Resources and the device.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		static float frameDelta;
		internal static bool inFixedStep;

		public static float time { get; private set; }
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }
		public static float unscaledDeltaTime { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }

		internal static void BeginFrame(float unscaled)
		{
			frameCount++;
			unscaledDeltaTime = unscaled;
			realtimeSinceStartup += unscaled;
			frameDelta = unscaled * timeScale;
			time += frameDelta;
		}

		/// <summary>Real time that passes with no frames, while the app is in the background.</summary>
		internal static void Pass(float seconds) { realtimeSinceStartup += seconds; }
	}

	public enum KeyCode { None = 0, Escape = 27 }

	public static class Input
	{
		internal static bool held;
		internal static bool escapePending;
		static bool wasHeld;
		static bool down;
		static bool up;
		static bool escapeDown;

		internal static void BeginFrame()
		{
			down = held && !wasHeld;
			up = !held && wasHeld;
			wasHeld = held;
			escapeDown = escapePending;
			escapePending = false;
		}

		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		/// <summary>
		/// Only Escape is ever reported. Any other key gives false, whereas Unity reports every
		/// key.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Escape && escapeDown; }
		/// <summary>
		/// The pointer always sits at the screen centre, unlike Unity, which reports where the
		/// mouse or touch actually is.
		/// </summary>
		public static Vector3 mousePosition { get { return new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0); } }
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1080;
		public static int height { get; internal set; } = 1920;
		/// <summary>
		/// The whole screen is given as safe, unlike Unity, which leaves out notches and rounded
		/// corners on devices that have them.
		/// </summary>
		public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
	}

	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		/// <summary>
		/// The platform is fixed as Android whatever machine runs the code.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static int targetFrameRate { get; set; } = -1;
		public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			EngineHost.QuitRequested = true;
		}

		/// <summary>
		/// The link is only printed, unlike Unity, which opens it in the system browser.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
	}

	public static class Handheld
	{
		public static void Vibrate() { Console.WriteLine("Handheld.Vibrate"); }
	}

	public static class SystemInfo
	{
		/// <summary>The machine's memory in megabytes.</summary>
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
	}

	public static class Debug
	{
		/// <summary>
		/// This is always true, unlike Unity, where it is false in release builds.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }

		public static void Log(object message) { Console.WriteLine(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
	}

	/// <summary>
	/// Kept in a text file, one entry a line: name, type (int, float, string) and value, tab-separated.
	/// </summary>
	public static class PlayerPrefs
	{
		static string file = "playerprefs.txt";
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		internal static void Open(string path)
		{
			file = path;
			values.Clear();
			if (!File.Exists(path)) return;
			foreach (string[] parts in File.ReadAllLines(path).Select(l => l.Split('\t')).Where(p => p.Length == 3))
			{
				if (parts[1] == "int") values[parts[0]] = int.Parse(parts[2], CultureInfo.InvariantCulture);
				else if (parts[1] == "float") values[parts[0]] = float.Parse(parts[2], CultureInfo.InvariantCulture);
				else values[parts[0]] = parts[2];
			}
		}

		public static void Save()
		{
			File.WriteAllLines(file, values.Select(v => v.Key + "\t" + (v.Value is int ? "int" : v.Value is float ? "float" : "string") + "\t" + Convert.ToString(v.Value, CultureInfo.InvariantCulture)));
		}

		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void DeleteAll() { values.Clear(); }
	}

	/// <summary>
	/// Assets under the Resources folder: a ScriptableObject is read from &lt;path&gt;.json into a new
	/// instance, its JSON names being the C# field names; anything else is not there.
	/// </summary>
	public static class Resources
	{
		internal static string root = "Resources";
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };

		public static T Load<T>(string path) where T : Object
		{
			string file = Path.Combine(root, path + ".json");
			if (!typeof(ScriptableObject).IsAssignableFrom(typeof(T)) || !File.Exists(file)) return null;
			T asset = (T)JsonSerializer.Deserialize(File.ReadAllText(file), typeof(T), options);
			asset.name = Path.GetFileName(path);
			return asset;
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
	}
}
