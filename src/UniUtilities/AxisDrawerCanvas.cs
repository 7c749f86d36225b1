/*
 * Enums naming 2D and 3D space axes, each starting at X.
 */
using UnityEngine;

namespace UniUtilities
{
	public enum E2DSpaceAxis
	{
		X,
		Y,
	}

    public enum E3DSpaceAxis
	{
		X,
		Y,
		Z,
	}
}
