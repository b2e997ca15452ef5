/*
 * A staff-menu item that holds only an equip button.
 */
using UnityEngine;

public class OrbItemUI : MonoBehaviour
{
    public ButtonBase m_equipButton;
}
