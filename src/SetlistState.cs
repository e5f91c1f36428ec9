/*
 * Game state for the shared online setlist. Local actions send messages through OnlineLobby:
 * readiness goes unreliably, while lock changes and song picks go reliable-ordered. SetlistUpdated
 * events lock or restore editing of the SetlistMenu, and SongAdded events find the song by
 * checksum and add it with the adding player's name. Each refresh ticks the lobby session.
 */
using System;
using StrikeCore;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class SetlistState : GameplayStateBase
{
	private void OnSetlistUpdated()
	{
		Context.Read(setlistMessage);
		SetlistMenu setlistMenu = UnityEngine.Object.FindObjectOfType<SetlistMenu>();
		if (setlistMessage.IsLocked)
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
		// One setlistMessage carries both flags, so a ready update also resends the current
		// IsLocked value, and a lock update resends IsReady.
		setlistMessage.IsReady = value;
		OnlineLobby.Instance.Send(setlistMessage, DeliveryMode.Unreliable, 1);
	}

	public void SelectSong(SongEntry song)
	{
		// The song travels as the index from GetChecksumIndex, with the speed setting cast to
		// ushort into EncoreSetting.
		songSelectionData.SongIndex = SongLibrary.GetChecksumIndex(song);
		songSelectionData.EncoreSetting = (ushort)SettingsController.SongSpeedSetting.CurrentValue;
		OnlineLobby.Instance.Send(songSelectionData, DeliveryMode.ReliableOrdered, 0);
	}

	public override void OnPlayerReady(PlayerStatusMessage message)
	{
	}

	public void SetSongLocked(bool value)
	{
		setlistMessage.IsLocked = value;
		OnlineLobby.Instance.Send(setlistMessage, DeliveryMode.ReliableOrdered, 0);
	}

	private bool MatchesAddedSong(SongEntry entry)
	{
		return entry.checksum.Equals(songAddedMessage.Checksum);
	}

	private void OnSongAdded()
	{
		Context.Read(songAddedMessage);
		SongEntry songEntry = SongLibrary.SongsByChecksum.Find(MatchesAddedSong);
		string addedBy = "";
		// An index inside CHPlayerList names that player; any index past the end counts as the
		// host, e.g. with two players index 2 shows "Host".
		if (songAddedMessage.PlayerIndex < GlobalVariables.instance.CHPlayerList.Count)
		{
			addedBy = GlobalVariables.instance.CHPlayerList[songAddedMessage.PlayerIndex].playerProfile.playerName.CurrentValueNoTags;
		}
		else
		{
			addedBy = "Host";
		}
		// The name is resolved before this check, so an unknown checksum only logs an error and
		// adds nothing.
		if (songEntry == null)
		{
			Debug.LogError("Server tried adding a song that doesn't exist!");
			return;
		}
		UnityEngine.Object.FindObjectOfType<SetlistMenu>().AddSong(songEntry, songAddedMessage.EncoreSetting, addedBy);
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
		OnlineLobby.Instance.Session.Tick();
	}

	protected override void RegisterHandlers()
	{
		EventManager.Register(EventCode.SongAdded, OnSongAdded);
		EventManager.Register(EventCode.SetlistUpdated, OnSetlistUpdated);
	}
}
