/*
 * Enums naming a screen docking point, a unit for a screen scalar, the axis that scalar follows,
 * and a one-member polygon primitive.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UniButton
{
	public enum EScreenDocking
	{
		BottomLeft,
		BottomRight,
		TopLeft,
		TopRight,
		Center
	}

	public enum EScreenScalarUnit
	{
		Pixel,
		ScreenPercent,
		ScreenHeightPercent,
		ScreenWidthPercent,
		ScreenMaxDimensionPercent,
		ScreenMinDimensionPercent
	}

	public enum EScreenScalarUseOrientation
	{
		Height,
		Width
	}

	public enum EPolygonPrimitive
	{
		Square
	}
}
