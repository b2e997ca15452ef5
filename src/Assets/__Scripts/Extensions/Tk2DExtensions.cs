/*
 * Extends 2D Toolkit sprites, text meshes, UI layouts, scroll areas and layout containers with
 * alpha, color, text, bounds and scaling helpers. It also adds DOTween fades that animate alpha
 * through the SetAlpha helpers. Each layout edge setter reads the current min and max corners,
 * changes one coordinate and passes both corners back through SetBounds. A serializable struct
 * records a sprite's collection and index, and the SetSprite extension can later switch a sprite
 * back to it.
 */
using UnityEngine;
using DG.Tweening;

using System;


public static class Tk2dExtensions
{
	/// <summary>
	/// None matches no case in FitToCamera, so the layout is left unchanged.
	/// </summary>
	public enum CameraFitMode
	{
		None,
		StretchHorizontal,
		StretchVertical,
		StretchBoth,
	}


    public static void SetAlpha(this tk2dTextMesh textMesh, float alpha)
    {
        Color color = textMesh.color;
        color.a = alpha;
        textMesh.color = color;
    }


    public static void SetAlpha(this tk2dBaseSprite sprite, float alpha)
    {
        Color color = sprite.color;
        color.a = alpha;
        sprite.color = color;
    }


    /// <summary>
    /// Adds a signed delta and clamps the result to 0–1, so 0.8 plus 0.5 gives 1 and 0.2 minus 0.5
    /// gives 0.
    /// </summary>
    public static void AddAlpha(this tk2dBaseSprite sprite, float alpha)
    {
        Color color = sprite.color;
        color.a += alpha;
        if(color.a > 1f)
        {
            color.a = 1f;
        }
        else if (color.a < 0f)
        {
            color.a = 0f;
        }
        sprite.color = color;
    }


	public static void SetColor(this tk2dBaseSprite sprite, float r, float g, float b, float a = 1f)
	{
        // Red, green and blue are on a 0–255 scale but alpha stays on 0–1, so (255, 0, 0) with the
        // default alpha gives opaque red.
        Color newColor = new Color(r / 255f, g / 255f, b / 255f, a);
        sprite.color = newColor;
	}


	public static void SetText(this tk2dTextMesh textMesh, string text, bool setMaxChars = true)
	{
        // maxChars is raised to the text length but never lowered, so it tracks the longest text
        // set through this path.
        if (setMaxChars)
        {
            if (textMesh.maxChars < text.Length)
            {
                textMesh.maxChars = text.Length;
            }
        }
        
        textMesh.text = text;
	}

    
    /// <summary>
    /// Width and height read the bMin and bMax fields directly, while the edge getters and setters
    /// below go through GetMinBounds and GetMaxBounds.
    /// </summary>
    public static float GetBoundsWidth(this tk2dUILayout layout)
    {
        return layout.bMax.x - layout.bMin.x;
    }

    public static float GetBoundsHeight(this tk2dUILayout layout)
    {
        return layout.bMax.y - layout.bMin.y;
    }

    public static float GetBoundsTop(this tk2dUILayout layout)
    {
        return layout.GetMaxBounds().y;
    }

    public static float GetBoundsBottom(this tk2dUILayout layout)
    {
        return layout.GetMinBounds().y;
    }

    public static float GetBoundsLeft(this tk2dUILayout layout)
    {
        return layout.GetMinBounds().x;
    }

    public static float GetBoundsRight(this tk2dUILayout layout)
    {
        return layout.GetMaxBounds().x;
    }

    public static Vector3 GetBoundsCenter(this tk2dUILayout layout)
    {
        return (layout.GetMaxBounds() + layout.GetMinBounds()) / 2;
    }

    public static void SetBoundsTop(this tk2dUILayout layout, float top)
    {
        Vector3 maxBounds = layout.GetMaxBounds();
        maxBounds.y = top;
        layout.SetBounds(layout.GetMinBounds(), maxBounds);
    }

    public static void SetBoundsBottom(this tk2dUILayout layout, float bottom)
    {
        Vector3 minBounds = layout.GetMinBounds();
        minBounds.y = bottom;
        layout.SetBounds(minBounds, layout.GetMaxBounds());
    }

    public static void SetBoundsLeft(this tk2dUILayout layout, float left)
    {
        Vector3 minBounds = layout.GetMinBounds();
        minBounds.x = left;
        layout.SetBounds(minBounds, layout.GetMaxBounds());
    }

    public static void SetBoundsRight(this tk2dUILayout layout, float right)
    {
        Vector3 maxBounds = layout.GetMaxBounds();
        maxBounds.x = right;
        layout.SetBounds(layout.GetMinBounds(), maxBounds);
    }

