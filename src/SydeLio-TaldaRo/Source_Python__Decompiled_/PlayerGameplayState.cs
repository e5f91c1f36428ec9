using System;
using UnityEngine;

public class PlayerGameplayState : GameplayStateBase
{
    private void OnSnapshotReceived()
    {
        this.GetContext().Read<SoloSnapshot>(this.snapshot);
        if (!this.IsPlayerIndexInRange((int)this.snapshot.PlayerIndex))
        {
            return;
        }
        this.gameManager.players[(int)this.snapshot.PlayerIndex].soloCounter.ApplySnapshot(this.snapshot);
    }

    private bool IsPlayerIndexInRange(int index)
    {
        return this.gameManager && this.gameManager.players != null && index >= 0 && index < this.gameManager.players.Length;
    }

    public override void HideScoreSlot(int playerIndex)
    {
        if (!this.gameManager)
        {
            return;
        }
        if (this.gameManager.players != null && playerIndex < this.gameManager.players.Length)
        {
            this.gameManager.players[playerIndex].gameObject.SetActive(false);
            if (GlobalVariables.instance.gameMode == default(StrikeCore.GameMode))
            {
                this.gameManager.GetComponent<ScoreManager>().HideScoreSlot(playerIndex);
                return;
            }
            this.gameManager.GetComponent<ScoreManager_Versus>().HidePlayerSlot(playerIndex);
        }
    }

    public void SendRoundEnd()
    {
        OnlineLobby.Instance.Send(this.roundEnd, DeliveryMode.ReliableOrdered, 0);
    }

    protected override void RegisterHandlers()
    {
        EventManager.Register(EventCode.PlayerStatus, new ActionCallback(this.OnPlayerStatusReceived));
        EventManager.Register(EventCode.PlayerProfile, new ActionCallback(this.OnProfileReceived));
        EventManager.Register(EventCode.SoloSnapshot, new ActionCallback(this.OnSnapshotReceived));
        EventManager.Register(EventCode.RoundEnd, new ActionCallback(this.OnRoundEndReceived));
    }

    private void OnPlayerStatusReceived()
    {
        this.GetContext().Read<PlayerStatus>(this.playerStatus);
        if (this.playerStatus.PlayerIndex == 5)
        {
            if (!this.songStarted)
            {
                this.gameManager.StartSong();
                this.songStarted = true;
                this.updatesPaused = false;
            }
            else
            {
                UnityEngine.Debug.LogError("Received too many song start packets!");
            }
        }
        else
        {
            if (!this.songStarted)
            {
                return;
            }
            if (this.playerStatus.PlayerIndex == OnlineLobby.Instance.LocalPlayerIndex)
            {
                UnityEngine.Debug.Log("Received gameplay update for local player!");
            }
            else if (this.IsPlayerIndexInRange((int)this.playerStatus.PlayerIndex))
            {
                this.gameManager.players[(int)this.playerStatus.PlayerIndex].ApplyRemoteStatus(this.playerStatus);
            }
        }
    }

    public void SendGameplayUpdate(int state, bool flag = false, int valueA = 0, int valueB = 0, float time = 0f)
    {
        this.snapshot.State = (byte)state;
        this.snapshot.Flag = flag;
        this.snapshot.ValueA = valueA;
        this.snapshot.ValueB = valueB;
        this.snapshot.Time = time;
        OnlineLobby.Instance.Send(this.snapshot, DeliveryMode.ReliableSequenced, 0);
    }

    public override void ShowPauseMenu()
    {
        PauseMenu x = UnityEngine.Object.FindObjectOfType<PauseMenu>();
        if (x)
        {
            x.SetHostMenu();
        }
    }

    public override void OnSceneEventReceived(PlayerStatusMessage message)
    {
    }

    private void OnProfileReceived()
    {
        this.GetContext().Read<PlayerProfile2>(this.profile);
        VersusScoring.ReplaceWithRemotePlayer(this.profile);
    }

