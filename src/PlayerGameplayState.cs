/*
 * Drives the networked gameplay scene for one client: it handles incoming player status, solo
 * snapshot, profile and round-end events, and sends the local player's own. Tick first waits for
 * the scene's GameManager and local player, then sends a start request once; a status message
 * whose index is 5 starts the song. While the song plays, Tick sends the local status when it
 * changes or every two seconds of song time, and after the song ends it sends final stats once.
 * HandleCommand and ResetState clear the cached scene references so Tick finds them again after a
 * scene reload.
 */
using System;
using UnityEngine;

public class PlayerGameplayState : GameplayStateBase
{
    private void OnSnapshotReceived()
    {
        // Reads into the reused snapshot object, then applies it to the player slot it names;
        // indices outside the players array are dropped.
        Context.Read(snapshot);
        if (!IsPlayerIndexInRange(snapshot.PlayerIndex))
        {
            return;
        }
        gameManager.players[snapshot.PlayerIndex].soloCounter.ApplySnapshot(snapshot);
    }

    private bool IsPlayerIndexInRange(int index)
    {
        // False when there is no GameManager or players array, so callers index players only after
        // this check passes.
        return gameManager && gameManager.players != null && index >= 0 && index < gameManager.players.Length;
    }

    public override void HideScoreSlot(int playerIndex)
    {
        if (!gameManager)
        {
            return;
        }
        // Deactivates the player's object, then hides the slot in the score manager for the
        // current mode: ScoreManager for Quickplay, ScoreManager_Versus otherwise.
        if (gameManager.players != null && playerIndex < gameManager.players.Length)
        {
            gameManager.players[playerIndex].gameObject.SetActive(false);
            if (GlobalVariables.instance.gameMode == StrikeCore.GameMode.Quickplay)
            {
                gameManager.GetComponent<ScoreManager>().HideScoreSlot(playerIndex);
                return;
            }
            gameManager.GetComponent<ScoreManager_Versus>().HidePlayerSlot(playerIndex);
        }
    }

    public void SendRoundEnd()
    {
        // Sends the roundEnd packet object as it currently stands, with ReliableOrdered delivery
        // on channel 0.
        OnlineLobby.Instance.Send(roundEnd, DeliveryMode.ReliableOrdered, 0);
    }

    protected override void RegisterHandlers()
    {
        // Each event code maps to one handler below, and each handler deserializes into a reused
        // field object.
        EventManager.Register(EventCode.PlayerStatus, OnPlayerStatusReceived);
        EventManager.Register(EventCode.PlayerProfile, OnProfileReceived);
        EventManager.Register(EventCode.SoloSnapshot, OnSnapshotReceived);
        EventManager.Register(EventCode.RoundEnd, OnRoundEndReceived);
    }

    private void OnPlayerStatusReceived()
    {
        Context.Read(playerStatus);
        // Index 5 is handled as a song-start signal rather than a player slot: the first one
        // starts the song and resumes status updates, and later ones are only logged.
        if (playerStatus.PlayerIndex == 5)
        {
            if (!songStarted)
            {
                gameManager.StartSong();
                songStarted = true;
                updatesPaused = false;
            }
            else
            {
                UnityEngine.Debug.LogError("Received too many song start packets!");
            }
        }
        else
        {
            // Player statuses that arrive before the song starts are discarded.
            if (!songStarted)
            {
                return;
            }
            // Statuses for the local player's own index are logged and not applied.
            if (playerStatus.PlayerIndex == OnlineLobby.Instance.LocalPlayerIndex)
            {
                UnityEngine.Debug.Log("Received gameplay update for local player!");
            }
            else if (IsPlayerIndexInRange(playerStatus.PlayerIndex))
            {
                gameManager.players[playerStatus.PlayerIndex].ApplyRemoteStatus(playerStatus);
            }
        }
    }

    public void SendGameplayUpdate(int state, bool flag = false, int valueA = 0, int valueB = 0, float time = 0f)
    {
        // State is cast to a byte without a check, so 300 becomes 44. This method differs from
        // SendSceneState only in using ReliableSequenced delivery.
        snapshot.percent = (byte)state;
        snapshot.soloActive = flag;
        snapshot.soloPoints = valueA;
        snapshot.soloSize = valueB;
        snapshot.soloEndTime = time;
        OnlineLobby.Instance.Send(snapshot, DeliveryMode.ReliableSequenced, 0);
    }

    public override void ShowPauseMenu()
    {
        // Switches the scene's PauseMenu to the host layout, and does nothing if there is none.
        PauseMenu pauseMenu = UnityEngine.Object.FindObjectOfType<PauseMenu>();
        if (pauseMenu)
        {
            pauseMenu.SetHostMenu();
        }
    }

    public override void OnSceneEventReceived(PlayerStatusMessage message)
    {
    }

    private void OnProfileReceived()
    {
        Context.Read(profile);
        // The received profile replaces the matching player in the versus scoring data.
        VersusScoring.ReplaceWithRemotePlayer(profile);
    }