    /// <summary>
    /// Height is applied by moving the bottom edge and keeping the top, so a top of 5 and height 3
    /// give a bottom of 2. Width instead keeps the left edge and moves the right one.
    /// </summary>
    public static void SetBoundsHeight(this tk2dUILayout layout, float height)
    {
        Vector3 minBounds = layout.GetMinBounds();
        Vector3 maxBounds = layout.GetMaxBounds();
        minBounds.y = maxBounds.y - height;
        layout.SetBounds(minBounds, maxBounds);
    }

    public static void SetBoundsWidth(this tk2dUILayout layout, float width)
    {
        Vector3 minBounds = layout.GetMinBounds();
        Vector3 maxBounds = layout.GetMaxBounds();
        maxBounds.x = minBounds.x + width;
        layout.SetBounds(minBounds, maxBounds);
    }

    /// <summary>
    /// Unlike the renderer version, this sets the layout bounds to the camera's world-space
    /// viewport edges instead of scaling. It keeps the unstretched axis and forces z to 0.
    /// </summary>
    public static void FitToCamera(this tk2dUILayout layout, Camera camera, CameraFitMode fitMode = CameraFitMode.StretchBoth)
	{
		// calculate viewport edges
		Vector3 minPoint = camera.ViewportToWorldPoint(new Vector3(0f, 0f, 0f));
		Vector3 maxPoint = camera.ViewportToWorldPoint(new Vector3(1f, 1f, 0f));

		switch(fitMode)
		{
		case CameraFitMode.StretchHorizontal:
			layout.SetBounds(new Vector3(minPoint.x, layout.GetMinBounds().y, 0), 
							new Vector3(maxPoint.x, layout.GetMaxBounds().y, 0));	
			break;
		case CameraFitMode.StretchVertical:			
			layout.SetBounds(new Vector3(layout.GetMinBounds().x, minPoint.y, 0),
							new Vector3(layout.GetMaxBounds().x,maxPoint.y,0));	
			break;
		case CameraFitMode.StretchBoth:			
			layout.SetBounds(new Vector3(minPoint.x, minPoint.y, 0), new Vector3(maxPoint.x, maxPoint.y, 0));
			break;
		}
	}

	public static void ScrollTo(this tk2dUIScrollableArea scrollableArea, Transform target, float offset = 0f)
	{
		// When all content fits in the visible area there is nothing to scroll, so the container
		// is reset to the origin.
		if (scrollableArea.ContentLength <= scrollableArea.VisibleAreaLength)
		{
			// do nothing				
			scrollableArea.contentContainer.transform.localPosition = Vector3.zero;
			return;
		}

		float tempOffset;
		float containerLength = scrollableArea.ContentLength;
		// This cap lets the last window end at the content end; content 20 with a visible length
		// of 8 allows at most 12.
		float maxScrollLength = scrollableArea.ContentLength - scrollableArea.VisibleAreaLength;

        Vector3 newPosition = Vector3.zero;

		if (scrollableArea.scrollAxes == tk2dUIScrollableArea.Axes.XAxis)
		{			
			// The target's absolute coordinate plus the offset becomes the container position on
			// the scroll axis, and the other axes stay zero. A target at x -15 with a cap of 12
			// lands at 12.
			tempOffset = Mathf.Abs(target.localPosition.x) + offset;
            newPosition.x = tempOffset;

            if (newPosition.x > maxScrollLength)
                newPosition.x = maxScrollLength;
		}
		else
		{
			tempOffset = Mathf.Abs(target.localPosition.y) + offset;
            newPosition.y = tempOffset;

            if (newPosition.y > maxScrollLength)
                newPosition.y = maxScrollLength;
		}

		scrollableArea.contentContainer.transform.localPosition = newPosition;
	}

	public static void SetDimensionX(this tk2dSlicedSprite slicedSprite, float x)
	{
		slicedSprite.dimensions = new Vector2(x, slicedSprite.dimensions.y);
	}

	public static void SetDimensionY(this tk2dSlicedSprite slicedSprite, float y)
	{
		slicedSprite.dimensions = new Vector2(slicedSprite.dimensions.x, y);
	}

	public static void SetScaleX(this tk2dSprite spriteData, float x)
	{
		spriteData.scale = new Vector3(x, spriteData.scale.y, spriteData.scale.z);
	}

	public static void SetScaleY(this tk2dSprite spriteData, float y)
	{
		spriteData.scale = new Vector3(spriteData.scale.x, y, spriteData.scale.z);
	}

