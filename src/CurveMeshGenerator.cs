using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds a ribbon mesh, width units wide, along a Catmull-Rom curve through the given points,
/// in the local space of this object, into its MeshFilter.
/// </summary>
public class CurveMeshGenerator : MonoBehaviour
{
	public float width = 7.0f;

	private List<Vector3> mCurve = new List<Vector3>();
	private Mesh mMesh;

	public void UpdateMesh(List<Vector3> points, int pointsPerSegment)
	{
		// Interpolate does not clear the result for fewer than 3 points.
		mCurve.Clear();
		CatmullRomSplineSolver.Interpolate(points, pointsPerSegment, 0, mCurve);

		int count = mCurve.Count;
		Vector3[] vertices = new Vector3[count * 2];
		Vector2[] uv = new Vector2[count * 2];
		int[] triangles = new int[(count - 1) * 6];
		for(int i = 0; i < count; ++i)
		{
			Vector3 heading = (mCurve[Mathf.Min(i + 1, count - 1)] - mCurve[Mathf.Max(i - 1, 0)]).normalized;
			Vector3 side = new Vector3(-heading.y, heading.x) * (width / 2.0f);
			vertices[i * 2] = mCurve[i] + side;
			vertices[i * 2 + 1] = mCurve[i] - side;
			float u = (float)i / (count - 1);
			uv[i * 2] = new Vector2(u, 1);
			uv[i * 2 + 1] = new Vector2(u, 0);
			if(i > 0)
			{
				int t = (i - 1) * 6;
				int v = (i - 1) * 2;
				triangles[t] = v;
				triangles[t + 1] = v + 2;
				triangles[t + 2] = v + 1;
				triangles[t + 3] = v + 1;
				triangles[t + 4] = v + 2;
				triangles[t + 5] = v + 3;
			}
		}

		if(mMesh == null)
		{
			mMesh = GetComponent<MeshFilter>().mesh;
		}
		mMesh.Clear();
		mMesh.vertices = vertices;
		mMesh.uv = uv;
		mMesh.triangles = triangles;
	}

	public Vector3 EndCenter()
	{
		return mCurve[mCurve.Count - 1];
	}

	public Vector3 EndHeading()
	{
		return (mCurve[mCurve.Count - 1] - mCurve[mCurve.Count - 2]).normalized;
	}
}
