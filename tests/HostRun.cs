using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace ObroVik.Tests
{
	/// <summary>
	/// Runs the built host as a player does: the script's commands on its standard input, its
	/// output read back. Each run has its own PlayerPrefs file.
	/// </summary>
	public sealed class HostRun
	{
		public readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "obrovik-" + Guid.NewGuid().ToString("N") + ".txt");

		/// <summary>PlayerPrefs lines written before the first run, e.g. "TutorialCompleted\tint\t1".</summary>
		public HostRun(params string[] prefs)
		{
			if (prefs.Length > 0) File.WriteAllLines(PrefsFile, prefs);
		}

		/// <summary>A player who has done the tutorial once.</summary>
		public static HostRun Returning() { return new HostRun("TutorialCompleted\tint\t1"); }

		public string Play(params string[] commands)
		{
			ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "host.dll") + "\" \"" + PrefsFile + "\"")
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
			};
			using (Process host = Process.Start(start))
			{
				host.StandardInput.Write(string.Join("\n", commands.Concat(new[] { "quit" })) + "\n");
				host.StandardInput.Close();
				System.Threading.Tasks.Task<string> error = host.StandardError.ReadToEndAsync();
				string output = host.StandardOutput.ReadToEnd();
				host.WaitForExit();
				return output + error.Result;
			}
		}

		/// <summary>The state lines that `screen` printed (state=... runState=... menuState=...), in order.</summary>
		public static string[] States(string output)
		{
			return output.Split('\n').Where(l => l.StartsWith("state=")).Select(l => l.Trim()).ToArray();
		}

		/// <summary>The value of the first PlayerPrefs entry of that name, or null.</summary>
		public string Pref(string name)
		{
			return File.ReadAllLines(PrefsFile).Select(l => l.Split('\t')).Where(p => p[0] == name).Select(p => p[2]).FirstOrDefault();
		}
	}
}