	/// <summary>
	/// Captures the current collection and id so the SetSprite extension in tk2dSpriteDataExtension
	/// can later restore them.
	/// </summary>
	public static tk2dSpriteData GetCurrentSpriteData(this tk2dBaseSprite sprite)
	{
		tk2dSpriteData data = new tk2dSpriteData()
		{
			m_collection = sprite.Collection,
			m_index = sprite.spriteId
		};

		return data;

	}

	#region ON COLOR TEXT

	public static string ToTk2dTextColorCode(this Color color)
	{
		// Builds ^C followed by eight RGBA hex digits, so opaque white gives ^CFFFFFFFF.
		return "^C" + color.ToRGBAHex();
	}

	public static string ToUnityTextColorCode(this Color color)
	{
		// Returns six RGB hex digits with no alpha and no leading #, unlike the eight-digit form
		// above.
		return ColorUtility.ToHtmlStringRGB(color);
	}
		
	#endregion

	public static void MoveLayout(this tk2dUILayoutContainer layoutContainer, int originalIndex, int newIndex)
	{
		layoutContainer.layoutItems.Move(originalIndex, newIndex);
		layoutContainer.Refresh();
	}

	public static void MoveLayout(this tk2dUILayoutContainer layoutContainer, tk2dUILayout layout, int newIndex)
	{
		// Matches the first item whose layout is the same reference. If none matches, the index
		// stays -1 and nothing moves.
		int layoutIndex = -1;
		for (int i = 0; i < layoutContainer.layoutItems.Count; i++)
		{
			if (layoutContainer.layoutItems[i].layout == layout)
			{
				layoutIndex = i;
				break;
			}
		}

		if (layoutIndex >= 0)
		{
			MoveLayout(layoutContainer, layoutIndex, newIndex);
		}
	}

    public static Tweener DoTweenFade(this tk2dSprite tkSprite, float fadeValue, float duration)
    {
        float alphaValue = tkSprite.color.a;
        // The returned Tweener lets callers chain or kill the fade. The three overloads below
        // repeat this pattern for sliced sprites, text meshes and base sprites.
        return DOTween.To(
            () => { return alphaValue; },
            (x) => { alphaValue = x; tkSprite.SetAlpha(alphaValue); },
            fadeValue,
            duration
            );
    }

    public static Tweener DoTweenFade(this tk2dSlicedSprite tkSprite, float fadeValue, float duration)
    {
        float alphaValue = tkSprite.color.a;
        return DOTween.To(
            () => { return alphaValue; },
            (x) => { alphaValue = x; tkSprite.SetAlpha(alphaValue); },
            fadeValue,
            duration
            );
    }

    public static Tweener DoTweenFade(this tk2dTextMesh tkSprite, float fadeValue, float duration)
    {
        float alphaValue = tkSprite.color.a;
        return DOTween.To(
            () => { return alphaValue; },
            (x) => { alphaValue = x; tkSprite.SetAlpha(alphaValue); },
            fadeValue,
            duration
            );
    }

    public static Tweener DoTweenFade(this tk2dBaseSprite tkSprite, float fadeValue, float duration)
    {
        float alphaValue = tkSprite.color.a;
        return DOTween.To(
            () => { return alphaValue; },
            (x) => { alphaValue = x; tkSprite.SetAlpha(alphaValue); },
            fadeValue,
            duration
            );
    }

    public static void SwapColorWithoutAlpha(this tk2dTextMesh tk2dItem, Color aColor)
	{
		// Only the local copy of aColor changes because Color is a struct, so the caller's own
		// value keeps its alpha.
		aColor.a = tk2dItem.color.a;
		tk2dItem.color = aColor;
	}
}


[Serializable]
public struct tk2dSpriteData
{
	public tk2dSpriteCollectionData m_collection;
	public int m_index;

	/// <summary>
	/// Reads the definition at m_index from the collection, so it needs a non-null collection and
	/// an index within spriteDefinitions.
	/// </summary>
	public string SpriteName
	{
		get
		{
			return m_collection.spriteDefinitions[m_index].name;
		}
	}
}

public static class tk2dSpriteDataExtension
{
	public static void SetSprite(this tk2dBaseSprite sprite, tk2dSpriteData spriteData)
	{
		// A null collection means there is nothing to apply, and a matching collection and id skip
		// a redundant SetSprite call.
		if (spriteData.m_collection != null)
		{
			if (sprite.Collection == spriteData.m_collection && sprite.spriteId == spriteData.m_index)
			{
				// do nothing, its the same
			}
			else
			{
				// This resolves to the sprite's own two-argument SetSprite, not back to this
				// extension.
				sprite.SetSprite(spriteData.m_collection, spriteData.m_index);
			}
		}
	}
}
