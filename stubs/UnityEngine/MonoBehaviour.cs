// Stand-in for the Unity engine: MonoBehaviour with coroutines and Invoke, and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class YieldInstruction {}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal int yieldFrame;
		internal float resumeAt;
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awakened;
		[NonSerialized] internal bool enableSent;
		[NonSerialized] internal bool started;
		[NonSerialized] readonly List<Coroutine> coroutines = new List<Coroutine>();
		[NonSerialized] readonly List<KeyValuePair<string, float>> invokes = new List<KeyValuePair<string, float>>();

		/// <summary>
		/// Runs the routine at once up to its first yield; it goes on in later frames.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine { routine = routine };
			coroutines.Add(co);
			Step(co);
			return co;
		}

		public void StopCoroutine(Coroutine routine)
		{
			coroutines.Remove(routine);
		}

		public void StopAllCoroutines()
		{
			coroutines.Clear();
		}

		/// <summary>Calls the method by name after the delay, in scaled time.</summary>
		public void Invoke(string methodName, float time)
		{
			invokes.Add(new KeyValuePair<string, float>(methodName, Time.time + time));
		}

		public void CancelInvoke() { invokes.Clear(); }

		public void CancelInvoke(string methodName) { invokes.RemoveAll(i => i.Key == methodName); }

		/// <summary>Once a frame, after Update: due invokes, then coroutines whose wait is over.</summary>
		internal void Tick()
		{
			foreach (KeyValuePair<string, float> invoke in invokes.Where(i => i.Value <= Time.time).ToList())
			{
				if (destroyed) return;
				invokes.Remove(invoke);
				EngineHost.Call(this, invoke.Key);
			}
			foreach (Coroutine co in coroutines.ToList())
			{
				if (coroutines.Contains(co) && co.yieldFrame < Time.frameCount && co.resumeAt <= Time.time) Step(co);
			}
		}

		/// <summary>Runs the routine to its next yield: null or 0 waits a frame, WaitForSeconds its time.</summary>
		void Step(Coroutine co)
		{
			co.yieldFrame = Time.frameCount;
			bool more;
			try
			{
				more = co.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more)
			{
				coroutines.Remove(co);
				return;
			}
			WaitForSeconds wait = co.routine.Current as WaitForSeconds;
			co.resumeAt = wait != null ? Time.time + wait.seconds : 0f;
		}
	}
}
