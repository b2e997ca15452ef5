/*
 * Swaps a tk2d sprite between two sprite definitions according to IsEnabled; subclasses can
 * override both the property and the swap.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dBaseSprite))]
public class ToggleSprite : MonoBehaviour
{
    public tk2dSpriteData enabledSprite;
    public tk2dSpriteData disabledSprite;
	protected tk2dBaseSprite buttonGraphicSprite;
	        
    /// <summary>
    /// Fetched lazily on first use and cached; RequireComponent keeps the sprite present on the
    /// same object.
    /// </summary>
    protected tk2dBaseSprite ButtonGraphicSprite
    {
        get {
            if (buttonGraphicSprite == null) {
                buttonGraphicSprite = GetComponent<tk2dBaseSprite>();
            }
            return buttonGraphicSprite;
        }
    }

    protected bool isEnabled = true;
    public virtual bool IsEnabled
    {

        get
        {
            return isEnabled;
        }

        set
        {
            // Assigning the current value does nothing, so the sprite only changes on a real
            // change.
            if (isEnabled == value)
            {
                return;
            }
            isEnabled = value;
            UpdateButtonGraphicSprite();
        }
    }

    protected virtual void UpdateButtonGraphicSprite()
    {
        if (isEnabled)
        {
            ButtonGraphicSprite.SetSprite(enabledSprite);
        }
        else
        {
            ButtonGraphicSprite.SetSprite(disabledSprite);
        }
    }
    
    protected virtual void Start()
    {
        // Needed because the setter skips unchanged values, so the default true state would
        // otherwise never be drawn.
        UpdateButtonGraphicSprite();
    }
}
