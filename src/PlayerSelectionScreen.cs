/*
 * Game state for the player selection screen. Load caches every PlayerSelectionMenu in the scene;
 * PlayerSelected events and ready notices are routed to the menu whose PlayerIndex matches, while
 * Continue and Quit go to the PlayerSelectionCanvas. Load must run before those events arrive,
 * since both routing loops iterate the cached array.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

internal class PlayerSelectionScreen : GameplayStateBase
{
	private PlayerSelectionMenu[] selectionMenus;

	public override void Enter()
	{
	}

	public override bool HandleButton(GameCommand command)
	{
		switch (command)
		{
			case GameCommand.Continue:
				UnityEngine.Object.FindObjectOfType<PlayerSelectionCanvas>().ContinueSelection();
				return true;
			case GameCommand.Quit:
				UnityEngine.Object.FindObjectOfType<PlayerSelectionCanvas>().QuitSelection();
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// One instance is reused for every PlayerSelected event instead of allocating one per message.
	/// </summary>
	private PlayerSelectedMessage selectedMessage = new PlayerSelectedMessage();

	public PlayerSelectionScreen()
	{
	}

	public override void Refresh()
	{
	}

	private void OnPlayerSelected()
	{
		Context.Read<PlayerSelectedMessage>(selectedMessage);
		// Every menu with a matching index gets the selection; if none match, the message is
		// dropped without notice.
		foreach (PlayerSelectionMenu playerSelectionMenu in selectionMenus)
		{
			if (playerSelectionMenu.PlayerIndex == selectedMessage.PlayerSlot)
			{
				playerSelectionMenu.ApplySelection(selectedMessage.Selection);
			}
		}
	}

	public override void Load()
	{
		selectionMenus = UnityEngine.Object.FindObjectsOfType<PlayerSelectionMenu>();
	}

	protected override void RegisterHandlers()
	{
		EventManager.Register(EventCode.PlayerSelected, new ActionCallback(OnPlayerSelected));
	}

	public override void OnPlayerReady(PlayerStatusMessage message)
	{
		foreach (PlayerSelectionMenu playerSelectionMenu in selectionMenus)
		{
			if (playerSelectionMenu.PlayerIndex == message.PlayerIndex)
			{
				playerSelectionMenu.SetReady();
			}
		}
	}

	public override void OnPlayerLeft(int playerIndex)
	{
		PlayerProfileMenu.SetPlayerName(playerIndex, string.Empty);
	}
}
