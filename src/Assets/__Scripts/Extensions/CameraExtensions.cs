/*
 * Measures the world-space width and height a camera shows by mapping viewport corners (0,0) and
 * (1,1) to world points and subtracting.
 */
using DG.Tweening;
using UnityEngine;


public static class CameraExtensions
{
	public static Vector2 GetViewportSize(this Camera camera)
	{
		// calculate viewport edges
		Vector3 minPoint = camera.ViewportToWorldPoint(new Vector3(0f, 0f, 0f));
		Vector3 maxPoint = camera.ViewportToWorldPoint(new Vector3(1f, 1f, 0f));

		float camWidth = maxPoint.x - minPoint.x;
		float camHeight = maxPoint.y - minPoint.y;

		return new Vector2(camWidth, camHeight);
	}
}
