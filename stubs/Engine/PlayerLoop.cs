// Stand-in for Unity's engine player loop: lifecycle messages by reflection, frame phases, coroutines, end-of-frame destroys and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class PlayerLoop
	{
		internal static Dictionary<string, Action> sScenes = new Dictionary<string, Action>();
		internal static string sActiveScene = "", sPendingScene;
		static bool sLoading;
		static double sFixed;
		static List<(Object obj, double due)> sDestroy = new List<(Object, double)>();
		static Dictionary<(Type, string), MethodInfo> sMethods = new Dictionary<(Type, string), MethodInfo>();

		static MethodInfo Method(Type type, string name)
		{
			if (sMethods.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; m == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
				foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (c.Name == name && c.GetParameters().Length <= 1) { m = c; break; }
			return sMethods[(type, name)] = m;
		}

		// Calls the named method, with the argument if it takes one; exceptions are logged and the loop goes on, as in Unity.
		internal static bool Call(MonoBehaviour b, string name, object arg = null)
		{
			MethodInfo m = Method(b.GetType(), name);
			if (m == null) return false;
			try
			{
				if (m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }) is IEnumerator e && b.mGameObject.activeInHierarchy) b.StartCoroutine(e);
			}
			catch (Exception e)
			{
				Report(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
			}
			return true;
		}

		static void Report(Exception e) { Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }

		internal static bool Broadcast(GameObject g, string name, object arg)
		{
			if (g.mDead || !g.activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in g.mComponents.ToArray()) if (c is MonoBehaviour b && !b.mDead) any |= Call(b, name, arg);
			return any;
		}

		// Brings one object's behaviours in line with its state: Awake once active (not while a scene builds), OnEnable/OnDisable.
		internal static void Sync(GameObject g)
		{
			if (g.mDead) return;
			foreach (Component c in g.mComponents.ToArray())
			{
				if (!(c is MonoBehaviour b) || b.mDead) continue;
				if (!b.mAwoken && !sLoading && g.activeInHierarchy) { b.mAwoken = true; Call(b, "Awake"); }
				bool active = g.activeInHierarchy, run = b.mAwoken && b.mEnabled && active;
				if (!active) b.StopAllCoroutines();
				if (run == b.mRunning) continue;
				b.mRunning = run;
				Call(b, run ? "OnEnable" : "OnDisable");
			}
		}

		internal static void Refresh(GameObject g)
		{
			Sync(g);
			foreach (Transform c in g.transform.mChildren.ToArray()) Refresh(c.mGameObject);
		}

		static List<MonoBehaviour> Live()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject g in GameObject.sAll.ToArray())
				if (!g.mDead) foreach (Component c in g.mComponents) if (c is MonoBehaviour b) list.Add(b);
			return list;
		}

		// Start runs before a behaviour's first FixedUpdate/Update/LateUpdate.
		static void Phase(string name)
		{
			foreach (MonoBehaviour b in Live())
			{
				if (b.mDead || !b.mRunning) continue;
				if (!b.mStarted) { b.mStarted = true; Call(b, "Start"); }
				if (name != null && !b.mDead && b.mRunning) Call(b, name);
			}
		}

		internal static void SendFocus(bool focus)
		{
			foreach (MonoBehaviour b in Live()) if (!b.mDead && b.mRunning) Call(b, "OnApplicationFocus", focus);
		}

		/// <summary>
		/// Each frame adds a fixed 0.02 s times timeScale, where Unity measures real frame time. At
		/// timeScale 2 a frame's 0.04 s runs the fixed loop twice. At 0.5 the fixed loop runs only
		/// every other frame.
		/// </summary>
		internal static void Frame()
		{
			Time.frameCount++;
			Time.sTime += 0.02 * Time.timeScale;
			Time.sUnscaled += 0.02;
			Input.BeginFrame();
			Phase(null);
			for (sFixed += Time.deltaTime; sFixed > Time.fixedDeltaTime - 1e-6; sFixed -= Time.fixedDeltaTime)
			{
				Time.sInFixed = true;
				Phase("FixedUpdate");
				Physics.Step();
				Time.sInFixed = false;
			}
			Phase("Update");
			Animator.Tick();
			foreach (MonoBehaviour b in Live())
			{
				if (b.mRoutines.Count == 0 || b.mDead || !b.mGameObject.activeInHierarchy) continue;
				foreach (Coroutine c in b.mRoutines.ToArray()) if (!c.mDone && c.mFrame != Time.frameCount && !Blocked(c.mWait)) Run(b, c);
			}
			Phase("LateUpdate");
			EndOfFrame();
		}

		// A yielded Coroutine waits until it ends; a WWW is waited for here, so it resumes the next frame; anything else one frame.
		static bool Blocked(object wait)
		{
			if (wait is Coroutine c) return !c.mDone;
			if (wait is WWW w) w.Wait();
			return false;
		}

		// Steps a coroutine to its next yield; a yielded IEnumerator runs as a nested coroutine.
		internal static void Run(MonoBehaviour b, Coroutine c)
		{
			c.mFrame = Time.frameCount;
			c.mWait = null;
			try
			{
				while (c.mStack.Count > 0 && !c.mDone)
				{
					IEnumerator e = c.mStack.Peek();
					if (!e.MoveNext()) { c.mStack.Pop(); continue; }
					if (e.Current is IEnumerator nested) { c.mStack.Push(nested); continue; }
					c.mWait = e.Current;
					return;
				}
			}
			catch (Exception e)
			{
				Report(e);
			}
			c.mDone = true;
			b.mRoutines.Remove(c);
		}

		internal static void QueueDestroy(Object obj, float t)
		{
			if ((object)obj != null) sDestroy.Add((obj, Time.sTime + t));
		}

		static void EndOfFrame()
		{
			for (int pass = 0; pass < 100; pass++)
			{
				Predicate<(Object obj, double due)> isDue = d => d.due <= Time.sTime + 1e-6;
				List<Object> due = sDestroy.FindAll(isDue).ConvertAll(d => d.obj);
				sDestroy.RemoveAll(isDue);
				if (due.Count == 0) break;
				foreach (Object o in due) Kill(o);
			}
			GameObject.sAll.RemoveAll(g => g.mDead);
			if (sPendingScene != null)
			{
				string scene = sPendingScene;
				sPendingScene = null;
				LoadNow(scene);
			}
		}

		static void Kill(Object o)
		{
			if (o.mDead) return;
			if (o is GameObject g)
			{
				Transform p = g.transform.mParent;
				KillTree(g);
				if ((object)p != null) p.mChildren.Remove(g.transform);
			}
			else if (o is Component c)
			{
				// Destroying a Transform is skipped silently here, where Unity refuses with an
				// error.
				if (c is Transform) return;
				if (c is MonoBehaviour b) Retire(b);
				c.mGameObject.mComponents.Remove(c);
				c.mDead = true;
			}
			else o.mDead = true;
		}

		// OnDisable then OnDestroy for each behaviour, then the children.
		static void KillTree(GameObject g)
		{
			foreach (Component c in g.mComponents.ToArray()) if (c is MonoBehaviour b) Retire(b);
			foreach (Transform t in g.transform.mChildren.ToArray()) KillTree(t.mGameObject);
			foreach (Component c in g.mComponents) c.mDead = true;
			g.mDead = true;
		}

		static void Retire(MonoBehaviour b)
		{
			if (b.mDead) return;
			if (b.mRunning) { b.mRunning = false; Call(b, "OnDisable"); }
			if (b.mAwoken) Call(b, "OnDestroy");
			b.StopAllCoroutines();
		}

		// Destroys every root not kept by DontDestroyOnLoad, runs the builder, then wakes what it made.
		internal static void LoadNow(string scene)
		{
			Action build = sScenes[scene];
			foreach (GameObject g in GameObject.sAll.ToArray()) if (!g.mDead && (object)g.transform.mParent == null && !g.mKeep) Kill(g);
			GameObject.sAll.RemoveAll(g => g.mDead);
			sActiveScene = scene;
			sLoading = true;
			try { build(); }
			finally { sLoading = false; }
			foreach (GameObject g in GameObject.sAll.ToArray()) Sync(g);
		}

		// Everything is dropped without messages.
		internal static void Reset()
		{
			foreach (GameObject g in GameObject.sAll)
			{
				foreach (Component c in g.mComponents) c.mDead = true;
				g.mDead = true;
			}
			GameObject.sAll.Clear();
			Camera.sCameras.Clear();
			Animator.sAnimators.Clear();
			sDestroy.Clear();
			sScenes.Clear();
			sActiveScene = "";
			sPendingScene = null;
			sLoading = false;
			sFixed = 0;
			Time.Reset();
			Input.Reset();
			Physics.Reset();
			Screen.width = 1280;
			Screen.height = 720;
			PlayerPrefs.Reload();
			Random.Unseed();
		}
	}
}
