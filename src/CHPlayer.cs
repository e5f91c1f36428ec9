/*
 * Binds a player profile to a Rewired input player and a slot index, exposing play state, versus
 * stats and controller type. The static helpers switch Rewired's keyboard on or off globally. When
 * switching it on, they mark as activated the first playing CHPlayer in
 * GlobalVariables.instance.CHPlayerList that is bound to a given Rewired player.
 */
using Rewired;
using StrikeCore;
using UnityEngine;

public class CHPlayer
{
    public bool isPlaying
    {
        get
        {
            // With no Rewired player bound, only a remote profile counts as playing, and a null
            // profile yields false.
            if (rewiredPlayer == null)
            {
                return playerProfile?.isRemotePlayer ?? false;
            }
            return true;
        }
    }

    public bool IsRemote
    {
        get
        {
            return playerProfile.isRemotePlayer;
        }
    }

    public StrikeCore.PlayerStats Stats
    {
        get
        {
            // playerIndex must be a valid index into VersusScoring.PlayerStats.
            return VersusScoring.PlayerStats[playerIndex];
        }
    }

    public StrikeCore.ControllerType ControllerKind
    {
        get
        {
            return playerProfile.controllerType.GetControllerType;
        }
    }

    public CHPlayer() {
    }

    public bool InputMethodIsController()
    {
        // A midiDevice value of -1 is treated as controller input.
        return playerProfile.midiDevice.CurrentValue == -1;
    }

    public void ReleasePlayer()
    {
        // Rewired's flag is cleared before the reference is dropped, and after this isPlaying
        // falls back to the remote check. This throws if no Rewired player is bound.
        rewiredPlayer.isPlaying = false;
        rewiredPlayer = null;
    }

    public bool HasFullKeyMapping()
    {
        if (IsRemote)
        {
            return false;
        }
        // Each of the joystick action ids 40 to 43 needs a button map, and the MIDI device value
        // must be -1.
        return rewiredPlayer.controllers.maps.GetFirstButtonMapWithAction(Rewired.ControllerType.Joystick, 40, true) != null
            && rewiredPlayer.controllers.maps.GetFirstButtonMapWithAction(Rewired.ControllerType.Joystick, 41, true) != null
            && rewiredPlayer.controllers.maps.GetFirstButtonMapWithAction(Rewired.ControllerType.Joystick, 42, true) != null
            && rewiredPlayer.controllers.maps.GetFirstButtonMapWithAction(Rewired.ControllerType.Joystick, 43, true) != null
            && (int)playerProfile.midiDevice == -1;
    }

    public static void SetKeyboardActiveFromZero(bool active)
    {
        if (!ReInput.isReady)
        {
            return;
        }
        ReInput.controllers.Keyboard.enabled = active;
        if (active)
        {
            // Disabling leaves isActivated flags untouched, and only the first match is set.
            Rewired.Player player = ReInput.players.GetPlayer(0);
            for (int i = 0; i < GlobalVariables.instance.CHPlayerList.Count; i++)
            {
                if (GlobalVariables.instance.CHPlayerList[i] != null && GlobalVariables.instance.CHPlayerList[i].isPlaying && GlobalVariables.instance.CHPlayerList[i].rewiredPlayer == player)
                {
                    GlobalVariables.instance.CHPlayerList[i].isActivated = true;
                    return;
                }
            }
        }
    }

    public static void SetKeyboardActiveForPlayerOne(bool active)
    {
        if (!ReInput.isReady)
        {
            return;
        }
        ReInput.controllers.Keyboard.enabled = active;
        if (active)
        {
            Rewired.Player player = ReInput.players.GetPlayer(1);
            // The search starts at slot 1, so slot 0 is never activated here even if it is bound
            // to Rewired player 1.
            for (int i = 1; i < GlobalVariables.instance.CHPlayerList.Count; i++)
            {
                if (GlobalVariables.instance.CHPlayerList[i] != null && GlobalVariables.instance.CHPlayerList[i].isPlaying && GlobalVariables.instance.CHPlayerList[i].rewiredPlayer == player)
                {
                    GlobalVariables.instance.CHPlayerList[i].isActivated = true;
                    return;
                }
            }
        }
    }

    public PlayerProfile playerProfile;

    public Rewired.Player rewiredPlayer;

    public PlayerProfileMenu playerMenu;

    public int playerIndex;

    public bool isRegistered;

    public bool isActivated;
}
