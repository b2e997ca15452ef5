/*
 * Button that grows while pressed and shrinks back on release, with optional callbacks for press,
 * release and hold. Init caches the original scale, the collider and the local z. OnDisable relies
 * on that cache. On press, a coroutine grows the scale toward the original plus scaleSize and a
 * second one calls m_onHoldDown each frame. Release clears m_isExpand so the scale coroutine
 * shrinks the button and then ends. The m_interactable check can block both press and release.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(BoxCollider))]
public class ButtonBase : UIEvent
{
    public float scaleSize = 0.1f;

    private Vector3 m_oriScale;
    private Vector3 m_scaleCache;
    private bool m_isExpand = false;

    public Callback m_onDownUIItem;
    public Callback m_onUpUIItem;
    public Callback m_onHoldDown;

    [HideInInspector]
    public BoxCollider m_boxCollider;
    /// <summary>
    /// When set and returning false, press and release are both ignored, including their callbacks
    /// and scaling.
    /// </summary>
    public System.Func<bool> m_interactable = null;

    float m_localZPos;

    void OnDisable()
    {
        // Before Init runs, m_oriScale is still zero, so restoring it here would shrink the button
        // to nothing.
        if(m_isInit == false)
        {
            return;
        }

        m_isExpand = false;
        // Turning the object off stops the scale coroutine partway, so the original scale is
        // restored here.
        base.transform.localScale = m_oriScale;
        OnDisableInternal();
    }

    void OnEnable()
    {
        OnEnableInternal();
    }

    public override void Init()
    {
        base.Init();
        m_oriScale = base.transform.localScale;
        m_boxCollider = GetComponent<BoxCollider>();
        m_localZPos = base.transform.localPosition.z;
    }

    protected virtual void OnDisableInternal()
    {
    }

    protected virtual void OnEnableInternal()
    {
    }

    public void SetBoxColliderCenter(float x, float y)
    {
        m_boxCollider.center = new Vector3(x, y, 1);
    }

    public void SetBoxColliderSize(float x, float y)
    {
        m_boxCollider.size = new Vector3(x, y, 1);
    }

    public void FitColliderToSprite(tk2dSlicedSprite sprite)
    {
        float ppm = MainCameraSystem.PixelPerMeter;
        float width = sprite.dimensions.x / ppm;
        float height = sprite.dimensions.y / ppm;
        // Placing the centre at (w/2, -h/2) puts the box to the right of and below the origin. For
        // example, 200x100 px at 100 pixels per metre gives a 2x1 box centred at (1, -0.5).
        SetBoxColliderCenter(width * 0.5f, -height * 0.5f);
        SetBoxColliderSize(width, height);
    }

    public override void OnDownUIItem(tk2dUIItem tk2dUIItem)
    {
        if (m_interactable != null && m_interactable.Invoke() == false)
        {
            return;
        }

        if (m_onDownUIItem != null)
        {
            m_onDownUIItem();
        }
        // The scale coroutine reads m_isExpand every frame, so setting it here makes the button
        // grow.
        m_isExpand = true;
        StartCoroutine(ButtonScaleRoutine());
        StartCoroutine(IsCurrentlyPressed()); 
    }

    public override void OnUpUIItem(tk2dUIItem tk2dUIItem)
    {
        if (m_interactable != null && m_interactable.Invoke() == false)
        {
            return;
        }

        if (m_onUpUIItem != null)
        {
            m_onUpUIItem();
        }
        // Clearing the flag makes the running ButtonScaleRoutine shrink the button and then end.
        m_isExpand = false;
    }

    public void Hide(bool flag)
    {
        if (flag == true)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
            AnimateScale();
        }
    }

    public void AnimateScale()
    {
        // Like a press, this grows the button but never shrinks it; the button only shrinks back
        // after a later release.
        m_isExpand = true; //force it to expand when it first appears
        StartCoroutine(ButtonScaleRoutine());
    }

    private IEnumerator IsCurrentlyPressed()
    {
        // m_onHoldDown runs once per frame for as long as the item stays pressed, starting on the
        // frame of the press.
        while (m_tk2dUIItem.IsPressed)
        {
            if (m_onHoldDown != null)
            {
                m_onHoldDown();
            }
            yield return null;
        }
    }

    IEnumerator ButtonScaleRoutine()
    {
        m_scaleCache = m_oriScale;
        // The goal is taken from x only, and both x and y are clamped to it. For example, with an
        // original scale of (1,1,1) and scaleSize 0.1, both axes grow by 1 per second and reach
        // 1.1 after about 0.1 s.
        float goal = m_oriScale.x + scaleSize;
        while (true)
        {
            if (m_isExpand == true)
            {
                m_scaleCache.x += 1f * Time.deltaTime;
                m_scaleCache.y += 1f * Time.deltaTime;
                transform.localScale = m_scaleCache;
                if (m_scaleCache.x > goal)
                {
                    m_scaleCache.x = goal;
                    m_scaleCache.y = goal;
                    transform.localScale = m_scaleCache;
                }
            }
            else
            {
                m_scaleCache.x -= 1f * Time.deltaTime;
                m_scaleCache.y -= 1f * Time.deltaTime;
                transform.localScale = m_scaleCache;
                // While m_isExpand stays true the loop never exits; the routine ends only after
                // shrinking below the original x.
                if (transform.localScale.x < m_oriScale.x)
                {
                    transform.localScale = m_oriScale;
                    break;
                }
            }
            yield return null;
        }
    }
}
