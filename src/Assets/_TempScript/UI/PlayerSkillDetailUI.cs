/*
 * Shows the player skill panel: the name, the creature level, the average damage, the auto-damage
 * bonus, up to four prestige bonus slots and a progress bar toward the next aura level. Init must
 * run first and once: it records the full width of the fill bar, builds the four bonus panels and
 * fills them. Open then refreshes the texts and the bar. Each bonus panel calls back into
 * OpenBlessingStatPopUp, which hides itself after three seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerSkillDetailUI : PopUpBase
{
    public UnityEngine.UI.Text m_nameTxt;
    public tk2dTextMesh m_levelTxt;
 
    public tk2dTextMesh m_queenFPSToDmgTxt;
    public tk2dTextMesh m_averageDmgTxt;
    public tk2dTextMesh m_desc;
    public Transform m_buffHolder;
    public tk2dTextMesh m_noBuffText;

    /// <summary>
    /// The template itself serves as the first panel; Init clones it three times.
    /// </summary>
    public PlayerSkillDetailBuffItemUI m_buffPanelTemplate;
    public float m_xBuffGap;
    List<PlayerSkillDetailBuffItemUI> m_buffPanelList = new List<PlayerSkillDetailBuffItemUI>();

    [Header("Blessing stat pop up")]
    public GameObject m_blessingStatPopUp;
    public tk2dSprite m_statIcon1;
    public tk2dTextMesh m_statName1;
    public tk2dTextMesh m_statValue1;
    MeshRenderer m_statNameMesh;

    [Header("Aura panel")]
    public GameObject m_auraFillGroup;
    public GameObject m_maxGroup;
    public tk2dTextMesh m_nextLvlTxt;
    public tk2dSlicedSprite m_nextAuraFillSprite;
    /// <summary>
    /// Full width of the fill bar, captured in Init before any resize, so that UpdateProgressBar
    /// can scale against it.
    /// </summary>
    float m_maxFillBar = 0;

    public override void Init()
    {
        m_maxFillBar = m_nextAuraFillSprite.dimensions.x;

        this.gameObject.SetActive(false);
        m_desc.text = Language.Get("playergirl_desc", "PlayerCreatures");

        for (int i = 0; i < 4; i++)
        {
            if(i==0)
            {
                m_buffPanelList.Add(m_buffPanelTemplate);
            }
            else
            {
                GameObject buff = GameObject.Instantiate(m_buffPanelTemplate.gameObject) as GameObject;
                buff.transform.SetParent(m_buffHolder);
                buff.transform.localScale = Vector3.one;
                // Each clone sits m_xBuffGap times its index to the right of the template; with a
                // gap of 0.5, panel 3 lands 1.5 units right.
                buff.transform.position = m_buffPanelTemplate.transform.position + Vector3.right * (m_xBuffGap * i);
                m_buffPanelList.Add(buff.GetComponent<PlayerSkillDetailBuffItemUI>());
            }

            m_buffPanelList[i].gameObject.SetActive(false);
        }

        RefreshBuffPanel();
    }

    public override void Open()
    {
        OpenPlayerSkillDetail();
    }

    public override void Focus()
    {
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        this.gameObject.SetActive(false);
        return true;
    }

    //Close button
    public void ClosePlayerSkillDetail()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    void OpenPlayerSkillDetail()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        this.gameObject.SetActive(true);
        m_nameTxt.text = ManagerBase<PlayerManager>.Instance.m_name;
  
        m_levelTxt.text = "Lv." + ManagerBase<CreatureManager>.Instance.GetCreatureLevel();

        m_averageDmgTxt.text = CalculationSystem.ValueToString(ManagerBase<CreatureManager>.Instance.m_averageDamage);
       
        m_queenFPSToDmgTxt.text = CalculationSystem.GetStatAllPlayerCreatureBonusFromAutoDamage().ToString("0.0")+"%";

        m_blessingStatPopUp.SetActive(false);

        UpdateProgressBar();
    }

    public void PrestigeReset()
    {
        
    }



    public void RefreshBuffPanel()
    {

        if(ManagerBase<PrestigeManager>.Instance.HavePrestigeBonus())
        {
            m_noBuffText.gameObject.SetActive(false);
            // Keys 0 to 3 are checked in order. Present bonuses fill panels from the left
            // (xBuffIndex), and missing keys hide panels counting down from the right end
            // (buffAt). For example, with keys 0 and 2 present, panels 0 and 1 show and panels 3
            // and 2 stay hidden. Because hits plus misses never exceed four, buffAt never reaches
            // a panel that was already shown. This relies on the list holding four panels from
            // Init.
            int buffAt = m_buffPanelList.Count;
            int xBuffIndex = 0;
        
            for (int i = 0; i < 4; i++)
            {
                m_buffPanelList[i].gameObject.SetActive(false);

                if (ManagerBase<PrestigeManager>.Instance.GetPrestigeBonusDataList().ContainsKey(i))
                {
                    m_buffPanelList[xBuffIndex].gameObject.SetActive(true);
                    m_buffPanelList[xBuffIndex].Init(ManagerBase<PrestigeManager>.Instance.GetPrestigeBonusDataList()[i], this);
                    xBuffIndex += 1;
                }
                else
                {
                    buffAt -= 1;
                    m_buffPanelList[buffAt].gameObject.SetActive(false);
                }
            }
        }
        else
        {
            m_noBuffText.gameObject.SetActive(true);
        }
    }

    public void OpenBlessingStatPopUp(PrestigeBonusData data, Vector3 position)
    {
        m_blessingStatPopUp.SetActive(true);
        // Only x and y are moved, so the popup keeps its own depth.
        m_blessingStatPopUp.transform.SetPositionXY(position.x, position.y);

        m_statIcon1.SetSprite(Stat.GetIconType(data.prestigeStatType));
        
        m_statName1.text = data.ShortDescription;
        m_statValue1.text = data.GetAmountFormat + "";


        // Restarts the three-second auto-close, so a second tap does not get hidden early by the
        // first tap's timer.
        StopAllCoroutines();
        StartCoroutine(ClosePopUp());
    }

    IEnumerator ClosePopUp()
    {
        yield return new WaitForSeconds(3f);
        m_blessingStatPopUp.SetActive(false);
    }

    void UpdateProgressBar()
    {
        int currCreatureLvl = ManagerBase<CreatureManager>.Instance.GetCreatureLevel();
        int currSkillIndex = CreatureSettings.Instance.GetSkillLevel(currCreatureLvl);

        // Past the last skill entry, the bar is replaced by the max-level group.
        if (currSkillIndex >= CreatureSettings.Instance.m_playerSkills.Length)
        {
            m_auraFillGroup.gameObject.SetActive(false);
            m_maxGroup.gameObject.SetActive(true);
            
        }
        else
        {
            // The bar spans from the current skill's level requirement (0 before the first skill)
            // to the next skill's requirement.
            int auraLvlStart = 0;
            int auraLvlGoal = CreatureSettings.Instance.GetPlayerSkillData((currSkillIndex + 1)).m_levelReq;
            if (currSkillIndex > 0)
            {
                auraLvlStart = CreatureSettings.Instance.GetPlayerSkillData((currSkillIndex)).m_levelReq;
            }

            m_nextLvlTxt.text = string.Format(Language.Get("ui_textformat_auranextlvl", "Game"), auraLvlGoal, FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.StatBuffToffie), FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.StatBuffGreen), FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.Default));


            int levelDifference = auraLvlGoal - auraLvlStart;

            // Levels gained within the span: the span minus the levels still missing, clamped to
            // the span. For example, start 10, goal 20 and level 15 gives a span of 10, 5 levels
            // missing, 5 gained and a fill of half of m_maxFillBar.
            int lvlDiff = (levelDifference - Mathf.Clamp((auraLvlGoal - (ManagerBase<CreatureManager>.Instance.GetCreatureLevel())), 0, levelDifference));

            float fillRate = ((float)lvlDiff / (float)levelDifference) * m_maxFillBar;

            m_nextAuraFillSprite.SetDimensionX(fillRate);
        }

    }
}
