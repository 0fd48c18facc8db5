// Stand-in for Unity's engine (UnityEngine.Transform, RectTransform): local TRS under a parent, world values derived through the parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform mParent;
		internal List<Transform> mChildren = new List<Transform>();
		internal Vector3 mPos, mScale = Vector3.one;
		internal Quaternion mRot = Quaternion.identity;

		public Vector3 localPosition { get { return mPos; } set { mPos = value; } }
		public Quaternion localRotation { get { return mRot; } set { mRot = value; } }
		public Vector3 localScale { get { return mScale; } set { mScale = value; } }

		public Vector3 position
		{
			get { return (object)mParent == null ? mPos : mParent.Point(mPos); }
			set { mPos = (object)mParent == null ? value : mParent.InversePoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)mParent == null ? mRot : mParent.rotation * mRot; }
			set { mRot = (object)mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>
		/// Multiplies the parents' scales axis by axis and ignores any rotation between them, so it
		/// can differ from Unity's lossyScale for a child rotated under a non-uniformly scaled
		/// parent.
		/// </summary>
		public Vector3 lossyScale { get { return (object)mParent == null ? mScale : Vector3.Scale(mParent.lossyScale, mScale); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		// Local point of this transform to world space (full TRS chain).
		internal Vector3 Point(Vector3 p)
		{
			Vector3 q = mPos + mRot * Vector3.Scale(mScale, p);
			return (object)mParent == null ? q : mParent.Point(q);
		}

		internal Vector3 InversePoint(Vector3 w)
		{
			if ((object)mParent != null) w = mParent.InversePoint(w);
			return Divide(Quaternion.Inverse(mRot) * (w - mPos), mScale);
		}

		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}

		public Transform parent { get { return mParent; } set { SetParent(value, true); } }
		public Transform root { get { return (object)mParent == null ? this : mParent.root; } }
		public int childCount { get { return mChildren.Count; } }
		public Transform GetChild(int index) { return mChildren[index]; }
		public IEnumerator GetEnumerator() { return mChildren.ToArray().GetEnumerator(); }

		public void SetParent(Transform parent) { SetParent(parent, true); }

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, mParent)) return;
			Vector3 p = position, s = lossyScale;
			Quaternion r = rotation;
			if ((object)mParent != null) mParent.mChildren.Remove(this);
			mParent = parent;
			if ((object)parent != null) parent.mChildren.Add(this);
			if (worldPositionStays)
			{
				position = p;
				rotation = r;
				mScale = (object)parent == null ? s : Divide(s, parent.lossyScale);
			}
			PlayerLoop.Refresh(mGameObject);
		}

		// Direct children by name, or a "a/b" path; inactive children are found too.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.mChildren) if (c.name == part) { next = c; break; }
				if ((object)next == null) return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		public void Translate(Vector3 translation) { position += rotation * translation; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 eulers) { mRot = mRot * Quaternion.Euler(eulers); }
		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }
	}

	public class RectTransform : Transform
	{
		/// <summary>
		/// Only sizeDelta is held; the anchors, pivot and rect of Unity's RectTransform are absent,
		/// so nothing is positioned from them.
		/// </summary>
		public Vector2 sizeDelta { get; set; }
	}
}
