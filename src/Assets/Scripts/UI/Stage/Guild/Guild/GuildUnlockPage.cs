/*
 * A guild page that only toggles its own visibility: hidden on Init, shown on Open and hidden on
 * Close.
 */
using UnityEngine;

public class GuildUnlockPage : MonoBehaviour, IGuildUI {

    public GuildMainUI m_mainUI;

    public void Init() {
        gameObject.SetActive(false);
    }

    public void Open() {
        gameObject.SetActive(true);
    }

    public void Close() {
        gameObject.SetActive(false);
    }


}
