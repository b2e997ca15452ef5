/*
 * Shows the daily reward overlay. Open resets everything and runs a timed sequence that reveals
 * either a chest panel or an energy or diamond panel, then the matching buttons. Collect claims
 * the reward without the bonus. A successful video ad first counts the shown amount up to double,
 * then claims with the bonus flag. Callers then pass the result to one of the SetUpRewardFrame
 * overloads, which fill pooled item slots and scale the frame in. The close click works only after
 * that frame animation ends, and a diamond reward's currency particles wait for that click.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
public class DailyRewardUI : OverlayBase
{
    public GameObject m_victoryText;
    public ParticleSystem m_particle;
    /// <summary>
    /// Gates OnClick. Open sets it false, and only ShowRewardFrame sets it true after its
    /// half-second scale-in, so taps during the earlier animations cannot close the overlay.
    /// </summary>
    bool m_readyForInput;

    [Header("Sprite Data")]
    public tk2dSpriteData m_diamondSprite;
    

    [Header("Chest Rewards Panels")]
	public GameObject m_chestRewardPanel;
	public tk2dSprite m_chestRewardSpriteIcon;
	public tk2dTextMesh m_chestRewardText;
	public GameObject m_chestCollectButton;

	[Header("Other Rewards Panel")]
	public GameObject m_otherRewardPanel;
	public tk2dSprite m_otherRewardSpriteIcon;
	public tk2dTextMesh m_otherRewardText;
	public GameObject m_collectButton;
    public GameObject m_watchAdButton;
    
	[Header("Reward Frame")]
	public GameObject m_rewardPanelObject;
	public GameObject m_rewardFrame;
    public DailyRewardItemUI m_rewardItemSample;
    /// <summary>
    /// Pool of reward slots made of the scene sample plus the copies made in Init; they are reused
    /// on every open rather than created per reward.
    /// </summary>
    List<DailyRewardItemUI> m_rewardItemList = new List<DailyRewardItemUI>(); 
    
    /// <summary>
    /// Only the diamond overload of SetUpRewardFrame sets this, and OnClick runs it at most once;
    /// Open clears it so an earlier diamond effect cannot fire for a later reward.
    /// </summary>
    Callback closePanelCallback;
    public override void Init()
    {
	    m_collectButton.GetComponent<ButtonBase>().Init();
	    m_watchAdButton.GetComponent<ButtonBase>().Init();
		m_chestCollectButton.GetComponent<ButtonBase>().Init();

		gameObject.SetActive(false);
        m_victoryText.SetActive(false);
        
		m_chestRewardPanel.SetActive(false);
		m_otherRewardPanel.SetActive(false);
		m_rewardPanelObject.SetActive(false);

        // The loop body runs once (i = 1 only), so the pool holds two slots, and SetUpRewardFrame
        // with orbs needs orbs.Count of at most two.
        m_rewardItemList.Add(m_rewardItemSample);
        for (int i = 1; i < 2; i++)
        {
            GameObject go = Instantiate(m_rewardItemSample.gameObject);
            go.transform.SetParent(m_rewardFrame.transform);
            // Copies go under the frame with zero position and unit scale; their spacing is set
            // later by UIHelper.AlignSpritesHorizontally.
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            m_rewardItemList.Add(go.GetComponent<DailyRewardItemUI>());
        }
        TurnOffAllCurrentObjects();
        m_particle.Stop();

    }

    public override void Open()
    {
        m_collectButton.SetActive(false);
        m_watchAdButton.SetActive(false);
        m_chestCollectButton.SetActive(false);
        // Buttons and input start off, and OpenAnimation turns on the buttons that fit the reward
        // after its delays.
        m_readyForInput = false;

        TurnOffAllCurrentObjects();
        gameObject.SetActive(true);
        m_victoryText.SetActive(false);

    	m_chestRewardPanel.SetActive(false);
		m_otherRewardPanel.SetActive(false);
		m_rewardPanelObject.SetActive(false);

        // The sequence shows the victory text for 1.5 s, then the reward panel, and 0.5 s later
        // the buttons.
        StartCoroutine(OpenAnimation());

        closePanelCallback = null;
    }

    public override void Close()
    {
        gameObject.SetActive(false);
    }

    public void CollectRewards()
    {
        AudioManager.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        CollectReward(false);
    }

    void CollectReward(bool withBonus)
    {
        DailyMonsterManager.Instance.ClaimReward(withBonus);
    }

    public void SetUpRewardFrame(List<Orb> orbs)
    {
        // Only the first orbs.Count slots are filled and aligned: one orb uses slot 0, two orbs
        // use both. Any other slot stays hidden from TurnOffAllCurrentObjects.
        Transform[] t = new Transform[orbs.Count];

        for (int i = 0; i < orbs.Count; ++i)
        {
            t[i] = m_rewardItemList[i].transform;
            m_rewardItemList[i].SetData(orbs[i].m_data.m_icon, 1); // just use 1 count for now
            m_rewardItemList[i].gameObject.SetActive(true);
            m_rewardItemList[i].m_spriteIcon.scale = Vector3.one;
        }

        UIHelper.AlignSpritesHorizontally(t, orbs.Count);
        
        StartCoroutine(ShowRewardFrame());
    }

    public void SetUpRewardFrame(int diamondCount)
    {
        m_rewardItemList[0].SetData(m_diamondSprite, diamondCount);
        m_rewardItemList[0].gameObject.SetActive(true);
        // The diamond reward uses a single slot at half icon scale, centred at the origin instead
        // of aligned like orb slots.
        m_rewardItemList[0].m_spriteIcon.scale = Vector3.one*0.5f;
        m_rewardItemList[0].transform.localPosition = Vector3.zero;

        closePanelCallback = delegate
        {
            // The particles start 450 units back along z from the menu panel, and the 15 and
            // diamondCount are passed to CurrencyManager as given.
            Vector3 offset = Vector3.zero + (Vector3.back * 450);
            CurrencyManager.Instance.CreatePearlParticle(15, diamondCount, offset,
                                                    StageManagerUI.Instance.m_menuUI.m_panelTransform,true);
        };

        StartCoroutine(ShowRewardFrame());
    }

    public void WatchAdsForExtraRewards()
    {
        AudioManager.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        // The ad result comes back through SuccessfulAdView. A failed view changes nothing, so the
        // Collect and Watch Ad buttons stay visible.
        if(AdManager.Instance.ShowVideoAds(VideoAdsLocation.DAILY_MONSTER, SuccessfulAdView))
        {
        }

	}

    void SuccessfulAdView(bool success)
    {
        if(success)
        {
            StartCoroutine(DisplayNewLoot());
        }
        else
        {
        }
    }

    public void ClosePanel()
    {
        StageManagerUI.Instance.CloseOverlay(this);
    }

    IEnumerator OpenAnimation()
    {
        m_victoryText.SetActive(true);

        yield return new WaitForSeconds(1.5f);
        
        m_victoryText.SetActive(false);

		m_particle.Play();
        // The reward type picks the panel. A type other than CHEST, ENERGY or DIAMONDS shows no
        // panel and no buttons.
        DailyMonsterReward tReward = DailyMonsterManager.Instance.GetDailyReward();
        if(tReward.rewardType == DailyMonsterRewardType.CHEST)
        {
        	m_chestRewardPanel.SetActive(true);
        }
        else if(tReward.rewardType == DailyMonsterRewardType.ENERGY || tReward.rewardType == DailyMonsterRewardType.DIAMONDS)
        {
        	m_otherRewardPanel.SetActive(true);
            // The label is a localized name plus " x" and the amount, e.g. "<name> x50" for 50.
            string prefix = (tReward.rewardType == DailyMonsterRewardType.ENERGY) ? Language.Get("ui_tab_lightstone")+" x" : Language.Get("ui_text_shop_diamondtab")+" x";
            
        	m_otherRewardText.text = prefix + tReward.rewardAmount.ToString();
        	m_otherRewardSpriteIcon.SetSprite(DailyMonsterManager.Instance.GetIconForReward(tReward.rewardType));
        }

        yield return new WaitForSeconds(0.5f);
		if(tReward.rewardType == DailyMonsterRewardType.CHEST)
        {
        	m_chestCollectButton.SetActive(true);
        }
        else if (tReward.rewardType == DailyMonsterRewardType.ENERGY || tReward.rewardType == DailyMonsterRewardType.DIAMONDS)
        {
        	m_collectButton.SetActive(true);
            m_watchAdButton.SetActive(true);
		}
	}

    //not possible for chest to get ad reward
    IEnumerator DisplayNewLoot()
    {
        // Both buttons hide before the count-up, so neither the bonus nor a plain collect can be
        // started again while it runs.
        m_collectButton.SetActive(false);
        m_watchAdButton.SetActive(false);

        DailyMonsterReward tReward = DailyMonsterManager.Instance.GetDailyReward();
        if (tReward.rewardType == DailyMonsterRewardType.ENERGY || tReward.rewardType == DailyMonsterRewardType.DIAMONDS)
        {
            m_otherRewardPanel.SetActive(true);
            int initialAmount = tReward.rewardAmount;
            int targetAmount = tReward.rewardAmount * 2;
            int curAmount = initialAmount;
            string rewardName = tReward.rewardType == DailyMonsterRewardType.ENERGY ? Language.Get("ui_tab_lightstone") + " x" : Language.Get("ui_text_shop_diamondtab") + " x";

            if (tReward.rewardType == DailyMonsterRewardType.DIAMONDS)
            {
                float curLerp = 0;
                // curLerp grows by frame time, so the count-up lasts about one second. With 50
                // diamonds the label reads about 75 halfway, and Mathf.Lerp clamps t at 1, so it
                // ends on 100.
                while (curLerp < 1)
                {
                    curLerp += Time.deltaTime;
                    curAmount = (int)Mathf.Lerp(initialAmount, targetAmount, curLerp);
                    m_otherRewardText.text = rewardName + curAmount.ToString();
                    yield return null;
                }
            }
            else
            {
                // Energy skips the animation and jumps straight to the doubled amount.
                curAmount = targetAmount;
            }
            m_otherRewardText.text = rewardName + curAmount.ToString();
            m_otherRewardSpriteIcon.SetSprite(DailyMonsterManager.Instance.GetIconForReward(tReward.rewardType));
        }
        yield return new WaitForSeconds(0.25f);

        // The doubled figure above is only display; the claim itself just passes true.
        CollectReward(true);
    }

    public void OnClick()
    {
        if (!m_readyForInput)
        {
            return;
        }

        // Fires the deferred diamond particles once, then clears the callback so a repeated click
        // cannot replay them.
        if (closePanelCallback != null)
        {
            closePanelCallback();
            closePanelCallback = null;
        }

        StageManagerUI.Instance.CloseOverlay(this);
    }

    IEnumerator ShowRewardFrame()
    {
        // Stops the opening particles and hides both reward panels so the frame takes their place.
        m_particle.Stop();

		m_otherRewardPanel.SetActive(false);
		m_chestRewardPanel.SetActive(false);

        // The frame starts at zero scale and eases to full size over 0.5 s with a slight overshoot
        // (OutBack). The wait below matches that duration before input unlocks.
        m_rewardFrame.transform.localScale = Vector3.zero;
		m_rewardPanelObject.SetActive(true);

		m_rewardFrame.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);

        yield return new WaitForSeconds(0.5f);

        m_readyForInput = true;
    }
    
    void TurnOffAllCurrentObjects()
    {
        for (int i = 0; i < m_rewardItemList.Count; ++i)
        {
            m_rewardItemList[i].gameObject.SetActive(false);
        }
    }
}
