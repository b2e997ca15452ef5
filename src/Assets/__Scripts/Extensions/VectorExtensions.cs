/*
 * Projects 3D vectors onto the plane named by View2D and lifts 2D vectors back, filling the
 * dropped axis with 0. It also sets a position's z relative to the main camera.
 */
using UnityEngine;

public static class VectorExtensions
{
	public static Vector2 ToVector2(this Vector3 vector3, View2D view)
	{
		Vector2 viewVector = Vector2.zero;

		if(view == View2D.XY)
		{
			viewVector = new Vector2(vector3.x, vector3.y);
		}
		else if(view == View2D.XZ)
		{
			viewVector = new Vector2(vector3.x, vector3.z);
		}
		else if(view == View2D.YZ)
		{
			viewVector = new Vector2(vector3.y, vector3.z);
		}

		return viewVector;
	}

	public static Vector3 ToVector3(this Vector2 vector2, View2D view)
	{
		Vector3 newVector = Vector3.zero;

		if (view == View2D.XY)
		{
			newVector = new Vector3(vector2.x, vector2.y, 0);
		}
		else if (view == View2D.XZ)
		{
			newVector = new Vector3(vector2.x, 0, vector2.y);
		}
		else if (view == View2D.YZ)
		{
			newVector = new Vector3(0, vector2.x, vector2.y);
		}

		return newVector;
	}

	public static Vector3 OffsetFromCamera(this Vector3 vector3, float offset)
	{
		Vector3 newPosition = vector3;
		// Camera.main must exist. With the camera at z -10 and an offset of 5, z becomes -5.
		newPosition.z = Camera.main.transform.position.z + offset;

		return newPosition;
	}
}
