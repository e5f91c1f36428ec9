using System.Collections.Generic;
using StrikeCore;
using UnityEngine;

// DrumsPlayer's state: the notes in its hit window, the pads hit, their velocities, dynamics, drum lanes (rolls) and fills.
public partial class DrumsPlayer
{
    // A lane's note passed unplayed still counts when its pad was hit this recently (seconds); a double lane must go
    // round its pads this fast.
    private const double laneHitWindow = 0.25;

    private const double DoubleStrumSensitivity = 0.5;

    // When star power becomes ready, the fills starting within a second (or within their own length) are hidden.
    private const float markerLookahead = 4f;

    private const float hitDetectionAdvanceOffset = 1f;

    // Hits that play no note count as overhits (else they are let go, and between notes play freestyle sounds).
    public bool eagerPlayerTimeEnable;

    // A ghost or an accent played at the wrong dynamic is not a hit.
    public bool strictDynamics;

    // Precision mode: the sidebars show it.
    public bool isPro;

    // Accents and ghost notes played at their dynamic.
    public int strumScore { get => multiplierAccumulator; set => multiplierAccumulator = value; }

    public int tapScore { get => multiplierModulo; set => multiplierModulo = value; }

    [SerializeField]
    private TrackSidebarColoring trackSidebarLeft;

    [SerializeField]
    private TrackSidebarColoring trackSidebarRight;

    // Shakes the highway on a kick.
    [SerializeField]
    private CameraShake trackShaker;

    // The neck's hit flames take the notes' colour (else the accent colour).
    private bool noteHitColor = true;

    // The notes in the hit window, earliest first (BasePlayer.notes is the whole track).
    private new readonly List<Note> notes = new List<Note>();

    // The pads hit this frame before cymbals fold into pads (for freestyle sounds), and the controller's pads held.
    private ushort analogInput;

    private ushort inputHeldTracker;

    private LaneVelocities FastColorSimulator;

    // The profile's dynamics threshold: ghost notes below it, accents at or above it.
    private uint playerFretMin;

    private bool isLefty;

    // Pro drums: cymbals are not folded into pads.
    private bool isLaneLess;

    // Pads from the controller's buttons, else from velocity axes.
    private bool usesControllerInput;

    private bool hasFaceOff;

    private bool isSingleTrack;

    private float vrSpawnH;

    private float vrSpawnW;

    // The pads of the drum lane being played, those not yet hit in its current round, and whether it is a double lane.
    private ushort expectedNoteMask;

    private ushort normalLaneTokens;

    private bool hasValidPlayerState;

    // The last lane hit, the lane's end, the start of the lane's current round.
    private double timeOfLastNoteComplete;

    private double timeOfLastStrum;

    private double timeOfLastTap;

    // Lane notes let pass in a row, and notes off the lane played during it.
    private uint tappingToken;

    private uint strummingToken;

    // A kick forgiven during a double lane; the lane's last note reached.
    private bool performedRuntimeStrum;

    private bool performedRuntimeTap;

    private bool hasDifferentIdleAnimations;

    // The pads (red and green cymbal) a lefty player may hit together off the notes.
    private uint idleAnimationTrigger;

    private bool inputSuspended;

    private bool pendingMiss;

    // How early the last note was hit, in seconds.
    private float timeSinceNoteHappen;

    // Extra points for a cymbal (ApplyScoreMultipliers).
    private ushort starPowerPoints;

    private int noteCount => notes.Count;

    // Star power is ready: a fill's activation note deploys it.
    private bool calculatedEarlyHit => starPower >= 0.5f && !isStarPowerActive;

    // AdvanceTime's names for the star power bar and its being active.
    private float prevAudioSongTime => starPower;

    private bool consumeHold => isStarPowerActive;

    // In the drum trainer every hit plays its drum sample and the drum stem stays quiet.
    private bool freestyleActive => GlobalVariables.instance.gameMode == GameMode.DrumTrainer;

    // Stems don't drop on a miss: the drum stem stays at full volume.
    private bool restoreStemVolume => !SettingsController.IsFxEnabled;

    // The song's drum stems: 1 (drums), 2 (kick and kit), 3 (kick, snare, kit) or 4 (kick, snare, toms, cymbals).
    private int audioPartIndex => BassAudioManager.instance.CountActiveStreams(Chart.Instrument2.Drums);

    // Notes past the hit window go to the lane rules (HandleDoubleLaneHit); the window's notes are gathered for UpdateScore.
    // A bot plays each note on time.
    protected override void MissPassedNotes(double time)
    {
        notes.Clear();
        for (int i = noteIndex; i < base.notes.Count && base.notes[i].Time - (IsBot ? 0f : HitWindow) <= time; i++)
        {
            Note note = base.notes[i];
            if (!note.IsPlayable)
            {
                continue;
            }
            if (note.Time + HitWindow < time)
            {
                HandleDoubleLaneHit(note);
            }
            else
            {
                notes.Add(note);
            }
        }
    }

    // A pad's velocity (0-127) of its last hit, -1 for none.
    private partial struct LaneVelocities
    {
        // Red, yellow, blue and green pads.
        public int r;

        public int g;

        public int b;

        public int y;

        public int bl;

        // Yellow, blue and green cymbals.
        public int replaceOpenNote;

        public int p;

        public int o;
    }
}
