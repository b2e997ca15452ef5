/*
 * Gem detail panel that Init hides, that OpenGemDetailUI shows and refreshes, and that its close
 * button hides again after playing the close sound. It holds sprite and text references for the
 * gem's icon, name, level, bonuses and flavor text.
 */
using DG.Tweening;
using UnityEngine;

public class GemDetailUI : MonoBehaviour
{
    [Header("Sprite Components")]
    public tk2dSprite m_gemIconImage;

    [Header("Text Components")]
    public tk2dTextMesh m_nameText;

    public tk2dTextMesh m_levelText;

    public tk2dTextMesh m_staffBonusText;

    public tk2dTextMesh m_anotherStaffBonusText;

    public tk2dTextMesh m_slotBonus1Text;

    public tk2dTextMesh m_slotBonus2Text;

    public tk2dTextMesh m_flavorText;

    public void Init()
    {
        gameObject.SetActive(false);
    }

    public void OpenGemDetailUI()
    {
        gameObject.SetActive(true);
        RefreshGemDetailPanel();
    }

    #region BUTTON_FUNCTION

    public void OnClickClose()
    {
        AudioManager.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        gameObject.SetActive(false);
    }

    #endregion

    private void RefreshGemDetailPanel()
    {
    }
}
