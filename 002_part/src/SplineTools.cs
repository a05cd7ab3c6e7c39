/*
 * Evaluates a spline segment between p0 and p1 with tangents t0 and t1. Interpolation values of
 * exactly 0 and 1 return the endpoints; any other value blends all four inputs with four weights
 * from CalculateHermiteCoefficients.
 */
using UnityEngine;

public static partial class SplineTools
{
	private static readonly float[] Hermite = new float[16]
	{
		2f, -3f, 0f, 1f, -2f, 3f, 0f, 0f, 1f, -2f,
		1f, 0f, 1f, -1f, 0f, 0f
	};

	public static void GetSplinePosition(Vector3 p0, Vector3 t0, Vector3 p1, Vector3 t1, float interpolation, out Vector3 position)
	{
		if (interpolation == 0f)
		{
			position = p0;
			return;
		}
		if (interpolation == 1f)
		{
			position = p1;
			return;
		}
		Vector4 weights;
		CalculateHermiteCoefficients(interpolation, out weights);
		position = p0 * weights.x + p1 * weights.y + t0 * weights.z + t1 * weights.w;
	}
}
