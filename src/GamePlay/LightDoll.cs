/*
 * Spawns a sprite at a point, floats it upward while it fades out over one second, then hides it
 * and fires an end callback once. Spawn starts both tweens, and the fade's completion calls
 * Despawn.
 */
using UnityEngine;
using DG.Tweening;

public class LightDoll : MonoBehaviour
{
	public Callback m_onEndAnimation;
	public tk2dSprite m_sprite;

	public float SpriteAlpha
	{
		get
		{
			return this.m_sprite.color.a;
		}
		set
		{
			Color color = this.m_sprite.color;
			color.a = value;
			this.m_sprite.color = color;
		}
	}

	public void Spawn(Vector3 position, Callback onEndAnimation)
	{
		this.m_onEndAnimation = onEndAnimation;
		this.SpriteAlpha = 1f;
		base.gameObject.SetActive(true);
		base.transform.position = position;
		// Only the y of this offset is used, so spawning at y = 2 rises to y = 5.
		Vector3 vector = base.transform.position + Vector3.one * 3f;
		base.transform.DOMoveY(vector.y, 1f, false).SetEase(Ease.InCirc);
		DOTween.To(() => this.SpriteAlpha, delegate(float x)
		{
			this.SpriteAlpha = x;
		}, 0f, 1f).OnComplete(new TweenCallback(this.Despawn));
	}

	public void Despawn()
	{
		base.gameObject.SetActive(false);
		if (this.m_onEndAnimation != null)
		{
			this.m_onEndAnimation();
			// Cleared after firing so a second Despawn does not call it again.
			this.m_onEndAnimation = null;
		}
	}
}
