// Stand-in for the GoKit tween library (Go, GoTween, GoTweenChain), written from its callers: colour and scale tweens and chains, ticked every frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractGoTween
{
	Action<AbstractGoTween> mOnComplete;
	internal bool mKilled;

	public float timeScale = 1;
	public bool autoRemoveOnComplete = true;
	public bool isComplete { get; private set; }

	public AbstractGoTween setOnCompleteHandler(Action<AbstractGoTween> onComplete)
	{
		mOnComplete = onComplete;
		return this;
	}

	public void play() => Go.Add(this);

	public void destroy()
	{
		mKilled = true;
		Go.mTweens.Remove(this);
	}

	// Advances by dt of the owner's time; gives the time left over once finished, else a negative number.
	internal abstract float Advance(float dt);

	internal abstract bool HasTarget(object target);

	protected void Complete()
	{
		if (!isComplete)
		{
			isComplete = true;
			mOnComplete?.Invoke(this);
		}
	}
}

public class GoTween : AbstractGoTween
{
	Func<Action<float>> mBegin;
	Action<float> mApply;
	float mElapsed;

	// begin reads the start value when the tween starts and gives the setter for a 0..1 progress.
	internal GoTween(object target, float duration, Func<Action<float>> begin)
	{
		this.target = target;
		this.duration = duration;
		mBegin = begin;
	}

	public object target { get; }
	public float duration { get; }

	internal override bool HasTarget(object target) => this.target == target;

	internal override float Advance(float dt)
	{
		if (target is UnityEngine.Object o && o == null)
		{
			mKilled = true;
			return 0;
		}
		if (mApply == null)
		{
			mApply = mBegin == null ? t => { } : mBegin();
		}
		mElapsed += dt * timeScale;
		mApply(duration > 0 ? Mathf.Clamp01(mElapsed / duration) : 1);
		if (mElapsed < duration)
		{
			return -1;
		}
		Complete();
		return timeScale > 0 ? (mElapsed - duration) / timeScale : 0;
	}
}

public class GoTweenCollectionConfig
{
}

public class GoTweenChain : AbstractGoTween
{
	List<AbstractGoTween> mItems = new List<AbstractGoTween>();
	int mIndex;

	public GoTweenChain()
	{
	}

	public GoTweenChain(GoTweenCollectionConfig config)
	{
	}

	// The chain takes the tween over: it stops running on its own and starts when the chain reaches it.
	public GoTweenChain append(AbstractGoTween tween)
	{
		Go.mTweens.Remove(tween);
		mItems.Add(tween);
		return this;
	}

	public GoTweenChain appendDelay(float delay) => append(new GoTween(null, delay, null));

	internal override bool HasTarget(object target) => mItems.Exists(t => t.HasTarget(target));

	internal override float Advance(float dt)
	{
		dt *= timeScale;
		for (; mIndex < mItems.Count; mIndex++)
		{
			dt = mItems[mIndex].Advance(dt);
			if (mItems[mIndex].mKilled)
			{
				mKilled = true;
				return 0;
			}
			if (dt < 0)
			{
				return -1;
			}
		}
		Complete();
		return timeScale > 0 ? dt / timeScale : 0;
	}
}

public static class Go
{
	internal static List<AbstractGoTween> mTweens = new List<AbstractGoTween>();
	static GoRunner mRunner;

	internal static void Add(AbstractGoTween tween)
	{
		// The runner is kept across scene loads; once destroyed (Host.Reset) the old tweens go with it.
		if (mRunner == null)
		{
			mTweens.Clear();
			GameObject runner = new GameObject("GoKit");
			UnityEngine.Object.DontDestroyOnLoad(runner);
			mRunner = runner.AddComponent<GoRunner>();
		}
		if (!tween.isComplete && !tween.mKilled && !mTweens.Contains(tween))
		{
			mTweens.Add(tween);
		}
	}

	internal static void Tick(float dt)
	{
		foreach (AbstractGoTween tween in mTweens.ToArray())
		{
			if (tween.mKilled || tween.Advance(dt) >= 0)
			{
				mTweens.Remove(tween);
			}
		}
	}

	public static void killAllTweensWithTarget(object target)
	{
		foreach (AbstractGoTween tween in mTweens.ToArray())
		{
			if (tween.HasTarget(target))
			{
				tween.destroy();
			}
		}
	}
}

class GoRunner : MonoBehaviour
{
	void Update() => Go.Tick(Time.deltaTime);
}

public static class GoKitTweenExtensions
{
	public static GoTween colorTo(this Material material, float duration, Color endValue, string propertyName)
	{
		return Start(new GoTween(material, duration, () =>
		{
			Color from = material.GetColor(propertyName);
			return t => material.SetColor(propertyName, Color.Lerp(from, endValue, t));
		}));
	}

	public static GoTween scaleTo(this Transform transform, float duration, float endValue)
	{
		return Start(new GoTween(transform, duration, () =>
		{
			Vector3 from = transform.localScale;
			return t => transform.localScale = Vector3.Lerp(from, Vector3.one * endValue, t);
		}));
	}

	static GoTween Start(GoTween tween)
	{
		tween.play();
		return tween;
	}
}
