using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ObroVik.Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace ObroVik.Tests
{
	[CollectionDefinition("In-process game")]
	public class InProcessCollection : ICollectionFixture<InProcessGame> {}

	/// <summary>
	/// The Game scene started inside the test process the way the host starts it, once for the
	/// collection; its tests run one after another, since the engine's state is static.
	/// </summary>
	public sealed class InProcessGame
	{
		public readonly List<string> sceneEvents = new List<string>();

		public InProcessGame()
		{
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
			EngineHost.Setup(Path.GetTempFileName(), Path.Combine(AppContext.BaseDirectory, "Resources"), 1080, 1920);
			SceneLoader.OnSceneReady += scene => sceneEvents.Add("Ready " + scene.name);
			SceneLoader.OnSceneVisible += scene => sceneEvents.Add("Visible " + scene.name);
			SceneManager.RegisterSceneBuilder("Game", GameScene.Build);
			Capture(() =>
			{
				SceneLoader.LoadScene("Game", false, false, false);
				Frames(60);
			});
		}

		public void Frames(int count)
		{
			for (int i = 0; i < count; i++) EngineHost.Frame();
		}

		/// <summary>What the action prints (Debug.Log and the rest).</summary>
		public string Capture(Action action)
		{
			TextWriter console = Console.Out;
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			try
			{
				action();
			}
			finally
			{
				Console.SetOut(console);
			}
			return output.ToString();
		}
	}
}