    public override void Tick()
    {
        if (!this.songStarted || !this.gameManager)
        {
            if (FadeBehaviour.Instance.isFading)
            {
                return;
            }
            if (!this.gameManager)
            {
                GameObject gameObject = GameObject.Find("Game Manager");
                if (gameObject)
                {
                    this.gameManager = gameObject.GetComponent<GameManager>();
                }
            }
            if (this.localPlayer == null && !OnlineLobby.Instance.IsSpectator && this.gameManager != null && this.gameManager.players != null && this.gameManager.players.Length != 0)
            {
                this.localPlayer = this.gameManager.players[OnlineLobby.Instance.LocalPlayerIndex];
            }
            if (this.gameManager != null && (this.localPlayer != null || OnlineLobby.Instance.IsSpectator) && !startSent)
            {
                this.startSent = true;
                OnlineLobby.Instance.SendStart();
                return;
            }
        }
        else if (this.gameManager.songEnded)
        {
            if (!this.endHandled)
            {
                this.endHandled = true;
                this.updatesPaused = true;
                if (OnlineLobby.Instance.IsSpectator)
                {
                    OnlineLobby.Instance.SendStart();
                    return;
                }
                this.profile.PlayerStats = VersusScoring.PlayerStats[OnlineLobby.Instance.LocalPlayerIndex];
                OnlineLobby.Instance.Send(this.profile, DeliveryMode.ReliableOrdered, 0);
            }
        }
        else if (!this.updatesPaused && !OnlineLobby.Instance.IsSpectator)
        {
            this.localPlayer.WriteStatus(this.playerStatus);
            if (this.gameManager.songTime >= this.nextStatusTime || this.playerStatus.HasChanged())
            {
                this.nextStatusTime = this.gameManager.songTime + 2.0;
                OnlineLobby.Instance.Send(this.playerStatus, DeliveryMode.Sequenced, 0);
            }
        }
    }

    private void OnRoundEndReceived()
    {
        this.GetContext().Read<RoundEndPacket>(this.roundEnd);
        if (!this.IsPlayerIndexInRange((int)this.roundEnd.PlayerIndex))
        {
            return;
        }
        this.gameManager.players[(int)this.roundEnd.PlayerIndex].OnRoundEnd();
    }

    public override void ResetState()
    {
        this.songStarted = false;
        this.startSent = false;
        this.gameManager = null;
        this.localPlayer = null;
        this.endHandled = false;
        this.nextStatusTime = 2.0;
        GlobalVariables.instance.chartSettings.isReady = false;
    }

    public override bool HandleCommand(GameCommand command)
    {
        this.updatesPaused = true;
        if (command == GameCommand.EndSong)
        {
            this.gameManager = null;
            this.localPlayer = null;
            UnityEngine.Object.FindObjectOfType<GameManager>().FinishSongToEnd();
            return true;
        }
        if (command == GameCommand.Restart)
        {
            this.gameManager = null;
            this.localPlayer = null;
            FadeBehaviour.Instance.FadeIntoSceneTransitionNoDestroy("Gameplay", 0f);
            return true;
        }
        if (command == GameCommand.NextSong)
        {
            this.gameManager = null;
            this.localPlayer = null;
            GlobalVariables.instance.trackMetaData = SongLibrary.SongBuffer[++GlobalVariables.instance.setlistIndex];
            FadeBehaviour.Instance.FadeIntoSceneTransitionNoDestroy("Gameplay", 0f);
            return true;
        }
        if (command != GameCommand.ReturnToMenu)
        {
            this.updatesPaused = false;
        }
        else
        {
            this.gameManager = null;
            this.localPlayer = null;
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
        this.snapshot.State = (byte)state;
        this.snapshot.Flag = flag;
        this.snapshot.ValueA = valueA;
        this.snapshot.ValueB = valueB;
        this.snapshot.Time = time;
        OnlineLobby.Instance.Send(this.snapshot, DeliveryMode.ReliableOrdered, 0);
    }

    private PlayerStatus playerStatus = new PlayerStatus();

    private GameManager gameManager;

    private BasePlayer localPlayer;

    private bool songStarted;

    private bool startSent;

    private bool endHandled;

    private bool updatesPaused;

    private double nextStatusTime;

    private const double StatusInterval = 2.0;

    private SoloSnapshot snapshot = new SoloSnapshot();

    private PlayerProfile2 profile = new PlayerProfile2();

    private RoundEndPacket roundEnd = new RoundEndPacket();
}
