/*
 * Turns a UI item into a drag source that follows one touch at a time. A press claims the finger
 * id and fires the drag-start event. Update then reports the position every frame until the finger
 * lifts or is cancelled, and that ending releases the claim. In the editor the left mouse button
 * takes the place of touch. An optional coroutine grows the item during a drag and shrinks it back
 * to the scale captured in Init, and OnDisable restores that scale only after Init has run.
 */
using UnityEngine;
using System.Collections;

public class DragButtonBase : UIEvent
{
    protected bool m_dragStart = false;
    private Vector3 m_scaleCache;
    private Vector3 m_oriScale;
    public bool m_scaleOnDrag = true;
    public float m_scaleSize = 0.1f;
    protected bool m_dragEnable = true;

    /// <summary>
    /// -1 means no finger is being tracked, and a new press is accepted only in that state.
    /// </summary>
    private int m_fingerId = -1;

    public event System.Action m_onDragStart;
    public event System.Action<Vector2> m_onDragComplete;
    public event System.Action<Vector2> m_onDragUpdate;
    public event System.Action m_onDragCancel;


    void OnDisable()
    {
        if(!m_isInit)
        {
            return;
        }
        // Restores the scale so that an item disabled mid-drag does not stay enlarged.
        transform.localScale = m_oriScale;
    }

    public override void Init()
    {
        base.Init();
        m_oriScale = transform.localScale;
    }

    #region TK2D_Ui_Event
    public override void OnDownUIItem(tk2dUIItem tk2dUIItem)
    {
        if(!m_dragEnable)
        {
            return;
        }
        // Presses from other fingers are ignored while a drag is in progress.
        if (m_fingerId == -1)
        {
            m_dragStart = true;
            m_fingerId = tk2dUIItem.Touch.fingerId;

            if(m_scaleOnDrag)
            {
                StartCoroutine(ButtonScaleRoutine());
            }

            if (m_onDragStart != null)
                m_onDragStart();
        }
    }


    IEnumerator ButtonScaleRoutine()
    {
        m_scaleCache = m_oriScale;
        // The goal is taken from x and applied to both axes; for example, original scale 1 with
        // m_scaleSize 0.1 gives 1.1, reached in about 0.1 s at 1 unit per second.
        float goal = m_oriScale.x + m_scaleSize;

        while (true)
        {
            if (m_dragStart)
            {
                //Scale Up                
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
                //Scale Down
                m_scaleCache.x -= 1f * Time.deltaTime;
                m_scaleCache.y -= 1f * Time.deltaTime;
                transform.localScale = m_scaleCache;

                // Only x is checked; the routine snaps to the original scale and ends, so each new
                // drag starts a fresh routine from m_oriScale.
                if (transform.localScale.x < m_oriScale.x)
                {
                    transform.localScale = m_oriScale;
                    yield break;
                }
            }
            yield return null;
        }
    }
    #endregion

    void Update()
    {
        if (m_dragStart)
        {
            if (Application.isEditor)
            {
                // A held button counts as movement and a release ends the drag; in a frame where
                // neither holds, the drag simply carries on.
                if (Input.GetMouseButton(0))
                {
                    if (m_onDragUpdate != null)
                        m_onDragUpdate(Input.mousePosition);
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    if (m_onDragComplete != null)
                        m_onDragComplete(Input.mousePosition);
                    m_dragStart = false;
                    m_fingerId = -1;
                }
            }
            else
            {
                if(m_fingerId == -1)
                {
                    return;
                }
                if (Input.touchCount > 0)
                {
                    // If the tracked finger is not found this frame, the first touch is used
                    // instead.
                    Touch touch = Input.touches[0];
                    for(int i = 0 ; i < Input.touchCount ; i++)
                    {
                        if(Input.touches[i].fingerId == m_fingerId)
                        {
                            touch = Input.touches[i];
                            break;
                        }
                    }
                    // Stationary touches still report, so listeners get a position in every frame
                    // the finger stays down.
                    if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                    {
                        if (m_onDragUpdate != null)
                            m_onDragUpdate(touch.position);
                    }
                    else if (touch.phase == TouchPhase.Ended)
                    {
                        if (m_onDragComplete != null)
                            m_onDragComplete(touch.position);

                        m_dragStart = false;
                        m_fingerId = -1;

                    }
                    else if (touch.phase == TouchPhase.Canceled)
                    {
                        if (m_onDragCancel != null)
                            m_onDragCancel();

                        m_dragStart = false;
                        m_fingerId = -1;
                    }
                }
            }
        }
    }
}
