using UnityEngine;

public static partial class SplineTools
{
	/// <summary>
	/// Each row of the Hermite table holds one weight's cubic, from the t³ coefficient down to the
	/// constant; e.g. at 0.5 the weights are (0.5, 0.5, 0.125, -0.125).
	/// </summary>
	private static void CalculateHermiteCoefficients(float interpolation, out Vector4 weights)
	{
		weights = new Vector4();
		for (int i = 0; i < 4; i++)
		{
			weights[i] = ((Hermite[i * 4] * interpolation + Hermite[i * 4 + 1]) * interpolation + Hermite[i * 4 + 2]) * interpolation + Hermite[i * 4 + 3];
		}
	}
}
