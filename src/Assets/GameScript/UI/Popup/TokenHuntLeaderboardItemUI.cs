using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TokenHuntLeaderboardItemUI : MonoBehaviour
{
    public GameObject m_rankGroup;
    public tk2dTextMesh m_rankTxt;
    public tk2dBaseSprite m_bgSprite;
    public Text m_playerNameTxt;
    public IconText m_tokenTxt;

    private TokenHuntRankingMember m_rankMember;

    private bool m_isPlayer;
    public bool IsPlayer
    {
        set
        {
            bool oldPlayer = m_isPlayer;
            m_isPlayer = value;
            if(oldPlayer != m_isPlayer)
            {
                if (m_isPlayer)
                {
                    m_playerNameTxt.color = m_playerNameTxt.color.GetColor255(63, 138, 136);
                    m_bgSprite.color = m_bgSprite.color.GetColor255(248, 223, 191);
                }else
                {
                    m_playerNameTxt.color = m_playerNameTxt.color.GetColor255(75, 60, 50);
                    m_bgSprite.color = m_bgSprite.color.GetColor255(246, 234, 218);
                }
            }
        }

        get
        {
            return m_isPlayer;
        }
    }

    /******************
     * Init the item UI to be this member (rank data missing)
     * Rank data may missing because player is outside of the leaderboard list
     * In that case, Get the local rank from LiveOpsTokenHunt.GetLeaderboardRank and display it
     ******************/
    public void InitSelf(string name, int tokenCount)
    {
        m_rankMember = null;
        m_playerNameTxt.text = name;
        m_tokenTxt.SetText(tokenCount.ToString(), true);

        int rank = ManagerBase<LiveOpsTokenHunt>.Instance.GetLeaderboardRank;
        bool inLeaderboard = rank > -1;
        m_rankGroup.SetActive(true);
        m_rankTxt.text = inLeaderboard ?rank.ToString() : "50+";
    }

    /******************
     * Init the item UI to be this member
     ******************/
    public void InitSelf(string name, int tokenCount, int rank)
    {
        m_rankMember = null;
        m_playerNameTxt.text = name;
        m_tokenTxt.SetText(tokenCount.ToString(), true);

        bool inLeaderboard = rank > -1;
        m_rankGroup.SetActive(true);
        m_rankTxt.text = inLeaderboard ? rank.ToString() : "50+";
    }

    /******************
     * Init the item UI to be this member including token count and rank display string
     ******************/
    public void InitSelf(string name, string tokenCount, string rank)
    {
        m_rankMember = null;
        m_playerNameTxt.text = name;
        m_tokenTxt.SetText(tokenCount, true);

        m_rankGroup.SetActive(true);
        m_rankTxt.text = rank;
    }

    /******************
     * Init the item UI to be the rank memember with the rank
     ******************/
    public void Init(TokenHuntRankingMember rankMember, int rank)
    {
        m_rankMember = rankMember;
        m_rankTxt.text = rank.ToString();
        m_rankGroup.SetActive(true);
    }

    /******************
     * Update the content (ie. player name, score) base on the rank member data
     ******************/
    public void UpdateContent()
    {
        if (m_rankMember == null)
            return;

        if(m_rankMember.m_objId == string.Empty)
        {
            m_playerNameTxt.text = string.Empty;
            m_tokenTxt.gameObject.SetActive(false);
        }else
        {
            if(m_rankMember.m_objId == MonoSingleton<CloudSaveManager>.Instance.UserId)
            {
                IsPlayer = true;
            }else
            {
                IsPlayer = false;
            }
            m_playerNameTxt.text = m_rankMember.m_playerName;
            m_tokenTxt.gameObject.SetActive(true);
            m_tokenTxt.SetText(m_rankMember.m_tokenScore.ToString(), true);
        }
    }

    public void OnClickItemUIPanel()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayTokenHuntLeaderboardDetailPopUp(m_rankMember, StageManagerUI.POP_STYLE.Stack);

    }
}
