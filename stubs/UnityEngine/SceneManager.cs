// Stand-in for the Unity engine: UnityEngine.SceneManagement, with scenes built by builders the host registers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static readonly List<KeyValuePair<string, AsyncOperation>> requests = new List<KeyValuePair<string, AsyncOperation>>();
		static readonly List<string> loaded = new List<string> { "Boot" };
		static string building;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded = delegate {};

		/// <summary>Not Unity API: the host registers the code that builds a scene's objects.</summary>
		public static void RegisterSceneBuilder(string sceneName, Action build) { builders[sceneName] = build; }

		internal static string CurrentSceneName { get { return building ?? loaded[0]; } }

		public static Scene GetActiveScene() { return new Scene { name = loaded[0] }; }

		/// <summary>The scene is built on a later frame; the operation is done once it is.</summary>
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			AsyncOperation operation = new AsyncOperation();
			requests.Add(new KeyValuePair<string, AsyncOperation>(sceneName, operation));
			return operation;
		}

		public static bool UnloadScene(string sceneName)
		{
			foreach (GameObject go in EngineHost.objects.Where(go => go.transform.parent == null && go.sceneName == sceneName).ToList()) Object.DestroyImmediate(go);
			return loaded.Remove(sceneName);
		}

		internal static void RunPendingLoads()
		{
			foreach (KeyValuePair<string, AsyncOperation> request in requests.ToList())
			{
				requests.Remove(request);
				building = request.Key;
				EngineHost.Suspend();
				builders[request.Key]();
				building = null;
				EngineHost.Resume();
				loaded.Add(request.Key);
				request.Value.isDone = true;
				sceneLoaded(new Scene { name = request.Key }, LoadSceneMode.Additive);
			}
		}
	}
}
