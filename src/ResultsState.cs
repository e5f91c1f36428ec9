using System;
using UnityEngine;

internal class ResultsState : GameplayStateBase
{
	private PlayerStatsBox[] statsBoxes;

	private bool startSent;

	protected override void RegisterHandlers()
	{
		EventManager.Subscribe(EventCode.PlayerSelected, new ActionCallback(this.OnPlayerSelected));
	}

	public override void OnPlayerReady(PlayerStatusMessage message)
	{
		foreach (PlayerStatsBox playerStatsBox in this.statsBoxes ?? new PlayerStatsBox[0])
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
				GlobalVariables.instance.songEnded = false;
				GlobalVariables.instance.restartRequested = true;
				return true;
			case GameCommand.Quit:
				UnityEngine.Object.FindObjectOfType<EndOfSong>().CloseResults();
				SongLibrary.ClearRecentLists();
				this.statsBoxes = null;
				return true;
			case GameCommand.Continue:
				UnityEngine.Object.FindObjectOfType<EndOfSong>().ContinueResults();
				this.statsBoxes = null;
				return true;
			default:
				return false;
		}
	}

	public override void OnPlayerLeft(int playerIndex)
	{
		foreach (PlayerStatsBox playerStatsBox in this.statsBoxes ?? new PlayerStatsBox[0])
		{
			if (playerStatsBox.PlayerIndex == playerIndex)
			{
				playerStatsBox.SetStatus("netQuit");
			}
		}
	}

	private void OnPlayerSelected()
	{
		GetReader().ReadMessage<PlayerSelectedMessage>(this.selectedMessage);
		foreach (PlayerStatsBox playerStatsBox in this.statsBoxes ?? new PlayerStatsBox[0])
		{
			if (playerStatsBox.PlayerIndex == this.selectedMessage.PlayerSlot)
			{
				playerStatsBox.ApplySelection(this.selectedMessage.Selection);
			}
		}
	}

	public override void Refresh()
	{
		if (this.statsBoxes == null || this.statsBoxes.Length == 0)
		{
			this.statsBoxes = UnityEngine.Object.FindObjectsOfType<PlayerStatsBox>();
			return;
		}
		if (OnlineLobby.Instance.IsSpectator && !this.startSent)
		{
			this.startSent = true;
			OnlineLobby.Instance.SendStart();
		}
	}

	public override void Load()
	{
		this.startSent = false;
	}

	public override void Enter()
	{
	}

	private PlayerSelectedMessage selectedMessage = new PlayerSelectedMessage();

	public ResultsState()
	{
	}
}
