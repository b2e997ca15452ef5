/*
 * Manager whose init, start and RetrieveEvents hooks all have empty bodies.
 */
using UnityEngine;

public class PlayerEventManager : ManagerBase<PlayerEventManager>
{
    protected override void InitManager()
    {

    }

    protected override void StartManager()
    {

    }

    public void RetrieveEvents()
    {
    }
}
