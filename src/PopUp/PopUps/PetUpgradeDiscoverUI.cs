/*
 * Popup with no content logic: Init and Close hide it, Open shows it, Close always reports
 * success, and Focus does nothing.
 */
using UnityEngine;

public class PetUpgradeDiscoverUI : PopUpBase
{
    public override void Init()
    {
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        gameObject.SetActive(true);
    }

    public override void Focus()
    {

    }

    public override bool Close()
    {
        gameObject.SetActive(false);
        return true;
    }
}