    public override void Tick()
    {
        // Setup phase, which runs every tick until the song has started and a GameManager is
        // cached.
        if (!songStarted || !gameManager)
        {
            // Nothing is looked up while a scene fade is in progress.
            if (FadeBehaviour.Instance.isFading)
            {
                return;
            }
            if (!gameManager)
            {
                GameObject gameObject = GameObject.Find("Game Manager");
                if (gameObject)
                {
                    gameManager = gameObject.GetComponent<GameManager>();
                }
            }
            // Spectators have no local player; everyone else takes the slot at LocalPlayerIndex.
            if (localPlayer == null && !OnlineLobby.Instance.IsSpectator && gameManager != null && gameManager.players != null && gameManager.players.Length != 0)
            {
                localPlayer = gameManager.players[OnlineLobby.Instance.LocalPlayerIndex];
            }
            // startSent limits the start request to once per ResetState; songStarted is set only
            // by the index-5 status handler.
            if (gameManager != null && (localPlayer != null || OnlineLobby.Instance.IsSpectator) && !startSent)
            {
                startSent = true;
                OnlineLobby.Instance.SendStart();
                return;
            }
        }
        else if (gameManager.songEnded)
        {
            // endHandled makes this step run once per song: spectators send a start request, and
            // players send their own stats inside the profile.
            if (!endHandled)
            {
                endHandled = true;
                updatesPaused = true;
                if (OnlineLobby.Instance.IsSpectator)
                {
                    OnlineLobby.Instance.SendStart();
                    return;
                }
                profile.PlayerStats = VersusScoring.PlayerStats[OnlineLobby.Instance.LocalPlayerIndex];
                OnlineLobby.Instance.Send(profile, DeliveryMode.ReliableOrdered, 0);
            }
        }
        else if (!updatesPaused && !OnlineLobby.Instance.IsSpectator)
        {
            // The status is rewritten every tick but sent only when it changed or the interval has
            // elapsed. For example, at songTime 5.3 with nextStatusTime 4.0 it is sent, and the
            // next periodic send falls due at 7.3.
            localPlayer.WriteStatus(playerStatus);
            if (gameManager.songTime >= nextStatusTime || playerStatus.HasChanged())
            {
                nextStatusTime = gameManager.songTime + StatusInterval;
                OnlineLobby.Instance.Send(playerStatus, DeliveryMode.Sequenced, 0);
            }
        }
    }

    private void OnRoundEndReceived()
    {
        // Follows the same pattern as snapshots: read into the reused packet, drop indices outside
        // players, then notify that player.
        Context.Read(roundEnd);
        if (!IsPlayerIndexInRange(roundEnd.PlayerIndex))
        {
            return;
        }
        gameManager.players[roundEnd.PlayerIndex].OnRoundEnd();
    }

    public override void ResetState()
    {
        songStarted = false;
        startSent = false;
        gameManager = null;
        localPlayer = null;
        endHandled = false;
        // Setting nextStatusTime to the interval makes the first periodic status send fall due at
        // song time 2.0.
        nextStatusTime = StatusInterval;
        // Also clears the chart's loaded flag in the global settings.
        GlobalVariables.instance.chartSettings.IsLoaded = false;
    }

    public override bool HandleCommand(GameCommand command)
    {
        // Updates pause for every command; only an unrecognized command unpauses them and returns
        // false.
        updatesPaused = true;
        if (command == GameCommand.EndSong)
        {
            // Each handled command drops the cached GameManager and local player, so Tick looks
            // them up again in the next scene.
            gameManager = null;
            localPlayer = null;
            UnityEngine.Object.FindObjectOfType<GameManager>().FinishSongToEnd();
            return true;
        }
        if (command == GameCommand.Restart)
        {
            gameManager = null;
            localPlayer = null;
            FadeBehaviour.Instance.FadeIntoSceneTransitionNoDestroy("Gameplay", 0f);
            return true;
        }
        if (command == GameCommand.NextSong)
        {
            gameManager = null;
            localPlayer = null;
            // The pre-increment advances setlistIndex first, so from index 0 it loads the buffer
            // entry at 1 before the Gameplay scene reloads.
            GlobalVariables.instance.trackMetaData = SongLibrary.SongBuffer[++GlobalVariables.instance.setlistIndex];
            FadeBehaviour.Instance.FadeIntoSceneTransitionNoDestroy("Gameplay", 0f);
            return true;
        }
        if (command != GameCommand.ReturnToMenu)
        {
            updatesPaused = false;
        }
        else
        {
            gameManager = null;
            localPlayer = null;
            // Returning to the menu restores the FPS cap, turns practice off, rewinds the setlist,
            // clears the recent lists and unloads audio before fading to Main Menu.
            GlobalVariables.instance.isReturningToMenu = true;
            GlobalVariables.instance.ApplyFPSCap(true);
            GlobalVariables.instance.isPracticeEnabled = false;
            GlobalVariables.instance.setlistIndex = 0;
            SongLibrary.ClearRecentLists();
            BassAudioManager.instance.Unload();

            FadeBehaviour.Instance.FadeIntoSceneTransitionNoDestroy("Main Menu", 0f);
            return true;
        }

        return false;
    }

    public void SendSceneState(int state, bool flag = false, int valueA = 0, int valueB = 0, float time = 0f)
    {
        // Packs the values the same way as SendGameplayUpdate but sends them ReliableOrdered.
        snapshot.percent = (byte)state;
        snapshot.soloActive = flag;
        snapshot.soloPoints = valueA;
        snapshot.soloSize = valueB;
        snapshot.soloEndTime = time;
        OnlineLobby.Instance.Send(snapshot, DeliveryMode.ReliableOrdered, 0);
    }

    private PlayerStatus playerStatus = new PlayerStatus();

    private GameManager gameManager;

    private BasePlayer localPlayer;

    private bool songStarted;

    private bool startSent;

    private bool endHandled;

    /// <summary>
    /// True while Tick does not send status: it is set at song end and by HandleCommand, and
    /// cleared at song start.
    /// </summary>
    private bool updatesPaused;

    /// <summary>
    /// The song time at or after which the next periodic status send is due.
    /// </summary>
    private double nextStatusTime;

    private const double StatusInterval = 2.0;

    private SoloSnapshot snapshot = new SoloSnapshot();

    private PlayerProfile2 profile = new PlayerProfile2();

    private RoundEndPacket roundEnd = new RoundEndPacket();
}
