/*
 * Routes note-on messages from MIDI drum devices to per-player Rewired custom controllers.
 * AssignDevice opens a subscription whose callback, RecordHit, queues hits on the player's slot.
 * While at least one slot exists, ProcessMidiInput is hooked to Rewired's input source update.
 * There it zeroes every axis, matches queued hits against the device's profile, sets axes and
 * empties the queue. Update polls the device count to follow index changes and drop unplugged
 * devices, and profiles are YAML files per device name, created with defaults when missing or
 * unreadable. Start must run before any device call, because it creates the device list.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Rewired;
using YamlDotNet.Serialization;
using StrikeCore;
using Debug = UnityEngine.Debug;

public class MIDIInputManager : MonoBehaviour
{
	/// <summary>
	/// These strings are the keys of a profile's Mappings dictionary and are written to the YAML
	/// files. ProcessMidiInput turns each key into a Rewired axis name.
	/// </summary>
	public const string GreenPad = "Green Pad";
	public const string RedPad = "Red Pad";
	public const string YellowPad = "Yellow Pad";
	public const string BluePad = "Blue Pad";
	public const string KickPad = "Kick Pad";
	public const string YellowCymbal = "Yellow Cymbal";
	public const string BlueCymbal = "Blue Cymbal";
	public const string GreenCymbal = "Green Cymbal";
	public const string StartButton = "Start";
	public const string SelectButton = "Select";

	/// <summary>
	/// On Android the component removes itself, so Instance stays null there. A second instance is
	/// not destroyed; it only stays unreferenced, with a warning in the editor.
	/// </summary>
	private void Awake()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			Destroy(this);
			return;
		}

		if (Instance == null)
		{
			Instance = this;
		}
		else if (Application.isEditor)
		{
			Debug.LogWarning("MIDI Input Manager instance already present.");
		}
	}

	/// <summary>
	/// Every device query goes through _classicInputHandler, so calls made before Start would
	/// dereference null.
	/// </summary>
	private void Start()
	{
		_classicInputHandler = new MidiDeviceList(MidiDeviceList.MidiDeviceMode.Default);
		MIDIProfileFolder = Path.Combine(PathUtility.GetDataFolder(), "MIDI Profiles");
	}

	public void OnApplicationQuit()
	{
		turnOffMidiSupportOnQuit();
	}

	private List<MidiPlayerSlot> _loadedPlayersMIDI = new List<MidiPlayerSlot>();
	private MidiDeviceList _classicInputHandler;
	/// <summary>
	/// True exactly while ProcessMidiInput is subscribed to InputSourceUpdateEvent; it also gates
	/// the polling in Update.
	/// </summary>
	private bool _hasTempMidiFixForDrums = false;
	/// <summary>
	/// Starts at 0, so the first Update after a subscription with any device present runs a full
	/// device check.
	/// </summary>
	private int _lastControllerCount;
	/// <summary>
	/// Used only to create the folder; SaveMIDIProfile and GetMIDIProfile rebuild the same path on
	/// their own.
	/// </summary>
	private string MIDIProfileFolder;

	/// <summary>
	/// Only note-on messages with nonzero velocity pass: the high nibble of status must be 0x90, so
	/// 0x99 passes and 0x89 is dropped. Velocity 0 is dropped because, in MIDI, a note-on at zero
	/// velocity means note-off. The hit is appended to every slot whose subscription has this
	/// device name.
	/// </summary>
	public void RecordHit(string serialNo, double timestampInMicrosecond, byte status, byte data1, byte data2)
	{
		if ((status & 0xF0) != 0x90 || data2 == 0)
			return;
		for (int i = 0; i < _loadedPlayersMIDI.Count; i++)
		{
			MidiPlayerSlot playerMIDIPair = _loadedPlayersMIDI[i];
			if (serialNo == playerMIDIPair.Subscription.DeviceName)
			{
				NoteHit signal = new NoteHit
				{
					DeviceName = serialNo,
					NoteNumber = data1,
					Velocity = data2,
					Time = timestampInMicrosecond
				};
				playerMIDIPair.PendingHits.Add(signal);
			}
		}
	}

	public static MIDIInputManager Instance;

	public string GetDeviceInUseMessage()
	{
		return Localization.Instance.TranslateText("Device in use by ");
	}

	/// <summary>
	/// Returns the device name if it is free or already owned by this player. It returns the "in
	/// use by" text plus the owner's name if another player holds it, or the "not available" text
	/// when the name at that index is empty.
	/// </summary>
	public string GetDeviceStatus(CHPlayer player, int selection)
	{
		string notAvailable = Localization.Instance.TranslateText("Device not available.");
		string devName = _classicInputHandler.GetMIDIDeviceNameAt(selection);
		if (devName != "")
		{
			CHPlayer deviceOwner = FindPlayer(devName);
			if (deviceOwner != null && deviceOwner != player)
			{
				return GetDeviceInUseMessage() + (string)deviceOwner.playerProfile.playerName;
			}
			return devName;
		}
		return notAvailable;
	}

	public int GetMidiDeviceCount()
	{
		return _classicInputHandler.GetDeviceCount();
	}

	/// <summary>
	/// Remote and non-drum players are ignored. The player's existing slot is always removed first,
	/// so a player holds at most one device, and -1 just clears it. An index past the list, a
	/// device another player owns, or any exception resets the stored midiDevice setting instead of
	/// adding a slot.
	/// </summary>
	public void AssignDevice(CHPlayer player, int selection)
	{
		if (player.playerProfile.isRemotePlayer)
		{
			return;
		}

		if (!player.playerProfile.IsAnyDrumsController)
		{
			return;
		}

		UnregisterPlayer(player);

		if (selection == -1)
		{
			return;
		}

		try
		{
			if (selection > GetMidiDeviceCount() - 1)
			{
				player.playerProfile.midiDevice.Reset();
				return;
			}
			string devName = _classicInputHandler.GetMIDIDeviceNameAt(selection);
			CHPlayer deviceOwner = FindPlayer(devName);
			if (deviceOwner != null)
			{
				player.playerProfile.midiDevice.Reset();
				return;
			}

			// The subscription delivers raw messages to RecordHit, and the custom controller added
			// to the player's Rewired player is where ProcessMidiInput writes axis values.
			SourceSubscription newDevice = new SourceSubscription(selection);
			newDevice.DataEventDelegate = RecordHit;
			CustomController contr = ReInput.controllers.CreateCustomController(1);
			player.rewiredPlayer.controllers.AddController(contr, false);

			MidiPlayerSlot playerMIDIPair = new MidiPlayerSlot
			{
				Subscription = newDevice,
				Player = player,
				Controller = contr,
				PendingHits = new List<NoteHit>(),
				IsEnabled = true,
				Profile = GetMIDIProfile(devName)
			};
			_loadedPlayersMIDI.Add(playerMIDIPair);
		}
		catch (Exception e)
		{
			Debug.LogError(e.Message);
			player.playerProfile.midiDevice.Reset();
		}

		// Subscribes at most once; UnregisterPlayer unsubscribes when the last slot goes away.
		if (_loadedPlayersMIDI.Count > 0)
		{
			if (!_hasTempMidiFixForDrums)
			{
				ReInput.InputSourceUpdateEvent += ProcessMidiInput;
				_hasTempMidiFixForDrums = true;
			}
		}
	}

	/// <summary>
	/// Only the first mapping whose note number equals the hit's is checked; the loop breaks after
	/// it whether it accepts or not. A hit is accepted when its time is strictly past ExpiryTime
	/// and its velocity reaches the mapping's threshold, and acceptance records HitTime. Example:
	/// threshold 0.05 with the last hit at 1,000,000 gives 1,050,000, so a hit at 1,030,000 is
	/// rejected and one at 1,060,000 passes. A key absent from the profile never matches.
	/// </summary>
	private bool DoesPlayerHaveMidiKeyPair(MidiPlayerSlot loadedPlayerMidi, string midiKey, NoteHit signal)
	{
		if (loadedPlayerMidi.Profile.DeviceName != signal.DeviceName)
		{
			Debug.LogError("Wrong midi device detected skipping check");
			return false;
		}

		List<NoteMapping> mappings;
		if (!loadedPlayerMidi.Profile.Mappings.TryGetValue(midiKey, out mappings))
		{
			return false;
		}

		for (int i = 0; i < mappings.Count; i++)
		{
			NoteMapping mapping = mappings[i];
			if (mapping.NoteNumber != signal.NoteNumber)
				continue;

			if (mapping.ExpiryTime < signal.Time)
			{
				if (signal.Velocity >= mapping.Velocity)
				{
					mapping.HitTime = signal.Time;
					return true;
				}
			}

			break;
		}

		return false;
	}

	private void turnOffMidiSupportOnQuit()
	{
		// The loop runs backwards because UnregisterPlayer removes entries from the list.
		_classicInputHandler.Dispose();
		for (int i = _loadedPlayersMIDI.Count - 1; i >= 0; i--)
		{
			UnregisterPlayer(_loadedPlayersMIDI[i].Player);
		}
	}

	private void DisposeSubscription(SourceSubscription subscription)
	{
		subscription.Dispose();
	}

	/// <summary>
	/// DisableAliases makes YamlDotNet write shared objects out in full rather than as anchors and
	/// references. Write errors are only logged, so the in-memory profile can differ from the file.
	/// </summary>
	private void SaveMIDIProfile(MidiProfile profile, string deviceName)
	{
		string filePath = Path.Combine(PathUtility.GetDataFolder(), "MIDI Profiles", PathUtility.ReplaceInvalidFileNameChars(deviceName) + ".yaml");

		if (!Directory.Exists(MIDIProfileFolder))
		{
			Directory.CreateDirectory(MIDIProfileFolder);
		}

		ISerializer serializer = new SerializerBuilder()
					   .DisableAliases()
					   .Build();
		try
		{
			File.WriteAllText(filePath, serializer.Serialize(profile));
		}
		catch (Exception e)
		{
			Debug.LogError(e.Message);
		}
	}

	/// <summary>
	/// Calls ReAdd only if the slot is still in the list, so a slot that was already unregistered
	/// is left alone.
	/// </summary>
	private void ReAddDevice(MidiPlayerSlot loadedPlayersMidiPair)
	{
		for (int j = 0; j < _loadedPlayersMIDI.Count; j++)
		{
			if (_loadedPlayersMIDI[j] == loadedPlayersMidiPair)
			{
				_loadedPlayersMIDI[j].Subscription.ReAdd();
				return;
			}
		}
	}

	/// <summary>
	/// Same linear lookup by subscription device name as FindPlayer; both return the first match or
	/// null.
	/// </summary>
	public CHPlayer GetPlayerByDevice(string serialNumber)
	{
		for (int i = 0; i < _loadedPlayersMIDI.Count; i++)
		{
			MidiPlayerSlot playerMidi = _loadedPlayersMIDI[i];
			if (playerMidi.Subscription.DeviceName == serialNumber)
			{
				return playerMidi.Player;
			}
		}
		return null;
	}

	public CHPlayer FindPlayer(string serialNumber)
	{
		for (int i = 0; i < _loadedPlayersMIDI.Count; i++)
		{
			MidiPlayerSlot playerMidi = _loadedPlayersMIDI[i];
			if (playerMidi.Subscription.DeviceName == serialNumber)
			{
				return playerMidi.Player;
			}
		}
		return null;
	}

	/// <summary>
	/// Disabled slots are skipped by ProcessMidiInput, so their hits are not cleared there and keep
	/// queuing until TakeLatestHit empties them.
	/// </summary>
	public void SetPlayerActive(CHPlayer player, bool enabled)
	{
		for (int i = 0; i < _loadedPlayersMIDI.Count; i++)
		{
			if (_loadedPlayersMIDI[i].Player == player)
			{
				_loadedPlayersMIDI[i].IsEnabled = enabled;
			}
		}
	}

	/// <summary>
	/// Runs for every slot, disabled ones included. As a result, a hit drives its axis for only one
	/// input update.
	/// </summary>
	private void resetControllerInput()
	{
		for (int i = 0; i < _loadedPlayersMIDI.Count; i++)
		{
			MidiPlayerSlot playerMidi = _loadedPlayersMIDI[i];
			playerMidi.Controller.SetAxisValue("Snare", 0);
			playerMidi.Controller.SetAxisValue("Tom1", 0);
			playerMidi.Controller.SetAxisValue("Tom2", 0);
			playerMidi.Controller.SetAxisValue("Tom3", 0);
			playerMidi.Controller.SetAxisValue("Cymbal1", 0);
			playerMidi.Controller.SetAxisValue("Cymbal2", 0);
			playerMidi.Controller.SetAxisValue("Cymbal3", 0);
			playerMidi.Controller.SetAxisValue("Kick", 0);
			playerMidi.Controller.SetAxisValue("StartPad", 0);
			playerMidi.Controller.SetAxisValue("SelectPad", 0);
		}
	}

	/// <summary>
	/// Disposes the subscription and detaches the controller before removing the slot, so no hits
	/// or axis writes reach a player after the slot is gone.
	/// </summary>
	public void UnregisterPlayer(CHPlayer player)
	{
		for (int i = 0; i < _loadedPlayersMIDI.Count; i++)
		{
			MidiPlayerSlot playerMidi = _loadedPlayersMIDI[i];
			if (playerMidi.Player == player)
			{
				DisposeSubscription(playerMidi.Subscription);
				player.rewiredPlayer.controllers.RemoveController(playerMidi.Controller);
				_loadedPlayersMIDI.Remove(playerMidi);
				break;
			}
		}

		if (_loadedPlayersMIDI.Count == 0 && _hasTempMidiFixForDrums)
		{
			ReInput.InputSourceUpdateEvent -= ProcessMidiInput;
			_hasTempMidiFixForDrums = false;
		}
	}

	private void Update()
	{
		if (_hasTempMidiFixForDrums)
		{
			CheckForDeviceChanges();
		}
	}

	/// <summary>
	/// Three paths: an existing file is parsed, a null Mappings is filled with defaults and saved,
	/// and a parse failure replaces the file with defaults. DeviceName is always overwritten with
	/// serialNumber, so the value stored in the file has no effect. A parsed dictionary that lacks
	/// some keys is kept as it is.
	/// </summary>
	private MidiProfile GetMIDIProfile(string serialNumber)
	{
		MidiProfile loadedProfile = new MidiProfile();
		string filePath = Path.Combine(PathUtility.GetDataFolder(), "MIDI Profiles", PathUtility.ReplaceInvalidFileNameChars(serialNumber) + ".yaml");

		if (File.Exists(filePath))
		{
			var deserializer = new DeserializerBuilder()
				.Build();
			try
			{
				loadedProfile = deserializer.Deserialize<MidiProfile>(File.ReadAllText(filePath));
				loadedProfile.DeviceName = serialNumber;
				if (loadedProfile.Mappings == null)
				{
					loadedProfile.Mappings = CreateDefaultMidiMappings();
					SaveMIDIProfile(loadedProfile, serialNumber);
				}
			}
			catch (Exception e)
			{
				Debug.LogError("Error while reading MIDI Profile for " + serialNumber + ": " + e.Message);
				loadedProfile.DeviceName = serialNumber;
				loadedProfile.Mappings = CreateDefaultMidiMappings();
				SaveMIDIProfile(loadedProfile, serialNumber);
			}
		}
		else
		{
			loadedProfile.Mappings = CreateDefaultMidiMappings();
			loadedProfile.DeviceName = serialNumber;
			SaveMIDIProfile(loadedProfile, serialNumber);
		}
		return loadedProfile;
	}

	/// <summary>
	/// Returns the profile's own list, so edits to it change matching at once but are not saved
	/// until SetNoteMappings. Returns null when the player has no slot or the key is absent.
	/// </summary>
	public List<NoteMapping> GetNoteMappings(CHPlayer player, string key)
	{
		for (int i = 0; i < _loadedPlayersMIDI.Count; i++)
		{
			if (_loadedPlayersMIDI[i].Player == player)
			{
				List<NoteMapping> conditionMappings = new List<NoteMapping>();
				if (_loadedPlayersMIDI[i].Profile.Mappings.TryGetValue(key, out conditionMappings))
				{
					return conditionMappings;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// A null list is stored as empty, which turns that key off. The profile is saved under the
	/// subscription's device name after each change.
	/// </summary>
	public void SetNoteMappings(CHPlayer player, string key, List<NoteMapping> mappings)
	{
		for (int i = 0; i < _loadedPlayersMIDI.Count; i++)
		{
			if (_loadedPlayersMIDI[i].Player == player)
			{
				if (mappings == null)
				{
					mappings = new List<NoteMapping>();
				}
				_loadedPlayersMIDI[i].Profile.Mappings[key] = mappings;
				SaveMIDIProfile(_loadedPlayersMIDI[i].Profile, _loadedPlayersMIDI[i].Subscription.DeviceName);
			}
		}
	}

	/// <summary>
	/// Returns only the newest queued hit and discards the rest. With no slot or an empty queue it
	/// returns default(NoteHit), whose DeviceName is null and whose numbers are all zero.
	/// </summary>
	public NoteHit TakeLatestHit(CHPlayer player)
	{
		for (int i = 0; i < _loadedPlayersMIDI.Count; i++)
		{
			if (_loadedPlayersMIDI[i].Player == player)
			{
				ReAddDevice(_loadedPlayersMIDI[i]);
				if (_loadedPlayersMIDI[i].PendingHits.Count > 0)
				{
					NoteHit result = _loadedPlayersMIDI[i].PendingHits[_loadedPlayersMIDI[i].PendingHits.Count - 1];
					_loadedPlayersMIDI[i].PendingHits.Clear();
					return result;
				}
			}
		}
		return default(NoteHit);
	}

	/// <summary>
	/// Every pad and cymbal gets one mapping with a velocity threshold of 10 and no over-hit
	/// threshold. Start and Select get empty lists, so they never match until set.
	/// </summary>
	private Dictionary<string, List<NoteMapping>> CreateDefaultMidiMappings()
	{
		Dictionary<string, List<NoteMapping>> mappings = new Dictionary<string, List<NoteMapping>>();

		mappings.Add(RedPad, new List<NoteMapping>
		{
			new NoteMapping
			{
				NoteNumber = 38,
				Velocity = 10,
			}
		});

		mappings.Add(YellowPad, new List<NoteMapping>
		{
			new NoteMapping
			{
				NoteNumber = 48,
				Velocity = 10,
			}
		});

		mappings.Add(BluePad, new List<NoteMapping>
		{
			new NoteMapping
			{
				NoteNumber = 45,
				Velocity = 10,
			}
		});

		mappings.Add(GreenPad, new List<NoteMapping>
		{
			new NoteMapping
			{
				NoteNumber = 41,
				Velocity = 10,
			}
		});

		mappings.Add(KickPad, new List<NoteMapping>
		{
			new NoteMapping
			{
				NoteNumber = 36,
				Velocity = 10,
			}
		});

		mappings.Add(YellowCymbal, new List<NoteMapping>
		{
			new NoteMapping
			{
				NoteNumber = 22,
				Velocity = 10,
			}
		});

		mappings.Add(BlueCymbal, new List<NoteMapping>
		{
			new NoteMapping
			{
				NoteNumber = 51,
				Velocity = 10,
			}
		});

		mappings.Add(GreenCymbal, new List<NoteMapping>
		{
			new NoteMapping
			{
				NoteNumber = 49,
				Velocity = 10,
			}
		});

		mappings.Add(StartButton, new List<NoteMapping>() );
		mappings.Add(SelectButton, new List<NoteMapping>());

		return mappings;
	}

	/// <summary>
	/// Work is done only when the device count changes. A slot whose device moved to a new index
	/// gets its stored setting updated, and AssignDevice rebuilds the slot for that index. Example:
	/// A at 0 and B at 1, then A is unplugged; the count goes 2→1, B's player is reassigned to 0,
	/// and A's player is reset and unregistered. Disconnected players are removed after the scan.
	/// </summary>
	private void CheckForDeviceChanges()
	{
		if (!_hasTempMidiFixForDrums && _loadedPlayersMIDI.Count == 0)
		{
			return;
		}

		int deviceCount = GetMidiDeviceCount();
		if (_lastControllerCount != deviceCount)
		{
			List<string> deviceNames = new List<string>();
			for (int i = 0; i < deviceCount; i++)
			{
				deviceNames.Add(_classicInputHandler.GetMIDIDeviceNameAt(i));
			}

			List<CHPlayer> disconnectedPlayers = new List<CHPlayer>();
			for (int i = _loadedPlayersMIDI.Count - 1; i >= 0; i--)
			{
				bool found = false;
				for (int j = 0; j < deviceNames.Count; j++)
				{
					if (_loadedPlayersMIDI[i].Subscription.DeviceName == deviceNames[j])
					{
						found = true;
						if (_loadedPlayersMIDI[i].Player.playerProfile.midiDevice.CurrentValue != j)
						{
							_loadedPlayersMIDI[i].Player.playerProfile.midiDevice.CurrentValue = j;
							AssignDevice(_loadedPlayersMIDI[i].Player, j);
						}
						break;
					}
				}

				if (!found)
				{
					Debug.Log(_loadedPlayersMIDI[i].Subscription.DeviceName + " was disconnected");
					disconnectedPlayers.Add(_loadedPlayersMIDI[i].Player);
				}
			}

			for (int i = 0; i < disconnectedPlayers.Count; i++)
			{
				disconnectedPlayers[i].playerProfile.midiDevice.Reset();
				UnregisterPlayer(disconnectedPlayers[i]);
			}
		}
		_lastControllerCount = deviceCount;
	}

	/// <summary>
	/// Velocity maps to an axis value from 0.5 to 1.0: 127 gives 1.0, 64 about 0.752 and 1 about
	/// 0.504. Kick, Start and Select always use 1. A note mapped under several keys sets several
	/// axes. A later hit in the same batch overwrites an earlier one's value.
	/// </summary>
	private void ProcessMidiInput()
	{
		resetControllerInput();
		for (int i = 0; i < _loadedPlayersMIDI.Count; i++)
		{
			MidiPlayerSlot playerMIDIPair = _loadedPlayersMIDI[i];

			if (!playerMIDIPair.IsEnabled)
				continue;

			ReAddDevice(playerMIDIPair);

			foreach (NoteHit hit in playerMIDIPair.PendingHits)
			{
				float axisValue = hit.Velocity / 127f / 2f + .5f;

				if (DoesPlayerHaveMidiKeyPair(playerMIDIPair, RedPad, hit))
				{
					playerMIDIPair.Controller.SetAxisValue("Snare", axisValue);
				}

				if (DoesPlayerHaveMidiKeyPair(playerMIDIPair, YellowPad, hit))
				{
					playerMIDIPair.Controller.SetAxisValue("Tom1", axisValue);
				}

				if (DoesPlayerHaveMidiKeyPair(playerMIDIPair, BluePad, hit))
				{
					playerMIDIPair.Controller.SetAxisValue("Tom2", axisValue);
				}

				if (DoesPlayerHaveMidiKeyPair(playerMIDIPair, GreenPad, hit))
				{
					playerMIDIPair.Controller.SetAxisValue("Tom3", axisValue);
				}

				if (DoesPlayerHaveMidiKeyPair(playerMIDIPair, YellowCymbal, hit))
				{
					playerMIDIPair.Controller.SetAxisValue("Cymbal1", axisValue);
				}

				if (DoesPlayerHaveMidiKeyPair(playerMIDIPair, BlueCymbal, hit))
				{
					playerMIDIPair.Controller.SetAxisValue("Cymbal2", axisValue);
				}

				if (DoesPlayerHaveMidiKeyPair(playerMIDIPair, GreenCymbal, hit))
				{
					playerMIDIPair.Controller.SetAxisValue("Cymbal3", axisValue);
				}

				if (DoesPlayerHaveMidiKeyPair(playerMIDIPair, KickPad, hit))
				{
					playerMIDIPair.Controller.SetAxisValue("Kick", 1f);
				}

				if (DoesPlayerHaveMidiKeyPair(playerMIDIPair, StartButton, hit))
				{
					playerMIDIPair.Controller.SetAxisValue("StartPad", 1f);
				}

				if (DoesPlayerHaveMidiKeyPair(playerMIDIPair, SelectButton, hit))
				{
					playerMIDIPair.Controller.SetAxisValue("SelectPad", 1f);
				}
			}
			playerMIDIPair.PendingHits.Clear();
		}
	}

	/// <summary>
	/// One player's device binding; the list holds at most one slot per player because AssignDevice
	/// unregisters first.
	/// </summary>
	private class MidiPlayerSlot
	{
		public CHPlayer Player;
		public SourceSubscription Subscription;
		public MidiProfile Profile;
		public CustomController Controller;
		public List<NoteHit> PendingHits;
		public bool IsEnabled;
	}

	/// <summary>
	/// A struct, but Mappings is a reference. Writes through Slot.Profile.Mappings[key] therefore
	/// change the slot's stored dictionary.
	/// </summary>
	public struct MidiProfile
	{
		string _deviceName;
		Dictionary<string, List<NoteMapping>> _mappings;

		[YamlMember(Alias = "DeviceName", ApplyNamingConventions = false)]
		public string DeviceName
		{
			get => _deviceName;
			set => _deviceName = value;
		}

		public void SetDeviceName(string deviceName)
		{
			_deviceName = deviceName;
		}

		public string GetDeviceName()
		{
			return _deviceName;
		}

		[YamlMember(Alias = "Mappings", ApplyNamingConventions = false)]
		public Dictionary<string, List<NoteMapping>> Mappings
		{
			get => _mappings;
			set => _mappings = value;
		}

		public Dictionary<string, List<NoteMapping>> GetMappings()
		{
			return _mappings;
		}

		public void SetMappings(Dictionary<string, List<NoteMapping>> mappings)
		{
			_mappings = mappings;
		}
	}

	/// <summary>
	/// HitTime is runtime state kept on each mapping object and is not written to YAML.
	/// OverHitThreshold is scaled by 1,000,000 into the units of NoteHit.Time.
	/// </summary>
	public class NoteMapping
	{
		byte _noteNumber;
		byte _velocity;
		float _overHitThreshold;
		internal double HitTime;

		[YamlMember(Alias = "NoteNumber", ApplyNamingConventions = false)]
		public byte NoteNumber
		{
			get => _noteNumber;
			set => _noteNumber = value;
		}

		[YamlMember(Alias = "Velocity", ApplyNamingConventions = false)]
		public byte Velocity
		{
			get => _velocity;
			set => _velocity = value;
		}

		[YamlMember(Alias = "OverHitThreshold", ApplyNamingConventions = false)]
		public float OverHitThreshold
		{
			get => _overHitThreshold;
			set => _overHitThreshold = value;
		}

		public NoteMapping()
		{
		}

		public float GetOverHitThreshold()
		{
			return _overHitThreshold;
		}

		public byte GetNoteNumber()
		{
			return _noteNumber;
		}

		/// <summary>
		/// HitTime 2,000,000 with threshold 0.1 gives 2,100,000. With HitTime still 0, the first
		/// hit passes once its time exceeds the threshold × 1,000,000.
		/// </summary>
		internal double ExpiryTime => HitTime + OverHitThreshold * 1000000d;
	}

	/// <summary>
	/// Time is the timestamp passed to RecordHit and is compared directly with
	/// NoteMapping.ExpiryTime.
	/// </summary>
	public struct NoteHit
	{
		public string DeviceName;
		public byte NoteNumber;
		public byte Velocity;
		public double Time;
	}
}
