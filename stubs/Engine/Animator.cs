// Stand-in for Unity's engine (UnityEngine.Animator): holds the played state; host-registered state events stand in for animation events.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		internal static List<Animator> sAnimators = new List<Animator>();
		Dictionary<string, (float length, string message, string argument)> mEvents = new Dictionary<string, (float, string, string)>();
		string mState;
		float mElapsed;
		bool mFired;

		public float speed { get; set; } = 1f;

		public void Play(string stateName)
		{
			mState = stateName;
			mElapsed = 0;
			mFired = false;
		}

		// Host only (not Unity's): after Play(state), once clipLength / speed seconds of scaled time pass, SendMessage(message, argument).
		public void AddStateEvent(string state, float clipLength, string message, string argument)
		{
			mEvents[state] = (clipLength, message, argument);
		}

		internal override void OnAttach() { sAnimators.Add(this); }

		internal static void Tick()
		{
			sAnimators.RemoveAll(a => a.mDead);
			foreach (Animator a in sAnimators.ToArray())
			{
				if (a.mDead || !a.mEnabled || a.mFired || a.mState == null || !a.mEvents.TryGetValue(a.mState, out var e) || !a.gameObject.activeInHierarchy) continue;
				a.mElapsed += Time.deltaTime * a.speed;
				if (a.mElapsed < e.length) continue;
				a.mFired = true;
				a.gameObject.SendMessage(e.message, e.argument);
			}
		}
	}
}
