/*
 * Adds renderer helpers: a visibility test against a camera's culling mask and frustum, scaling so
 * a renderer's world bounds fill the camera view, and alpha setting and DOTween fading for sprite
 * renderers. The fit reads the current bounds and multiplies the existing local scale by the ratio
 * of view size to bounds size.
 */
using UnityEngine;

using DG.Tweening;

public static class RendererExtensions
{
	public enum CameraFitMode
	{
		None,
		StretchHorizontal,
		StretchVertical,
		StretchBoth,
	}

	public static bool IsVisibleFrom(this Renderer renderer, Camera camera)
	{
		// Check whether the visible culling layer is visible in target
		if ((camera.cullingMask & (1 << renderer.gameObject.layer)) != 0 && camera.gameObject.activeInHierarchy && camera.enabled)
		{
			// find the frustum planes coordinate representing camera visible view boundaries
			Plane[] frustumPlanes = GeometryUtility.CalculateFrustumPlanes(camera);
			// TestPlanesAABB checks the world-space axis-aligned box, so the renderer counts as
			// visible when any part of that box lies inside the frustum.
			return GeometryUtility.TestPlanesAABB(frustumPlanes, renderer.bounds);
		}

		return false;
	}

	public static void FitToCamera(this Renderer renderer, Camera camera, CameraFitMode fitMode = CameraFitMode.StretchBoth)
	{
		// calculate viewport edges
		Vector3 minPoint = camera.ViewportToWorldPoint(new Vector3(0f, 0f, 0f));
		Vector3 maxPoint = camera.ViewportToWorldPoint(new Vector3(1f, 1f, 0f));

		float camWidth = maxPoint.x - minPoint.x;
		float camHeight = maxPoint.y - minPoint.y;

		Bounds bound = renderer.bounds;

		float spriteWidth = bound.size.x;
		float spriteHeight = bound.size.y;

		Transform rendTransform = renderer.transform;


		Vector3 currentScale = rendTransform.localScale;

		switch(fitMode)
		{
		case CameraFitMode.None:
			break;
		case CameraFitMode.StretchBoth:
			// With a view 10 units wide, bounds 2 wide and local scale x of 1.5, the new x scale
			// is 10 / 2 * 1.5 = 7.5.
			rendTransform.localScale = new Vector3(
				(camWidth / spriteWidth) * currentScale.x, 
				(camHeight / spriteHeight) * currentScale.y, 
				currentScale.z);
			break;
		case CameraFitMode.StretchHorizontal:
			rendTransform.localScale = new Vector3(
				(camWidth / spriteWidth) * currentScale.x, 
				currentScale.y, 
				currentScale.z);
			break;
		case CameraFitMode.StretchVertical:
			rendTransform.localScale = new Vector3(
				currentScale.x, 
				(camHeight / spriteHeight) * currentScale.y, 
				currentScale.z);
			break;
		}
	}

    public static void SetAlpha(this SpriteRenderer renderer, float alpha)
    {
        Color color = renderer.color;
        color.a = alpha;
        renderer.color = color;
    }

    public static Tweener DoTweenFade(this SpriteRenderer sprite, float fadeValue, float duration)
    {
        float alphaValue = sprite.color.a;
        // The tween animates a captured local copy of the starting alpha, and each update writes
        // the new value back through SetAlpha.
        return DOTween.To(
            () => { return alphaValue; },
            (x) => { alphaValue = x; sprite.SetAlpha(alphaValue); },
            fadeValue,
            duration
            );
    }
}
