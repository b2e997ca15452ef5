/*
 * Displays one received gift as a gem sprite, a dress on the player skeleton or a pet skin on the
 * pet skeleton, with a description line. InitType hides every visual, records the one that belongs
 * to the gift type in m_targetGO and fills it in. Display then plays the spark and reveals that
 * visual and the description. InitType must run before Display, because the reveal coroutine uses
 * m_targetGO.
 */
using UnityEngine;
using System.Collections;
using Spine;
using Spine.Unity;

public class GiftItemUI : MonoBehaviour
{
    public tk2dSprite m_sprite;
    public SkeletonAnimation m_playerSpine;
    public SkeletonAnimation m_petSpine;
    public tk2dTextMesh m_descriptionTxt;
    public ParticleSystem m_sparkParticle;
    GameObject m_targetGO;

    public void SetActive(bool flag)
    {
        gameObject.SetActive(flag);
    }

    /// <summary>
    /// Types other than Gem, Dress and Pet leave m_targetGO as the previous call set it.
    /// </summary>
    void SetImageType(GiftData.GIFT_TYPE type)
    {
        switch (type)
        {
            case GiftData.GIFT_TYPE.Gem:
                m_targetGO = m_sprite.gameObject;
                break;

            case GiftData.GIFT_TYPE.Dress:
                m_targetGO = m_playerSpine.gameObject;
                break;

            case GiftData.GIFT_TYPE.Pet:
                m_targetGO = m_petSpine.gameObject;
                break;
        }
    }

    /// <summary>
    /// For gems amountData is a count, but for dresses and pets it is a skin id.
    /// </summary>
    public void InitType(GiftData.GIFT_TYPE type, int amountData)
    {
        m_sprite.gameObject.SetActive(false);
        m_playerSpine.gameObject.SetActive(false);
        m_petSpine.gameObject.SetActive(false);
        m_descriptionTxt.gameObject.SetActive(false);
        SetImageType(type);

        switch (type)
        {
            case GiftData.GIFT_TYPE.Gem:
                SetForGem(amountData);
                break;

            case GiftData.GIFT_TYPE.Dress:
                SetForDress(amountData);
                break;

            case GiftData.GIFT_TYPE.Pet:
                SetForPet(amountData);
                break;
        }
    }

    public void Display()
    {
        // The guard is needed because StartCoroutine fails on an inactive GameObject.
        if (gameObject.activeSelf)
        {
            StartCoroutine(AnimateReceiveGift());
        }
    }

    void SetForGold(int amountData)
    {
        m_sprite.SetSprite("ui_currency_01");
        m_descriptionTxt.text = string.Format("+ {0}\n{1}", amountData, Language.Get("ui_text_gold", "Game"));
    }

    void SetForGem(int amountData)
    {
        m_sprite.SetSprite("ui_currency_02");
        m_descriptionTxt.text = string.Format("+ {0}\n{1}", amountData, Language.Get("ui_text_gem", "Game"));
    }

    void SetForDress(int amountData)
    {
        // The id is looked up among Body dresses only.
        DressData dressData = AvatarSettings.Instance.GetDressById(amountData, DressData.DRESS_TYPE.Body);

        Skeleton skeleton = m_playerSpine.Skeleton;
        skeleton.SetSkin(dressData.SkinName);

        m_descriptionTxt.text = dressData.Name;
    }

    void SetForPet(int amountData)
    {
        PetSkinData petSkinData = PetSettings.Instance.GetPetSkinById(amountData);

        Skeleton skeleton = m_petSpine.Skeleton;
        skeleton.SetSkin(petSkinData.SkinName);
        // Resets the slots to the setup pose so that attachments from the previous skin do not
        // stay on the new one.
        skeleton.SetSlotsToSetupPose();

        m_descriptionTxt.text = petSkinData.Name;
    }

    IEnumerator AnimateReceiveGift()
    {
        m_sparkParticle.Play();
        // The target is hidden for 0.4 s while the spark plays. It is then shown together with the
        // description, which InitType left hidden.
        m_targetGO.SetActive(false);
        yield return new WaitForSeconds(0.4f);
        m_targetGO.SetActive(true);
        m_descriptionTxt.gameObject.SetActive(true);
    }
}
