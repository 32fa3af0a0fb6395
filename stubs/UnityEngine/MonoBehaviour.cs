// Stand-in for the Unity engine: MonoBehaviour with coroutines and Invoke, and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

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
		internal readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
		internal bool done;
		internal int yieldFrame;
		internal float resumeAt;
		internal Func<bool> waitFor;
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get { return isDone ? 1f : 0f; } }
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
			Coroutine co = new Coroutine();
			co.routines.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine == null) return;
			routine.done = true;
			coroutines.Remove(routine);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			StopCoroutine(coroutines.FirstOrDefault(c => c.routines.Contains(routine)));
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in coroutines) co.done = true;
			coroutines.Clear();
		}

		/// <summary>Calls the method by name after the delay, in scaled time.</summary>
		public void Invoke(string methodName, float time)
		{
			invokes.Add(new KeyValuePair<string, float>(methodName, Time.time + time));
		}

		public void CancelInvoke() { invokes.Clear(); }

		public void CancelInvoke(string methodName) { invokes.RemoveAll(i => i.Key == methodName); }

		public bool IsInvoking(string methodName) { return invokes.Any(i => i.Key == methodName); }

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
				if (co.done || co.yieldFrame >= Time.frameCount || co.resumeAt > Time.time) continue;
				if (co.waitFor != null && !co.waitFor()) continue;
				Step(co);
			}
		}

		void Step(Coroutine co)
		{
			co.waitFor = null;
			co.resumeAt = 0;
			co.yieldFrame = Time.frameCount;
			while (!co.done && co.routines.Count > 0)
			{
				bool more;
				try
				{
					more = co.routines.Peek().MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					more = false;
					co.routines.Clear();
				}
				if (!more)
				{
					if (co.routines.Count > 0) co.routines.Pop();
					continue;
				}
				object current = co.routines.Peek().Current;
				if (current is IEnumerator nested)
				{
					co.routines.Push(nested);
					continue;
				}
				if (current is WaitForSeconds wait) co.resumeAt = Time.time + wait.seconds;
				else if (current is AsyncOperation op) co.waitFor = () => op.isDone;
				else if (current is Coroutine other) co.waitFor = () => other.done;
				return;
			}
			co.done = true;
			coroutines.Remove(co);
		}
	}
}
