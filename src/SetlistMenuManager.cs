using System;
using StrikeCore;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class SetlistState : GameplayStateBase
{
	private void OnSetlistUpdated()
	{
		GetReader().ReadMessage<SetlistMessage>(this.setlistMessage);
		SetlistMenu setlistMenu = UnityEngine.Object.FindObjectOfType<SetlistMenu>();
		if (this.setlistMessage.IsLocked)
		{
			setlistMenu.SetEditable(false);
			return;
		}
		setlistMenu.RestoreEditing();
	}

	public override void OnPlayerLeft(int playerIndex)
	{
		PlayerProfileMenu.SetPlayerName(playerIndex, string.Empty);
	}

	public override bool HandleButton(GameCommand command)
	{
		switch (command)
		{
			case GameCommand.Start:
				UnityEngine.Object.FindObjectOfType<SongSelect>().StartSetlist();
				return true;
			case GameCommand.Cancel:
				UnityEngine.Object.FindObjectOfType<SongSelect>().CancelSetlist();
				return true;
			default:
				return false;
		}
	}

	public override void Enter()
	{
	}

	public void SetSongReady(bool value)
	{
		this.setlistMessage.IsReady = value;
		OnlineLobby.Instance.Send(this.setlistMessage, DeliveryMode.Unreliable, 1);
	}

	public void SelectSong(SongEntry song)
	{
		this.songSelectionData.SongIndex = SongLibrary.GetChecksumIndex(song);
		this.songSelectionData.EncoreSetting = (ushort)((NumericGameSetting<int>)SettingsController.SongSpeedSetting).CurrentValue;
		OnlineLobby.Instance.Send(this.songSelectionData, DeliveryMode.ReliableOrdered, 0);
	}

	public override void OnPlayerReady(PlayerStatusMessage message)
	{
	}

	public void SetSongLocked(bool value)
	{
		this.setlistMessage.IsLocked = value;
		OnlineLobby.Instance.Send(this.setlistMessage, DeliveryMode.ReliableOrdered, 0);
	}

	private bool MatchesAddedSong(SongEntry entry)
	{
		return entry.checksum.Equals(this.songAddedMessage.Checksum);
	}

	private void OnSongAdded()
	{
		GetReader().ReadMessage<PlayerIndexMessage>(this.songAddedMessage);
		SongEntry songEntry = SongLibrary.SongsByChecksum.Find(new Predicate<SongEntry>(this.MatchesAddedSong));
		string text = "";
		if (this.songAddedMessage.PlayerIndex < GlobalVariables.instance.CHPlayerList.Count)
		{
			text = GlobalVariables.instance.CHPlayerList[(int)this.songAddedMessage.PlayerIndex].playerProfile.playerName.CurrentValueDisplay;
		}
		else
		{
			text = "Host";
		}
		if (songEntry == null)
		{
			Debug.LogError("Server tried adding a song that doesn't exist!");
			return;
		}
		UnityEngine.Object.FindObjectOfType<SetlistMenu>().AddSong(songEntry, this.songAddedMessage.EncoreSetting, text);
	}

	public override void Load()
	{
	}

	private SetlistMessage setlistMessage = new SetlistMessage();

	private PlayerIndexMessage songAddedMessage = new PlayerIndexMessage();

	private SongSelectionData songSelectionData = new SongSelectionData();

	public SetlistState()
	{
	}

	public override void Refresh()
	{
		OnlineLobby.Instance.Session.Refresh();
	}

	protected override void RegisterHandlers()
	{
		EventManager.Subscribe(EventCode.SongAdded, new ActionCallback(this.OnSongAdded));
		EventManager.Subscribe(EventCode.SetlistUpdated, new ActionCallback(this.OnSetlistUpdated));
	}
}
