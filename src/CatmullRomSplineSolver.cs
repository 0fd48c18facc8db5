/*
 * Resamples a polyline into a Catmull-Rom curve in the x-y plane, with z ramped linearly along
 * each segment. The list version copies the input into a static scratch list and pads one extra
 * control point at each end. It then runs the four-point version on each window of four points,
 * appending every segment but dropping its first point, which repeats the previous segment's last.
 * The scalar version evaluates one coordinate through a pyramid of linear blends over the knot
 * times. The work lists and arrays are static, so every call shares the same buffers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CatmullRomSplineSolver {
	private static List<Vector3> mVertexScratchPad = new List<Vector3>(2000);
	private static List<Vector3> mIntermediateVertexScratchPad = new List<Vector3>(2000);
	
	// Catmull Rom spline curve fits.
	private int ClampListPos(int pos, List<Vector3> controlPointsList) {
	    if (pos < 0) {
	        pos = controlPointsList.Count - 1;
	    }
	 
	    return pos % controlPointsList.Count;
	}
	
	public static void Interpolate (List<Vector3> coordinates, int pointsPerSegment, int curveType /* 0 uniform, 1 centripetal, 2 chordal */,
		                            List<Vector3> result) {
		
		List<Vector3> pointsList = mVertexScratchPad;
		pointsList.Clear();
		for (int i = 0; i < coordinates.Count; i++) {
			pointsList.Add(coordinates[i]);
		}
		// With fewer than 3 points, the points are appended to result as given.
		if (pointsList.Count < 3) {
			for (int i = 0; i < pointsList.Count; i++) {
				result.Add(pointsList[i]);
			}
			return;
		}
		
		// If the ends lie within 1 unit, the path is treated as closed: the second-to-last point
		// is prepended and the second point appended, so the curve wraps around.
		bool isLooping = Vector3.Distance (pointsList[0], pointsList[pointsList.Count - 1]) < 1f;
		
		if (isLooping) {
			Vector3 last = pointsList[1];
			Vector3 first = pointsList[pointsList.Count - 2];
			
			pointsList.Insert (0, first);
			pointsList.Add (last);
		} else {
			// For an open path, each end is extended by mirroring its neighbour; for example,
			// (0,0) followed by (2,1) gives an extra first point at (-2,-1).
			float dx = pointsList[1].x - pointsList[0].x;
			float dy = pointsList[1].y - pointsList[0].y;
			
			float  firstX = pointsList[0].x - dx;
			float firstY = pointsList[0].y - dy;
			
			Vector3 first = new Vector3(firstX, firstY, pointsList[0].z);
			
			int lastIndex = pointsList.Count - 1;
			
			dx = pointsList[lastIndex].x - pointsList[lastIndex - 1].x;
			dy = pointsList[lastIndex].y - pointsList[lastIndex - 1].y;
			
			float lastX = pointsList[lastIndex].x + dx;
			float lastY = pointsList[lastIndex].y + dy;
			
			Vector3 last = new Vector3(lastX, lastY);
			
			pointsList.Insert(0, first);
			pointsList.Add (last);
		}
		
		result.Clear();
		
		// N padded points give N-3 windows, one per original segment; for example, 4 inputs pad to
		// 6 and yield 3 segments.
		for (int i = 0; i < pointsList.Count - 3; i++) {
			CatmullRomSplineSolver.Interpolate (pointsList, i, pointsPerSegment, curveType, mIntermediateVertexScratchPad);
			List<Vector3> cps = mIntermediateVertexScratchPad;
			// After the first segment, the shared joint point is skipped.
			if (result.Count > 0) {
				cps.RemoveAt(0);
			}
			result.AddRange(cps);
		}
	}
	
	public static void Interpolate (List<Vector3> points, int index, int pointsPerSegment, int curveType, List<Vector3> result) {
		result.Clear();
		// Reuses static 4-element buffers; uniform knots are 0,1,2,3, so the curve spans t from 1
		// to 2.
		float[] x = mX;
		float[] y = mY;
		float[] time = mTime;
		for (int i = 0; i < 4; i++) {
			x[i] = points[index + i].x;
			y[i] = points[index + i].y;
			time[i] = i;
		}
	 
		float tstart = 1;
		float tend = 2;
		// Non-uniform knots advance by the square root of the distance (centripetal) or by the
		// distance itself (chordal).
		if (curveType != 0) {
			// Assuming x[0], y[0] is the frst control point and x[1], y[1] is the second control point.
			float total = 0;
			for (int i = 1; i < 4; i++) {
				float dx = x[i] - x[i - 1];
				float dy = y[i] - y[i - 1];
				if (curveType == 1) { // Centripetal
					total += Mathf.Pow(dx * dx + dy * dy, 0.25f);
				} else { // Chordal
					total += Mathf.Pow(dx * dx + dy * dy, 0.5f);
				}
				time[i] = total;
			}
			tstart = time[1];
			tend = time[2];
		}
	 
		float zstart = 0;
		float zend = 0;
		// A NaN z counts as 0 for the linear z ramp.
		if (!float.IsNaN(points[index + 1].z)) {
			zstart = points[index + 1].z;
		}
		if (!float.IsNaN(points[index + 2].z)) {
			zend = points[index + 2].z;
		}
		float zinc = zend - zstart;
		
		// pointsPerSegment includes both endpoints: 5 gives 4 steps, which is the endpoints plus
		// samples at 1/4, 2/4 and 3/4 of the knot span.
		int segments = pointsPerSegment - 1;
		
		// Endpoints are copied exactly, keeping their own z.
		result.Add(points[index + 1]);
		for (int e = 1; e < segments; e++) {
			float t = tstart + e * (tend - tstart) / segments;
			float pixel = Interpolate(x, time, t);
			float pixel2 = Interpolate(y, time, t);
			float pixel3 = zstart + zinc * e / segments;
			result.Add(new Vector3( pixel, pixel2, pixel3 ));
		}
		result.Add(points[index + 2]);
	}

	private static float[] mX = new float[4];
	private static float[] mY = new float[4];
	private static float[] mTime = new float[4];

	public static float Interpolate(float[] p, float[] time, float t) {
		// Blends pairwise, then across three knots, then between time[1] and time[2], which gives
		// the curve value at t.
		float l01 = p[0] * (time[1] - t) / (time[1] - time[0]) + p[1] * (t - time[0]) / (time[1] - time[0]);
		float l12 = p[1] * (time[2] - t) / (time[2] - time[1]) + p[2] * (t - time[1]) / (time[2] - time[1]);
		float l23 = p[2] * (time[3] - t) / (time[3] - time[2]) + p[3] * (t - time[2]) / (time[3] - time[2]);
		float l012 = l01 * (time[2] - t) / (time[2] - time[0]) + l12 * (t - time[0]) / (time[2] - time[0]);
		float l123 = l12 * (time[3] - t) / (time[3] - time[1]) + l23 * (t - time[1]) / (time[3] - time[1]);
		float c12 = l012 * (time[2] - t) / (time[2] - time[1]) + l123 * (t - time[1]) / (time[2] - time[1]);
		return c12;
	}
}
