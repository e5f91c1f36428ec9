/*
 * Part of DrumsPlayer holding its tuning constants, per-run state fields and derived flags. It
 * also holds the step that sorts upcoming notes into hittable and passed ones. The local notes
 * list hides the base-class list: MissPassedNotes rebuilds it from base.notes on each call, so it
 * reflects only the latest time passed in.
 */
using System.Collections.Generic;
using StrikeCore;
using UnityEngine;

public partial class DrumsPlayer
{
    private const double laneHitWindow = 0.25;

    private const double DoubleStrumSensitivity = 0.5;

    private const float markerLookahead = 4f;

    private const float hitDetectionAdvanceOffset = 1f;

    public bool eagerPlayerTimeEnable;

    public bool strictDynamics;

    public bool isPro;

    /// <summary>
    /// strumScore and tapScore are aliases for multiplierAccumulator and multiplierModulo, so
    /// writing either one changes those fields.
    /// </summary>
    public int strumScore { get => multiplierAccumulator; set => multiplierAccumulator = value; }

    public int tapScore { get => multiplierModulo; set => multiplierModulo = value; }

    [SerializeField]
    private TrackSidebarColoring trackSidebarLeft;

    [SerializeField]
    private TrackSidebarColoring trackSidebarRight;

    [SerializeField]
    private CameraShake trackShaker;

    private bool noteHitColor = true;

    private new readonly List<Note> notes = new List<Note>();

    private ushort analogInput;

    private ushort inputHeldTracker;

    private LaneVelocities laneVelocities;

    private uint playerFretMin;

    private bool isLefty;

    private bool isLaneLess;

    private bool usesControllerInput;

    private bool hasFaceOff;

    private bool isSingleTrack;

    private float vrSpawnH;

    private float vrSpawnW;

    private ushort expectedNoteMask;

    private ushort normalLaneTokens;

    private bool hasValidPlayerState;

    private double timeOfLastNoteComplete;

    private double timeOfLastStrum;

    private double timeOfLastTap;

    private uint tappingToken;

    private uint strummingToken;

    private bool performedRuntimeStrum;

    private bool performedRuntimeTap;

    private bool hasDifferentIdleAnimations;

    private uint idleAnimationTrigger;

    private bool inputSuspended;

    private bool pendingMiss;

    private float timeSinceNoteHappen;

    private ushort starPowerPoints;

    private int noteCount => notes.Count;

    /// <summary>
    /// True once starPower reaches 0.5, as long as star power is not already active.
    /// </summary>
    private bool canActivateStarPower => starPower >= 0.5f && !isStarPowerActive;

    private bool freestyleActive => GlobalVariables.instance.gameMode == GameMode.DrumTrainer;

    private bool restoreStemVolume => !SettingsController.MuteOnMiss;

    private int audioPartIndex => BassAudioManager.instance.CountActiveStreams(Chart.Instrument2.Drums);

    /// <summary>
    /// Scans from noteIndex and stops at the first note more than HitWindow ahead of time; bots get
    /// no look-ahead. Notes later in the list are then not examined. Unplayable notes are skipped,
    /// notes already past their window go to HandleDoubleLaneHit, and the rest are kept. With
    /// HitWindow 0.1 and time 10.0, a note at 9.85 is past, notes at 9.95 and 10.08 are kept, and a
    /// note at 10.15 ends the scan.
    /// </summary>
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

    private partial struct LaneVelocities
    {
        public int r;

        public int g;

        public int b;

        public int y;

        public int bl;

        public int replaceOpenNote;

        public int p;

        public int o;
    }
}
