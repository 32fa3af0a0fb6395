// Stands in for the Unity player: sets the engine stand-in up, loads the Game scene, runs the frame loop and turns typed commands into the player's input.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace ObroVik.Host
{
    /// <summary>
    /// Drives the game from standard input. It loads the Game scene, waits for it to come up, then
    /// runs one typed command per line. Frames are advanced only inside commands that wait.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The clock is restarted by each RunFrames call and paces that call's frames against real
        /// time.
        /// </summary>
        static readonly Stopwatch clock = new Stopwatch();
        /// <summary>
        /// This flag is set once the engine asks to quit. It stops both the frame loop and the
        /// command loop.
        /// </summary>
        static bool quitting;

        public static int Main(string[] args)
        {
            // Invariant culture is set for this thread and as the default for new threads. Number
            // parsing and formatting in the game scripts then always use '.', whatever the
            // machine's locale.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;

            // The first argument, if given, names the player-prefs file. Otherwise the file is
            // playerprefs.txt.
            EngineHost.Setup(args.Length > 0 ? args[0] : "playerprefs.txt",
                Path.Combine(AppContext.BaseDirectory, "Resources"), 1080, 1920);
            // The builder has to be registered before LoadScene, which looks the Game scene up by
            // that name.
            SceneManager.RegisterSceneBuilder("Game", GameScene.Build);
            SceneLoader.LoadScene("Game", false, false, false);

            // Boot: frames until the scene exists, then half a second for Awake/Start and the SDK's ready event.
            RunFrames(600, () => GameObject.Find("GameServices") != null);
            // The load error is skipped when the game already asked to quit, since the missing
            // scene is then expected.
            if (!quitting && GameObject.Find("GameServices") == null)
                Console.WriteLine("error: the Game scene did not load");
            RunFrames(30);

            string line;
            while (!quitting && (line = Console.ReadLine()) != null)
            {
                // Everything from '#' on is dropped, so a line may end in a comment, or be only a
                // comment.
                int hash = line.IndexOf('#');
                if (hash >= 0)
                    line = line.Substring(0, hash);
                line = line.Trim();
                if (line.Length == 0)
                    continue;
                Console.WriteLine("> " + line);
                // A null separator splits on any whitespace. The line was trimmed and is not
                // empty, so words[0] always exists.
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    // A command that throws is reported, and reading continues with the next line.
                    if (!Command(words[0].ToLowerInvariant(), words.Skip(1).ToArray()))
                        break;
                }
                catch (Exception e)
                {
                    Report(e);
                }
                // Quit is checked after every command, including the ones that run no frames.
                quitting |= EngineHost.QuitRequested;
            }
            // As the player does when the application quits.
            PlayerPrefs.Save();
            return 0;
        }

        /// <summary>Runs one command; false ends the program.</summary>
        static bool Command(string name, string[] args)
        {
            // Commands with bad arguments print an error and return true, so the session carries
            // on. Only quit and end of input stop it.
            switch (name)
            {
                case "wait":
                    if (!Seconds(args, out float wait)) return true;
                    RunSeconds(wait);
                    return true;
                case "hold":
                    // The button is pressed, held for the given time, then released. One extra
                    // frame is run so the game sees the release before the next command.
                    if (!Seconds(args, out float hold)) return true;
                    EngineHost.SetMouseButton(true);
                    RunSeconds(hold);
                    EngineHost.SetMouseButton(false);
                    RunFrames(1);
                    return true;
                case "click":
                    if (args.Length < 1) { Console.WriteLine("error: usage: click NAME [ARG...]"); return true; }
                    Click(args[0], args.Skip(1).ToArray());
                    return true;
                case "toggle":
                    if (args.Length != 2 || !ParseBool(args[1], out bool on)) { Console.WriteLine("error: usage: toggle NAME on|off"); return true; }
                    SetToggle(args[0], on);
                    return true;
                case "back":
                    EngineHost.PressEscape();
                    RunFrames(1);
                    return true;
                case "network":
                    if (args.Length != 1 || !ParseBool(args[0], out bool network)) { Console.WriteLine("error: usage: network on|off"); return true; }
                    // This runs no frame, so the change is first seen during the next command that
                    // advances time.
                    EngineHost.SetNetwork(network);
                    return true;
                case "background":
                    if (!Seconds(args, out float away)) return true;
                    EngineHost.SendToBackground(away);
                    RunFrames(1);
                    return true;
                case "screen":
                    PrintScreen();
                    return true;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("error: unknown command '" + name + "'");
                    return true;
            }
        }

        static bool Seconds(string[] args, out float seconds)
        {
            seconds = 0;
            // This accepts exactly one non-negative number in invariant format. "0" is accepted
            // and runs no frames, while "-1" or two numbers are rejected.
            if (args.Length == 1 && float.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) && seconds >= 0)
                return true;
            Console.WriteLine("error: expected a number of seconds");
            return false;
        }

        static bool ParseBool(string text, out bool value)
        {
            // Matching ignores case, so "ON", "True" and "off" are all accepted.
            switch (text.ToLowerInvariant())
            {
                case "on": case "true": value = true; return true;
                case "off": case "false": value = false; return true;
                default: value = false; return false;
            }
        }

        static void RunSeconds(float seconds)
        {
            // The frame count is rounded. With a frame time of 0.02 s, 0.5 s gives 25 frames and
            // 0.009 s gives none.
            RunFrames((int)Math.Round(seconds / EngineHost.FrameTime));
        }

        /// <summary>
        /// Runs frames paced in real time (EngineHost.FrameTime each); stops early when until() holds
        /// or the game asked to quit.
        /// </summary>
        static void RunFrames(int count, Func<bool> until = null)
        {
            // Pacing is measured from the start of this call. Frame i may end no earlier than i
            // frame times after it, so after a slow frame the next ones run without sleeping until
            // the schedule catches up.
            clock.Restart();
            for (int i = 1; i <= count && !quitting; i++)
            {
                if (until != null && until())
                    return;
                try
                {
                    // An exception in one frame is reported and does not stop the remaining
                    // frames.
                    EngineHost.Frame();
                }
                catch (Exception e)
                {
                    Report(e);
                }
                if (EngineHost.QuitRequested)
                {
                    quitting = true;
                    return;
                }
                TimeSpan left = TimeSpan.FromSeconds(i * (double)EngineHost.FrameTime) - clock.Elapsed;
                if (left > TimeSpan.Zero)
                    Thread.Sleep(left);
            }
        }

        static void Report(Exception e)
        {
            // Exceptions raised through reflection, such as Click's Invoke, arrive wrapped.
            // Unwrapping them shows the game's own exception. The short form goes to standard
            // output and the full trace to standard error.
            while (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message);
            Console.Error.WriteLine(e);
        }

        /// <summary>
        /// A UI button, toggle or drop-down: the public method NAME of a scene component, active
        /// objects first, called with its ARGs converted to the parameter types.
        /// </summary>
        static void Click(string method, string[] args)
        {
            // Inactive objects are included. Active ones are tried first, so the first active
            // component with a matching method is called, and only that one.
            MonoBehaviour[] all = Object.FindObjectsOfType<MonoBehaviour>(true);
            IEnumerable<MonoBehaviour> ordered = all.Where(b => b.gameObject.activeInHierarchy)
                .Concat(all.Where(b => !b.gameObject.activeInHierarchy));
            foreach (MonoBehaviour target in ordered)
            {
                foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (m.Name != method)
                        continue;
                    ParameterInfo[] ps = m.GetParameters();
                    object[] values = new object[ps.Length];
                    // A method matches only if its parameter count equals the argument count and
                    // every argument converts. Otherwise the next overload, or the next component,
                    // is tried.
                    if (ps.Length != args.Length || Enumerable.Range(0, ps.Length).Any(i => !Convert(args[i], ps[i].ParameterType, out values[i])))
                        continue;
                    try
                    {
                        m.Invoke(target, values);
                    }
                    catch (Exception e)
                    {
                        Report(e);
                    }
                    // A call that throws still counts as handled, so no "no scene component" error
                    // follows it.
                    return;
                }
            }
            Console.WriteLine("error: no scene component has a public method " + method + "(" + string.Join(", ", args) + ")");
        }

        /// <summary>
        /// Only string, bool and int parameters can be converted. Methods taking any other
        /// parameter type can never be matched by Click.
        /// </summary>
        static bool Convert(string text, Type type, out object value)
        {
            value = null;
            if (type == typeof(string)) { value = text; return true; }
            if (type == typeof(bool)) { bool ok = ParseBool(text, out bool b); value = b; return ok; }
            if (type == typeof(int)) { bool ok = int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i); value = i; return ok; }
            return false;
        }

        static void SetToggle(string name, bool on)
        {
            // GameObject.Find sees only active objects. The fallback searches inactive ones by
            // exact name, and the first match wins.
            GameObject go = GameObject.Find(name);
            if (go == null)
            {
                Transform found = Object.FindObjectsOfType<Transform>(true).FirstOrDefault(t => t.name == name);
                go = found != null ? found.gameObject : null;
            }
            // Passing true makes the search include inactive children and the object itself.
            Toggle toggle = go != null ? go.GetComponentInChildren<Toggle>(true) : null;
            if (toggle == null)
            {
                Console.WriteLine("error: no toggle under an object named " + name);
                return;
            }
            // No frame is run here, so the game reacts during the next command that advances time.
            toggle.isOn = on;
        }

        /// <summary>Game state, then each active Text as `object name: text`.</summary>
        static void PrintScreen()
        {
            // The static game flow is still null until the game flow has been set up. Before that
            // there is no state to print.
            TTGameFlow flow = TTBehaviour.gameFlow;
            if (flow == null)
            {
                Console.WriteLine("error: the game has not started");
                return;
            }
            TTStatisticsManager stats = Object.FindObjectOfType<TTStatisticsManager>();
            // The score comes from the statistics manager's current-run value. "?" is printed when
            // no manager is found.
            string score = stats != null ? stats.GetStatValueInRun("Score").ToString(CultureInfo.InvariantCulture) : "?";
            Console.WriteLine("state=" + flow.State + " runState=" + flow.RunState + " menuState=" + flow.menuState
                + " tutorial=" + Tutorial.CurrentStep + " timeScale=" + Time.timeScale.ToString("0.###", CultureInfo.InvariantCulture)
                + " score=" + score);
            foreach (Text text in Object.FindObjectsOfType<Text>())
            {
                if (!text.gameObject.activeInHierarchy || !text.enabled)
                    continue;
                // Carriage returns are dropped and newlines shown as \n, so each label stays on
                // one output line. For example, "A\r\nB" prints as A\nB.
                string shown = (text.text ?? string.Empty).Replace("\r", "").Replace("\n", "\\n");
                Console.WriteLine(text.gameObject.name + ": " + shown);
            }
        }
    }
}
