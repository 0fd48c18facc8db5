// Stand-in for Unity's engine (UnityEngine.Camera): orthographic projection from position, size and the Screen; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		internal static List<Camera> sCameras = new List<Camera>();

		public float orthographicSize { get; set; } = 5f;

		// The first enabled, active camera tagged MainCamera.
		public static Camera main
		{
			get
			{
				sCameras.RemoveAll(c => c.mDead);
				foreach (Camera c in sCameras) if (c.mEnabled && c.CompareTag("MainCamera") && c.gameObject.activeInHierarchy) return c;
				return null;
			}
		}

		internal override void OnAttach() { sCameras.Add(this); }

		float halfWidth { get { return orthographicSize * Screen.width / Screen.height; } }

		/// <summary>
		/// Ignores the camera's rotation and always projects orthographically; Unity also applies
		/// the camera's rotation and supports perspective cameras.
		/// </summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3((position.x - c.x) / halfWidth * 0.5f + 0.5f, (position.y - c.y) / orthographicSize * 0.5f + 0.5f, position.z - c.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (position.x / Screen.width * 2 - 1) * halfWidth, c.y + (position.y / Screen.height * 2 - 1) * orthographicSize, c.z + position.z);
		}
	}
}
