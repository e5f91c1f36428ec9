/*
 * Online menu state: entering hands control to the scene's OnlineMenu, each refresh ticks the
 * lobby session, Quit closes that menu, and a leaving player's profile name is cleared.
 */
using System;
using UnityEngine;

public class OnlineMenuState : GameplayStateBase
{
	public override void Enter()
	{
		UnityEngine.Object.FindObjectOfType<OnlineMenu>().Enter();
	}

	public override void OnPlayerLeft(int playerIndex)
	{
		PlayerProfileMenu.SetPlayerName(playerIndex, string.Empty);
	}

	protected override void RegisterHandlers()
	{
	}

	public override void Refresh()
	{
		OnlineLobby.Instance.Session.Tick();
	}

	public override bool HandleButton(GameCommand command)
	{
		// Only Quit is consumed; returning false leaves other commands unhandled here.
		if (command != GameCommand.Quit)
		{
			return false;
		}
		UnityEngine.Object.FindObjectOfType<OnlineMenu>().Quit();
		return true;
	}

	public OnlineMenuState()
	{
	}

	public override void Load()
	{
	}

	public override void OnPlayerReady(PlayerStatusMessage message)
	{
	}
}
