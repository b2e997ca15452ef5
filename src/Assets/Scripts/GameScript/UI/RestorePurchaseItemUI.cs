/*
 * List entry for restoring purchases. Init picks the entry's background sprite by colorId and
 * fills the localized title and description. The restore button plays a sound and asks ShopManager
 * to restore purchases.
 */
using UnityEngine;

public class RestorePurchaseItemUI : MonoBehaviour
{
    public tk2dSpriteData[] m_bgSpriteDatas;
    public tk2dSlicedSprite m_bgSprite;
    public tk2dTextMesh m_title;
    public tk2dTextMesh m_description;
    public CommonButton m_restoreButton;

    public void Init( int colorId )
    {
        m_restoreButton.Init();

        // colorId must be a valid index into m_bgSpriteDatas, which the inspector sets up.
        m_bgSprite.SetSprite( m_bgSpriteDatas[ (int)colorId ].SpriteName );

        UpdateMainContent();
        UpdateButtonContent();
    }

    public void UpdateMainContent()
    {
        m_title.text        = Language.Get( "ui_text_restorepurchases" );
        m_description.text  = Language.Get( "ui_text_restorepurchases_desc" );
    }

    public void UpdateButtonContent()
    {
    }

    public void OnClickRestore()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX( AudioDefination.PURCHASE_PREMIUM_ITEM );
        ManagerBase< ShopManager >.Instance.RestorePurchase();
    }
}
