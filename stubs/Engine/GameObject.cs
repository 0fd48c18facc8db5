// Stand-in for Unity's engine (UnityEngine.GameObject): components, activation with lifecycle messages, Find, SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal static List<GameObject> sAll = new List<GameObject>();
		internal List<Component> mComponents = new List<Component>();
		internal bool mActiveSelf = true, mKeep;
		Transform mTransform;

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			tag = "Untagged";
			mTransform = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
			mTransform.mGameObject = this;
			mComponents.Add(mTransform);
			sAll.Add(this);
			if (components != null) foreach (Type t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		/// <summary>
		/// Any string is accepted as a tag here; Unity throws when a tag is set that is not defined
		/// in its tag manager.
		/// </summary>
		public string tag { get; set; }
		public Transform transform { get { return mTransform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return mActiveSelf; } }
		public bool activeInHierarchy { get { return mActiveSelf && ((object)mTransform.mParent == null || mTransform.mParent.mGameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (mActiveSelf == value) return;
			mActiveSelf = value;
			PlayerLoop.Refresh(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.mGameObject = this;
			mComponents.Add(c);
			c.OnAttach();
			PlayerLoop.Sync(this);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in mComponents) if (c is T r) return r;
			return default(T);
		}

		public T GetComponentInChildren<T>()
		{
			List<T> found = new List<T>();
			Walk(this, found, true);
			return found.Count > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			List<T> found = new List<T>();
			Walk(this, found, false);
			return found.ToArray();
		}

		static void Walk<T>(GameObject g, List<T> found, bool one)
		{
			if (!g.activeInHierarchy) return;
			foreach (Component c in g.mComponents) if (c is T r) { found.Add(r); if (one) return; }
			foreach (Transform child in g.mTransform.mChildren)
			{
				Walk(child.mGameObject, found, one);
				if (one && found.Count > 0) return;
			}
		}

		public T GetComponentInParent<T>()
		{
			if (!activeInHierarchy) return default(T);
			for (Transform t = mTransform; (object)t != null; t = t.mParent)
			{
				T r = t.mGameObject.GetComponent<T>();
				if (r != null) return r;
			}
			return default(T);
		}

		// Active objects only; "a/b" finds child b of the active object a.
		public static GameObject Find(string name)
		{
			string[] path = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (GameObject g in sAll)
			{
				if (g.mDead || g.name != path[0] || !g.activeInHierarchy) continue;
				if (path.Length == 1) return g;
				Transform t = g.mTransform.Find(path[1]);
				if (t != null && t.mGameObject.activeInHierarchy) return t.mGameObject;
			}
			return null;
		}

		// To every behaviour (enabled or not) of an active object; private methods too.
		public void SendMessage(string methodName, object value = null)
		{
			if (!PlayerLoop.Broadcast(this, methodName, value) && activeInHierarchy) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}
}
