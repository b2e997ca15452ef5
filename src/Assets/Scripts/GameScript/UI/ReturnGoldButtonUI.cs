/*
 * Side button that slides in from the right and opens the offline gold popup. Init records the
 * on-screen position and computes a point 1.274 units to the right. It then parks the button there
 * and hides it. Animate slides the button in and enables its collider only when the move ends.
 * Sliding out disables the collider first and hides the button once it is offscreen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ReturnGoldButtonUI : ButtonBase
{
    private Vector3 m_oriPosition;
    private Vector3 m_offscreenPosition;

	public override void Init()
    {
        base.Init();

        m_oriPosition = transform.position;
        // The offscreen point differs only in x, and only x is ever tweened.
        m_offscreenPosition = m_oriPosition + Vector3.right * 1.274f;
        transform.SetPositionX( m_offscreenPosition.x );

        gameObject.SetActive( false );
    }

    public void SetActive( bool flag )
    {
        gameObject.SetActive( flag );
    }

    void EnableCollider( bool flag )
    {
        m_boxCollider.enabled = flag;
    }

    void Animate( bool flag )
    {
        float time = 0.5f;

        if ( flag == true )
        {
            gameObject.SetActive( true );
            // Finishing any running slide first means a reversed slide starts from a settled
            // position, not from mid-tween.
            transform.DOComplete();

            
            transform.DOMoveX( m_oriPosition.x, time ).OnComplete(delegate 
            {
                EnableCollider( true );
            } );
        }
        else
        {
            // The collider is turned off before the slide out, so the button can't be tapped while
            // it leaves.
            EnableCollider( false );
            transform.DOComplete();


            transform.DOMoveX( m_offscreenPosition.x, time ).OnComplete(delegate
            {
                gameObject.SetActive( false );
            } );
        }
    }

    public void OnClick()
    {
        // Chooses which popup variant to open from the player's offline progression flag.
        ReturnGoldUI.UIType type = ManagerBase<PlayerManager>.Instance.IsTriggerOfflineProgression ? 
                                        ReturnGoldUI.UIType.OfflineProgression :
                                        ReturnGoldUI.UIType.OfflineGold;

        ManagerBase<StageManagerUI>.Instance.DisplayReturnGold( type, StageManagerUI.POP_STYLE.Stack );
    }
}
