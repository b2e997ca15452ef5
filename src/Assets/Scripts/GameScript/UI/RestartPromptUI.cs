/*
 * Restart prompt that stays hidden after Init; confirming asks GameSystem to restart the game.
 */
using UnityEngine;

public class RestartPromptUI : MonoBehaviour
{
    // Buttons
    public ButtonBase	m_restartButton;

    public void Init()
    {
        m_restartButton.Init();

        gameObject.SetActive( false );
    }

    public void OnClickConfirm()
    {
        GameSystem.Instance.RestartGame();
    }
}
