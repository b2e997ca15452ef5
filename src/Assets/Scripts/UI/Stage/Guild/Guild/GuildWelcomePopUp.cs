/*
 * Shows the guild welcome reward of light seeds. Opening plays a sound, shows itself and fills in
 * the amount and a role-based description. Collecting asks the guild manager to claim the reward,
 * and only in its callback credits the seeds, animates particles toward the guild page's seed
 * counter, reports analytics, saves and closes.
 */
using UnityEngine;

public class GuildWelcomePopUp : PopUpBase {
    public tk2dTextMesh m_quantityTxt;
    public tk2dTextMesh m_descriptionTxt;
    public ButtonBase m_collectButton;

    public override void Init() {
        m_collectButton.Init();
        gameObject.SetActive(false);
    }

    public override void Open() {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);

        PopulateInfo();
    }

    public override void Focus() {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Always reports the close as accepted.
    /// </summary>
    public override bool Close() {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        gameObject.SetActive(false);
        return true;
    }

    private void PopulateInfo() {
        m_quantityTxt.text = ManagerBase<GuildManager>.Instance.WelcomeLightSeed.ToString();
        GuildMember myMember = ManagerBase<GuildManager>.Instance.MyMember;
        if (myMember.m_positionType == GuildMember.POSITION_TYPE.Leader) {
            m_descriptionTxt.text = Language.Get("guild_joinnewguild_prompt_leaderdesc", "Guild");
        } else if(myMember.m_positionType == GuildMember.POSITION_TYPE.NormalMember) {
            m_descriptionTxt.text = Language.Get("guild_joinnewguild_prompt_memberdesc", "Guild");
        }

    }

    public void OnClickCollect() {
        // Every step below waits for the claim's callback, so nothing is credited, saved or closed
        // unless the guild manager invokes it.
        ManagerBase<GuildManager>.Instance.ClaimWelcomeLightSeed(() => {
            ManagerBase<GuildManager>.Instance.AddLightSeed(ManagerBase<GuildManager>.Instance.WelcomeLightSeed, false);
            ManagerBase<GuildManager>.Instance.SpawnLightSeedParticle(ManagerBase<GuildManager>.Instance.WelcomeLightSeed, 
                10,
                gameObject.transform.position,
                ManagerBase<StageManagerUI>.Instance.m_guildMainUI.m_guildDefaultPage.m_lightSeedTxtPivot);

            ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic(ResourceFlowType.Source, 
                    ResourceCurrency.LightSeed, 
                    ManagerBase<GuildManager>.Instance.WelcomeLightSeed, 
                    "Guild", 
                    "WelcomeReward");

            // Saving comes after the seeds are added, so the saved state includes them.
            SaveSystem.SaveGame(true);

            ManagerBase<StageManagerUI>.Instance.ClosePopUp();
        });
    }
}
