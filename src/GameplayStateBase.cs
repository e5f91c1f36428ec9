/*
 * Supplies gameplay modules with the client context taken from the online lobby singleton.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class GameplayStateBase : GameplayModule
{
    protected override ClientContext Context
    {
        get
        {
            return OnlineLobby.Instance.GetClientContext();
        }
    }

    protected GameplayStateBase()
    {
    }
}
