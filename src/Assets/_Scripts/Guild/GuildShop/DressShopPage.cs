using System.Collections.Generic;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif
using DG.Tweening;

public class DressShopPage : MonoBehaviour, IGuildShop
{

    [Header("Dress Group")]
    public GameObject m_shopDressItemUISample;
    public tk2dUIScrollableArea m_scrollableArea;
    public Transform m_dressContainer;

    public Transform m_seasonalCollectionGroup;
    public Transform m_allTimeCollectionGroup;

    public SeasonDressPanelUI m_currSeasonPanel;
    public SeasonDressPanelUI m_prevSeasonPanel;

    public float m_dressXGap = 1;
    public float m_dressYGap = 1;

    private List<ShopDressItemUI> m_shopDressItemUIList = new List<ShopDressItemUI>();


    public void Init()
    {
        gameObject.SetActive(true);
        PopulateShopDressItemUI();
        gameObject.SetActive(false);
    }

    public void Open()
    {
        gameObject.SetActive(true);

        UpdateSeasonalDress();

        for (int i = 0; i < m_shopDressItemUIList.Count; i++)
        {
            m_shopDressItemUIList[i].UpdateInfo();
        }

        m_scrollableArea.ContentLength = m_scrollableArea.MeasureContentLength();
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    private void UpdateSeasonalDress()
    {
        if (!ManagerBase<GuildManager>.Instance.IsSeasonDressLoaded)
        {
            m_seasonalCollectionGroup.gameObject.SetActive(false);
            m_allTimeCollectionGroup.SetLocalPositionY(-0.46f);
        }
        else
        {
            //Reactive
            m_seasonalCollectionGroup.gameObject.SetActive(true);

            //Show Current Dress
            m_currSeasonPanel.Init(ManagerBase<GuildManager>.Instance.m_currentSeasonDress);
            m_currSeasonPanel.UpdateInfo();

            if (ManagerBase<GuildManager>.Instance.m_previousSeasonDress.m_saleId == 0)
            {
                m_allTimeCollectionGroup.SetLocalPositionY(-7.17f);
                m_prevSeasonPanel.gameObject.SetActive(false);
            }
            else
            {
                m_prevSeasonPanel.gameObject.SetActive(true);
                m_allTimeCollectionGroup.SetLocalPositionY(-12.29f);

                //Show Prev Dress
                m_prevSeasonPanel.Init(ManagerBase<GuildManager>.Instance.m_previousSeasonDress);
                m_prevSeasonPanel.UpdateInfo();
            }
        }
    }

    private void PopulateShopDressItemUI()
    {
        int xIdx = 0;
        int yIdx = 0;
        m_shopDressItemUISample.SetActive(true);

        var dressDatas = GuildSettings.Instance.m_guildDressData;
        for (int i = 0; i < dressDatas.Length; i++)
        {
            var dress = ManagerBase<AvatarManager>.Instance.GetDress(dressDatas[i].m_id, dressDatas[i].m_dressType);

            if(xIdx == 2)
            {
                xIdx = 0;
                yIdx++;
            }

            GameObject shopDressItemObj = Instantiate(m_shopDressItemUISample, m_dressContainer);
            shopDressItemObj.transform.position = m_shopDressItemUISample.transform.position + (Vector3.right * (float)xIdx * m_dressXGap);
            shopDressItemObj.transform.position += (Vector3.down * (float)yIdx * m_dressYGap);
            ShopDressItemUI shopDressItemUI = shopDressItemObj.GetComponent<ShopDressItemUI>();
            shopDressItemUI.Init(dress);
            m_shopDressItemUIList.Add(shopDressItemUI);

            xIdx++;
        }

        m_shopDressItemUISample.SetActive(false);
    }
}
