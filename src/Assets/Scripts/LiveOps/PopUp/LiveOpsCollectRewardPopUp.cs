/*
 * Shows the reward a player earned in the token hunt and claims it. Setup stores the reward, and
 * Open fills in the rank and reward amounts, lays the shown rewards out in a centred row and fires
 * the particles one after another. CollectReward closes every pop-up and asks LiveOpsTokenHunt to
 * claim the reward. On success the callback grants the lightstone, staff, materials and light seed
 * through the chest and guild managers, shows the result pop-up and saves. On failure it shows an
 * error pop-up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LiveOpsCollectRewardPopUp : PopUpBase
{
    [SerializeField] private tk2dSprite m_rankIcon;
    [SerializeField] private tk2dTextMesh m_rankTxt;

    [SerializeField] private ButtonBase m_collectBtn;

    [SerializeField] private LiveOpsRankingRewardUI m_staffReward;
    [SerializeField] private LiveOpsRankingRewardUI m_lightstoneReward;
    [SerializeField] private LiveOpsRankingRewardUI m_commonMatReward;
    [SerializeField] private LiveOpsRankingRewardUI m_rareMatReward;
    [SerializeField] private LiveOpsRankingRewardUI m_lightSeedReward;

    [SerializeField] ParticleSystem[] m_particles;
    /// <summary>
    /// Set by Setup and read by UpdateInfo, so Setup has to run before Open. After a successful
    /// claim it is replaced by the manager's result reward.
    /// </summary>
    TokenHuntRewardItem reward;
    /// <summary>
    /// Horizontal distance in local units between the centres of neighbouring reward icons.
    /// </summary>
    float rewardXGap = 0.8f;

    /// <summary>
    /// Transforms of the reward icons with a positive amount, in display order. UpdateInfo refills
    /// it each time it runs.
    /// </summary>
    List<Transform> enableRewards = new List<Transform>();

    public override void Init()
    {
        m_collectBtn.Init();

        gameObject.SetActive(false);
    }

    public override void Open()
    {
        gameObject.SetActive(true);

        UpdateInfo();
        PlayEffects();
    }

    public override void Focus()
    {

    }

    public override bool Close()
    {
        gameObject.SetActive(false);

        return true;
    }

    #region Button Function
    public void Setup(TokenHuntRewardItem reward)
    {
        this.reward = reward;
    }

    public void CollectReward()
    {
        // Every pop-up, this one included, is closed before the claim request is sent, so the
        // callback has no pop-up of this kind open.
        ManagerBase<StageManagerUI>.Instance.CloseAllPopUp();

        ManagerBase<LiveOpsTokenHunt>.Instance.ClaimTokenHuntReward(OnClaimTokenHuntReward);
    }

    void OnClaimTokenHuntReward(bool success)
    {
        if (success)
        {
            // The granted amounts come from the manager's completed result, not from the reward
            // passed to Setup.
            reward = ManagerBase<LiveOpsTokenHunt>.Instance.CompleteTokenHuntResultReward;

            ManagerBase<StageManagerUI>.Instance.m_liveOpsButtonUI.ActivateReminder(false);

            // Staff and lightstone are paid out through the chest purchase path, using a
            // ChestShopItem that holds only those two quantities.
            var chestShopData = new ChestShopItem();

            chestShopData.m_orbQuantity = reward.m_lightstone;
            chestShopData.m_staffQuantity = reward.m_staff;

            var chestResult = ManagerBase<ChestManager>.Instance.PurchaseChest(chestShopData);

            // Materials are rolled at random per rarity, with the count taken from the reward, and
            // the rolled results are passed on to the result pop-up.
            GuildPurchasedMaterial[] commonMatResults = ManagerBase<GuildManager>.Instance.GetRandomMaterial(MaterialData.RARITY.Normal, reward.m_commonMat);
            GuildPurchasedMaterial[] rareMatResults = ManagerBase<GuildManager>.Instance.GetRandomMaterial(MaterialData.RARITY.Rare, reward.m_rareMat);
            ManagerBase<GuildManager>.Instance.AddLightSeed(reward.m_lightseed, true);

            ManagerBase<StageManagerUI>.Instance.DisplayLiveOpsDiscoverChestPopUp(chestResult, commonMatResults, rareMatResults, reward.m_lightseed, StageManagerUI.POP_STYLE.Stack, null);

            // The live-ops button is hidden only once the event is no longer active.
            if (!ManagerBase<LiveOpsTokenHunt>.Instance.IsActive)
            {
                ManagerBase<StageManagerUI>.Instance.DisplayLiveOpsButtonUI(false, false);
            }

            SaveSystem.SaveGame(true);
        }
        else
        {
            ManagerBase<StageManagerUI>.Instance.DisplayLiveOpsErrorPopUp(LiveOpsTokenHunt.ERROR_TYPE.ClaimRewardFail, StageManagerUI.POP_STYLE.Stack);
        }
    }
    #endregion

    void UpdateInfo()
    {
        m_rankIcon.SetSprite(reward.RankSpriteName);
        m_rankTxt.text = reward.RankName;

        m_staffReward.Setup(reward.m_staff);
        m_lightstoneReward.Setup(reward.m_lightstone);
        m_commonMatReward.Setup(reward.m_commonMat);
        m_rareMatReward.Setup(reward.m_rareMat);
        m_lightSeedReward.Setup(reward.m_lightseed);

        // Cleared first so that icons from an earlier Open are not laid out again.
        enableRewards.Clear();

        DisableGOIfEmptyReward(m_staffReward.gameObject, reward.m_staff);
        DisableGOIfEmptyReward(m_lightstoneReward.gameObject, reward.m_lightstone);
        DisableGOIfEmptyReward(m_commonMatReward.gameObject, reward.m_commonMat);
        DisableGOIfEmptyReward(m_rareMatReward.gameObject, reward.m_rareMat);
        DisableGOIfEmptyReward(m_lightSeedReward.gameObject, reward.m_lightseed);

        var startPosition = Vector3.zero;

        for (int i = 0; i < enableRewards.Count; i++)
        {
            if (i == 0)
            {
                // Centres the row on x = 0. For example, with three shown rewards and a gap of
                // 0.8, startX = -0.8, which gives x = -0.8, 0 and 0.8. The y and z of the first
                // icon are used for all of them.
                var startX = -rewardXGap * (enableRewards.Count - 1) / 2;
                startPosition = new Vector3(startX, enableRewards[i].localPosition.y, enableRewards[i].localPosition.z);
            }

            var dest = new Vector3(startPosition.x + i * rewardXGap, startPosition.y, startPosition.z);
            enableRewards[i].localPosition = dest;
        }
    }

    #region Particles
    /// <summary>
    /// Each particle system starts 0.1 s after the one before it, so four systems start at 0, 0.1,
    /// 0.2 and 0.3 s. Each start also plays a burst sound.
    /// </summary>
    void PlayEffects()
    {
        var delay = 0.0f;
        for (int i = 0; i < m_particles.Length; i++)
        {
            StartCoroutine(PlayParticleCoroutine(m_particles[i], delay));
            delay += 0.1f;
        }
    }

    IEnumerator PlayParticleCoroutine(ParticleSystem particle, float delay)
    {
        yield return new WaitForSeconds(delay);
        particle.Play();
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CNY_ROCKET_BURST, 0);
    }
    #endregion

    /// <summary>
    /// Shows the icon only when its amount is above zero and adds shown icons to enableRewards for
    /// layout. Returns true when the icon was hidden.
    /// </summary>
    bool DisableGOIfEmptyReward(GameObject go, int rewardCount)
    {
        var active = rewardCount > 0;
        go.SetActive(active);

        if (active)
            enableRewards.Add(go.transform);

        return !active;
    }
}
