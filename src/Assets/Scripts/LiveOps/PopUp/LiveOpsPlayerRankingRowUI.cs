/*
 * Ranking row that also fills in the player's current top percentage after the base row details.
 */
using UnityEngine;

public class LiveOpsPlayerRankingRowUI : LiveOpsRankingRowUI
{

    [SerializeField] private tk2dTextMesh m_topPercentageTxt;

    protected override void PopulateDetails()
    {
        base.PopulateDetails();

        m_topPercentageTxt.text = ManagerBase<LiveOpsTokenHunt>.Instance.MyMember.CurrTopPercentage;
    }
}
