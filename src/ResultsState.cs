/*
 * Game state for the end-of-song results. Refresh finds the scene's PlayerStatsBox components,
 * retrying on each call until some exist; on later calls a spectator sends a start request once
 * per Load. Ready, leave and selection events update the box with the matching PlayerIndex, and
 * Start, Quit and Continue drive EndOfSong.
 */
using System;
using UnityEngine;

internal class ResultsState : GameplayStateBase
{
	private PlayerStatsBox[] statsBoxes;

	/// <summary>
	/// Reset in Load so a spectator sends start at most once per results visit.
	/// </summary>
	private bool startSent;

	protected override void RegisterHandlers()
	{
		EventManager.Register(EventCode.PlayerSelected, new ActionCallback(OnPlayerSelected));
	}

	public override void OnPlayerReady(PlayerStatusMessage message)
	{
		// statsBoxes is null before the first Refresh and after Quit or Continue, so the loop
		// iterates an empty array instead.
		foreach (PlayerStatsBox playerStatsBox in statsBoxes ?? new PlayerStatsBox[0])
		{
			if (playerStatsBox.PlayerIndex == message.PlayerIndex)
			{
				playerStatsBox.SetStatus("Ready");
			}
		}
	}

	public override bool HandleButton(GameCommand command)
	{
		switch (command)
		{
			case GameCommand.Start:
				UnityEngine.Object.FindObjectOfType<EndOfSong>().CloseResults();
				// Start keeps statsBoxes, whereas Quit and Continue null it so the next Refresh
				// searches the scene again.
				GlobalVariables.instance.songEnded = false;
				GlobalVariables.instance.restartRequested = true;
				return true;
			case GameCommand.Quit:
				UnityEngine.Object.FindObjectOfType<EndOfSong>().CloseResults();
				SongLibrary.ClearRecentLists();
				statsBoxes = null;
				return true;
			case GameCommand.Continue:
				UnityEngine.Object.FindObjectOfType<EndOfSong>().ContinueResults();
				statsBoxes = null;
				return true;
			default:
				return false;
		}
	}

	public override void OnPlayerLeft(int playerIndex)
	{
		foreach (PlayerStatsBox playerStatsBox in statsBoxes ?? new PlayerStatsBox[0])
		{
			if (playerStatsBox.PlayerIndex == playerIndex)
			{
				playerStatsBox.SetStatus("netQuit");
			}
		}
	}

	private void OnPlayerSelected()
	{
		Context.Read<PlayerSelectedMessage>(selectedMessage);
		foreach (PlayerStatsBox playerStatsBox in statsBoxes ?? new PlayerStatsBox[0])
		{
			if (playerStatsBox.PlayerIndex == selectedMessage.PlayerSlot)
			{
				playerStatsBox.ApplySelection(selectedMessage.Selection);
			}
		}
	}

	public override void Refresh()
	{
		if (statsBoxes == null || statsBoxes.Length == 0)
		{
			statsBoxes = UnityEngine.Object.FindObjectsOfType<PlayerStatsBox>();
			// Returning here means the spectator start check waits for a later Refresh that
			// already has boxes.
			return;
		}
		if (OnlineLobby.Instance.IsSpectator && !startSent)
		{
			startSent = true;
			OnlineLobby.Instance.SendStart();
		}
	}

	public override void Load()
	{
		startSent = false;
	}

	public override void Enter()
	{
	}

	private PlayerSelectedMessage selectedMessage = new PlayerSelectedMessage();

	public ResultsState()
	{
	}
}
