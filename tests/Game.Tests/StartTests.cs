using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void ANewPlayerIsLedByTheTutorialToTheFirstUmbra()
    {
        Play.Start(Play.NewSave());

        Assert.Equal("tutorial_prefix_firstfairy1", ManagerBase<TutorialManager>.Instance.m_tutorialPopUp.m_dialogTxt.text);
        Assert.True(ManagerBase<MonsterManager>.Instance.CurrentMonster != null);

        Play.FirstFairyIntroduction();
        Engine.Run(2f);

        Assert.Equal("tutorial_prefix_firstumbra1", ManagerBase<TutorialManager>.Instance.m_tutorialPopUp.m_dialogTxt.text);
        Assert.True(Play.Shows("StageManagerUI/m_currencyUI"));
        Assert.True(Play.Shows("StageManagerUI/m_stageIndicatorUI"));
        Play.NoErrors();
    }
}
