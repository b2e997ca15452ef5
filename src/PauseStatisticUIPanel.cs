/*
 * Statistics panel of the pause menu. It fills tk2d text meshes with current-run values from the
 * creature and calculation systems and with all-time totals from the statistics manager.
 * PreparePanel fills every field in one pass. OpenPanel runs it before the base open and then
 * starts a coroutine that keeps two clocks ticking until ClosePanel stops it: time since the last
 * prestige and total playtime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class PauseStatisticUIPanel : PauseMenuPanelUI
{
    [Header("Current Panel")]
    public tk2dTextMesh totalLumiSkillText;
    public tk2dTextMesh allFlareText;
    public tk2dTextMesh redFlareText;
    public tk2dTextMesh greenFlareText;
    public tk2dTextMesh blueFlareText;
    public tk2dTextMesh stardustDropText;
    public tk2dTextMesh timeSinceLastPrestigeText;

    [Header("Overall Panel")]
	public tk2dTextMesh totalStadustText;
	public tk2dTextMesh totalTapsText;
	public tk2dTextMesh totalUmbrasExpelledText;
	public tk2dTextMesh totalBossesExpelledText;
	public tk2dTextMesh totalCritsText;
	public tk2dTextMesh furthestStageText;
	public tk2dTextMesh totalLightUpText;
	public tk2dTextMesh totalAuraText;
	public tk2dTextMesh totalChargesText;
    public tk2dTextMesh orbsCollectedText;
    public tk2dTextMesh staffsCollectedText;
    public tk2dTextMesh goldenUmbraExpelledText;
    public tk2dTextMesh playtimeText;
    public tk2dTextMesh aeroliteText;
    public tk2dTextMesh phoenixesText;

    public override void Init (PauseMenuUI _pauseUI) {
        base.Init (_pauseUI);
		m_titleTxt.text = Language.Get ("ui_popup_statistics_title");

        // Fields are filled at Init as well, so they hold values before the first OpenPanel.
        PreparePanel ();
    }

    public void OnClickOnFBShare() {
    }

    public override void OpenPanel () {
        PreparePanel ();

        base.OpenPanel ();

        // Started by name so that the StopCoroutine call with the same string in ClosePanel can
        // stop it; Unity stops by string only coroutines that were started by string.
        StartCoroutine ("UpdateDateTimeText");
    }

    public override void ClosePanel ()
    {
        // Stopped before the base close, so the clocks stop rewriting text once the panel is
        // closing.
        StopCoroutine ("UpdateDateTimeText");
        base.ClosePanel ();
    }

    public void PreparePanel () {
        totalLumiSkillText.text = NumberUtils.ToGameDisplayString(StatisticsManager.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedQueenSkillsLearned));

        // Total damage per second, followed by the final damage of each of the three creature
        // slots, all formatted by CalculationSystem.ValueToString.
        allFlareText.text = CalculationSystem.ValueToString(CreatureManager.Instance.GetTotalDps());
        redFlareText.text = CalculationSystem.ValueToString(CreatureManager.Instance.GetCreatureSlot(CREATURE_TYPE.TypeA).m_finalDamage);
        greenFlareText.text = CalculationSystem.ValueToString(CreatureManager.Instance.GetCreatureSlot(CREATURE_TYPE.TypeB).m_finalDamage);
        blueFlareText.text = CalculationSystem.ValueToString(CreatureManager.Instance.GetCreatureSlot(CREATURE_TYPE.TypeC).m_finalDamage);

        // Gold multiplier to two decimals with a trailing x, e.g. 1.5 shows as 1.50x.
        stardustDropText.text = CalculationSystem.GetGoldMultipliers().ToString("N2") + "x";

        // With no prestige yet there is no last prestige time to count from, so "-" is shown.
        if (PlayerManager.Instance.m_prestigeLevel > 0) {
            TimeSpan dt = TimeManager.Instance.ServerUtcTime - PrestigeManager.Instance.lastPrestigeTime;
            // Hours come from the floored TotalHours rather than the Hours component, so days are
            // folded in: 1 day 2 h 5 min 9 s is about 26.09 hours and shows as 26:05:09.
            timeSinceLastPrestigeText.text = string.Format ("{0}:{1}:{2}", Math.Floor (dt.TotalHours).ToString ("00"), dt.Minutes.ToString ("00"), dt.Seconds.ToString ("00"));
        } else {
            timeSinceLastPrestigeText.text = "-";
        }

        totalStadustText.text = NumberUtils.ToGameDisplayString(StatisticsManager.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedStarDust));
        totalTapsText.text = NumberUtils.ToGameDisplayString(StatisticsManager.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedClicks));
        totalUmbrasExpelledText.text = NumberUtils.ToGameDisplayString(StatisticsManager.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedMonsterKills));
        totalBossesExpelledText.text = NumberUtils.ToGameDisplayString(StatisticsManager.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedBossKills));
        totalCritsText.text = NumberUtils.ToGameDisplayString(StatisticsManager.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedCriticals));
        // Furthest stage and prestige count use N0, a whole number with group separators, instead
        // of the game's display format.
        furthestStageText.text = StatisticsManager.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.HighestDistanceReached).ToString("N0");
        totalLightUpText.text = StatisticsManager.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedPrestiges).ToString("N0");
        totalAuraText.text = NumberUtils.ToGameDisplayString(StatisticsManager.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedPassiveSkillsLearned));
        totalChargesText.text = NumberUtils.ToGameDisplayString(StatisticsManager.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedChargeTimes));
        orbsCollectedText.text = NumberUtils.ToGameDisplayString(StatisticsManager.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedOrbs));
        staffsCollectedText.text = NumberUtils.ToGameDisplayString(StatisticsManager.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedStaffs));
        goldenUmbraExpelledText.text = NumberUtils.ToGameDisplayString(StatisticsManager.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedGoldenMonstersKilled));

        // Playtime is the time since this session's start plus the stored total from earlier play,
        // shown in the same hours:minutes:seconds form.
        TimeSpan dtPlay = TimeManager.Instance.ServerUtcTime - PlayerManager.Instance.m_gameStartTime + PlayerManager.Instance.m_totalPlayTime;
        playtimeText.text = string.Format("{0}:{1}:{2}", Math.Floor(dtPlay.TotalHours).ToString("00"), dtPlay.Minutes.ToString("00"), dtPlay.Seconds.ToString("00"));

        aeroliteText.text = NumberUtils.ToGameDisplayString(StatisticsManager.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedAerolite));
        phoenixesText.text = NumberUtils.ToGameDisplayString(StatisticsManager.Instance.GetStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedPheonixActivated));
    }

    /// <summary>
    /// Loops until stopped and rewrites both clocks every half second, so the seconds shown lag by
    /// at most that. The prestige clock is left as "-" while the player has not prestiged.
    /// </summary>
    private IEnumerator UpdateDateTimeText () {
        TimeSpan dtPlay = TimeManager.Instance.ServerUtcTime - PlayerManager.Instance.m_gameStartTime;
        TimeSpan dt = TimeManager.Instance.ServerUtcTime - PrestigeManager.Instance.lastPrestigeTime;
        while (true) {
            if (PlayerManager.Instance.m_prestigeLevel > 0) {
                dt = TimeManager.Instance.ServerUtcTime - PrestigeManager.Instance.lastPrestigeTime;
                timeSinceLastPrestigeText.text = string.Format ("{0}:{1}:{2}", Math.Floor (dt.TotalHours).ToString ("00"), dt.Minutes.ToString ("00"), dt.Seconds.ToString ("00"));
            }

            dtPlay = TimeManager.Instance.ServerUtcTime - PlayerManager.Instance.m_gameStartTime + PlayerManager.Instance.m_totalPlayTime;
            playtimeText.text = string.Format("{0}:{1}:{2}", Math.Floor(dtPlay.TotalHours).ToString("00"), dtPlay.Minutes.ToString("00"), dtPlay.Seconds.ToString("00"));

            yield return new WaitForSeconds (0.5f);
        }
    }
}
