// Stand-in for Unity's engine (UnityEngine.Component, Behaviour, MonoBehaviour, Coroutine): component access, enabled state, coroutines.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject mGameObject;

		public GameObject gameObject { get { return mGameObject; } }
		public Transform transform { get { return mGameObject.transform; } }
		public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }
		/// <summary>
		/// An undefined tag just gives false here; Unity reports it as an error.
		/// </summary>
		public bool CompareTag(string t) { return mGameObject.tag == t; }
		public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return mGameObject.GetComponentsInChildren<T>(); }
		public T GetComponentInParent<T>() { return mGameObject.GetComponentInParent<T>(); }
		public void SendMessage(string methodName, object value = null) { mGameObject.SendMessage(methodName, value); }

		// Called once the component belongs to its GameObject (AddComponent or Instantiate).
		internal virtual void OnAttach() { }
	}

	public class Behaviour : Component
	{
		internal bool mEnabled = true;

		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value) return;
				mEnabled = value;
				if (this is MonoBehaviour) PlayerLoop.Sync(mGameObject);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool mAwoken, mStarted, mRunning;
		internal List<Coroutine> mRoutines = new List<Coroutine>();

		// Runs at once up to the first yield; then resumed each frame after Update.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!mGameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.mStack.Push(routine);
			mRoutines.Add(c);
			PlayerLoop.Run(this, c);
			return c;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in mRoutines) c.mDone = true;
			mRoutines.Clear();
		}
	}

	public sealed class Coroutine
	{
		internal Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		internal object mWait;
		internal bool mDone;
		internal int mFrame;

		internal Coroutine() { }
	}
}
