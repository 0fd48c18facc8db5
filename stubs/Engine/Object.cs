// Stand-in for Unity's engine (UnityEngine.Object): identity, destroyed-is-null comparison, Instantiate (hierarchy cloning), Destroy, DontDestroyOnLoad, FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int sNextId;
		static Dictionary<Object, Object> sMap, sMats;
		string mName;
		int mId = ++sNextId;
		internal bool mDead;

		public virtual string name { get { return mName; } set { mName = value; } }
		public int GetInstanceID() { return mId; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return (other == null || other is Object) && this == (Object)other; }
		public override int GetHashCode() { return mId; }

		static bool Dead(Object o) { return (object)o == null || o.mDead; }
		public static bool operator ==(Object a, Object b) { bool x = Dead(a), y = Dead(b); return x || y ? x && y : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Dead(o); }

		// A memberwise copy with an identity of its own: assets and engine components, whose state is all in their fields.
		static Object Shallow(Object o) { Object c = (Object)o.MemberwiseClone(); c.mId = ++sNextId; c.mDead = false; return c; }

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original); }
		public static void Destroy(Object obj) { PlayerLoop.QueueDestroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { PlayerLoop.QueueDestroy(obj, t); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? (target as Component)?.gameObject;
			if ((object)g != null) g.transform.root.gameObject.mKeep = true;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (GameObject g in GameObject.sAll)
			{
				if (g.mDead || !g.activeInHierarchy) continue;
				if (g is T a) found.Add(a);
				foreach (Component c in g.mComponents) if (c is T b) found.Add(b);
			}
			return found.ToArray();
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			T[] all = FindObjectsOfType<T>();
			return all.Length > 0 ? all[0] : null;
		}

		// Clones the whole hierarchy of a GameObject (or of a component's GameObject), as Unity's Instantiate.
		static Object Clone(Object original)
		{
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			// Objects outside a hierarchy get a memberwise copy, so their arrays, lists and other
			// reference-type fields stay shared with the original; Unity's Instantiate copies
			// their serialized contents instead.
			if ((object)src == null) return Shallow(original);
			sMap = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			sMats = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = Tree(src, null);
			root.name = src.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> p in new List<KeyValuePair<Object, Object>>(sMap)) Copy(p.Key, p.Value);
			Object result = sMap[original];
			sMap = sMats = null;
			PlayerLoop.Refresh(root);
			return result;
		}

		static GameObject Tree(GameObject g, Transform parent)
		{
			Transform s = g.transform;
			GameObject c = new GameObject(g.name, s is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
			Transform t = c.transform;
			c.tag = g.tag;
			c.mActiveSelf = g.mActiveSelf;
			t.mPos = s.mPos;
			t.mRot = s.mRot;
			t.mScale = s.mScale;
			if (s is RectTransform r) ((RectTransform)t).sizeDelta = r.sizeDelta;
			if ((object)parent != null)
			{
				t.mParent = parent;
				parent.mChildren.Add(t);
			}
			sMap[g] = c;
			sMap[s] = t;
			foreach (Component k in g.mComponents)
			{
				if (k is Transform) continue;
				Component n = (Component)(IsEngine(k) ? Shallow(k) : Activator.CreateInstance(k.GetType(), true));
				n.mGameObject = c;
				c.mComponents.Add(n);
				sMap[k] = n;
				n.OnAttach();
			}
			foreach (Transform child in s.mChildren) Tree(child.gameObject, t);
			return c;
		}

		static bool IsEngine(Object o) { return o.GetType().Assembly == typeof(Object).Assembly; }

		// Engine components: every field (already shallow-copied). User components: serialized fields only.
		static void Copy(Object from, Object to)
		{
			if (from is Behaviour fb) ((Behaviour)to).mEnabled = fb.mEnabled;
			if (!(from is Component) || from is Transform) return;
			bool engine = IsEngine(from);
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (engine) f.SetValue(to, Fix(f.GetValue(to), true));
					else if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && Serialized(f.FieldType))
						f.SetValue(to, Fix(f.GetValue(from), false));
				}
			}
		}

		static bool Serialized(Type t)
		{
			if (t.IsArray) return Serialized(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0]);
			// Every struct passes here, whether or not it has [Serializable]; Unity serializes a
			// user struct only when it carries that attribute.
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly);
		}

		// Re-points references into the original hierarchy, copies arrays and lists, and (engine side) materials.
		static object Fix(object v, bool engine)
		{
			if (v is Object o)
			{
				if (sMap.TryGetValue(o, out Object m)) return m;
				if (engine && o is Material mat)
				{
					if (!sMats.TryGetValue(o, out m)) sMats[o] = m = new Material(mat);
					return m;
				}
				return v;
			}
			if (v is Array a && a.Rank == 1)
			{
				Array n = (Array)a.Clone();
				if (!a.GetType().GetElementType().IsValueType)
					for (int i = 0; i < n.Length; i++) n.SetValue(Fix(n.GetValue(i), engine), i);
				return n;
			}
			if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in l) n.Add(Fix(e, engine));
				return n;
			}
			// A [Serializable] class instance is passed through, so the clone shares it with the
			// original; Unity gives the clone its own copy of such a field.
			return v;
		}
	}
}
