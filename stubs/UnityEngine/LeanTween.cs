// Stand-in for the LeanTween library: value and scale tweens that advance with Time.deltaTime each frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LTDescr
{
	public int id;
	internal GameObject gameObject;
	internal Action<float> onValue;
	internal Action onComplete;
	internal float from;
	internal float to;
	internal float duration;
	internal float passed;
	internal bool paused;
	internal bool easeInOutSine;

	public LTDescr setOnComplete(Action onComplete)
	{
		this.onComplete = onComplete;
		return this;
	}

	public LTDescr setEaseInOutSine()
	{
		easeInOutSine = true;
		return this;
	}
}

/// <summary>
/// Unlike the real LeanTween, which is a MonoBehaviour that advances its tweens in its own Update,
/// this static class is advanced by EngineHost.Frame once a frame, after every Update, invoke and
/// coroutine and before LateUpdate.
/// </summary>
public static class LeanTween
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();
	static int nextId = 1;

	public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
	{
		LTDescr tween = new LTDescr { id = nextId++, gameObject = gameObject, onValue = callOnUpdate, from = from, to = to, duration = time };
		tweens.Add(tween);
		return tween;
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		Vector3 start = gameObject.transform.localScale;
		return value(gameObject, t => gameObject.transform.localScale = Vector3.Lerp(start, to, t), 0f, 1f, time);
	}

	public static void cancel(int uniqueId, bool callOnComplete = false)
	{
		LTDescr tween = tweens.FirstOrDefault(t => t.id == uniqueId);
		if (tween == null) return;
		tweens.Remove(tween);
		if (callOnComplete && tween.onComplete != null) tween.onComplete();
	}

	public static void pause(int uniqueId)
	{
		foreach (LTDescr tween in tweens.Where(t => t.id == uniqueId)) tween.paused = true;
	}

	public static void resume(int uniqueId)
	{
		foreach (LTDescr tween in tweens.Where(t => t.id == uniqueId)) tween.paused = false;
	}

	/// <summary>Advances every running tween; one that reaches its time ends at its target.</summary>
	internal static void Update(float deltaTime)
	{
		foreach (LTDescr tween in tweens.ToList())
		{
			if (!tweens.Contains(tween) || tween.paused) continue;
			if (!tween.gameObject)
			{
				tweens.Remove(tween);
				continue;
			}
			tween.passed += deltaTime;
			float ratio = tween.duration <= 0f ? 1f : Mathf.Clamp01(tween.passed / tween.duration);
			float eased = tween.easeInOutSine ? -0.5f * ((float)Math.Cos(Math.PI * ratio) - 1f) : ratio;
			tween.onValue(tween.from + (tween.to - tween.from) * eased);
			if (ratio < 1f || !tweens.Contains(tween)) continue;
			tweens.Remove(tween);
			if (tween.onComplete != null) tween.onComplete();
		}
	}
}
