/*
 * Draws a drum chart on a note highway, adding to the base renderer a kick lane centred at x = 0,
 * lane bars and activation bars. Each Update walks the player's notes from the shared noteIndex
 * cursor and places at most maxNoteCount pooled note views. It then fills one pool with drum lane
 * sections and sustain groups, and another with the active part of the fill list. Each pool is
 * deactivated beyond its shown count. CreateNoteObjects must run before Update, because it builds
 * the lane and activation pools.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DrumsNoteRenderer : BaseNoteRenderer
{
	protected override void Start()
	{
		base.Start();
	}

	protected override void FlipNotePositions()
	{
		// Only sets a flag. GetLaneIndex reads it on every lookup, so the reversed lane mapping
		// applies to all later placements.
		isFlipped = true;
	}

	protected override void CreateNoteObjects()
	{
		base.CreateNoteObjects();
		CreateLaneObjects();
		// The hard cast throws if the base creates a view of any other type.
		foreach (INoteView noteView in noteViews)
		{
			DrumsNoteContainer drumsNoteContainer = (DrumsNoteContainer)noteView;
			drumsNoteContainer.IsMuted = basePlayer.playerStuff.playerProfile.drumDynamicsHidden;
			drumsNoteContainer.IsMirrored = basePlayer.playerStuff.playerProfile.squareTomNotes;
		}
	}

	protected override Vector3 GetNotePosition(int lane, float z)
	{
		// Lane 4 (masks 128 and 32768) is centred at x = 0 instead of using the base lane spacing.
		if (lane != 4)
		{
			return base.GetNotePosition(lane, z);
		}
		return new Vector3(0f, 0f, z);
	}

	protected override void Update()
	{
		if (basePlayer.notes == null)
		{
			return;
		}
		// Because it checks for an empty list, the sustains group is added only once, on the first
		// frame it is non-null.
		if (basePlayer.Sustains != null && extraNoteGroups.Count == 0)
		{
			extraNoteGroups.Add(basePlayer.Sustains);
		}
		UpdateWindowBeats();
		int shownNotes = 0;
		int j = noteIndex;
		Vector3 position = Vector3.zero;
		while (shownNotes < maxNoteCount && j < basePlayer.notes.Count)
		{
			Note note = basePlayer.notes[j];
			if (note.Time - gameManager.displayTime >= visibleDuration)
			{
				break;
			}
			float noteZ = NoteMath.TimeToPosition(note.Time, gameManager.displayTime, hitOffset, noteSpeed);
			// A note that is earlier than the window moves the cursor only when it sits at the
			// cursor. For example, noteIndex 3 becomes 4, and later frames start there.
			if (j == noteIndex && note.Time < windowStartBeat)
			{
				noteIndex++;
				j = noteIndex;
			}
			else if (note.IsNotPlayable)
			{
				// Unplayable notes are skipped without moving the cursor or using a view slot.
				j++;
			}
			else
			{
				// An invalid target still advances j but takes no slot, so shownNotes counts only
				// placed notes.
				if (note.IsValidTarget())
				{
					int lane = GetLaneIndex(note.FretMask);
					// When a mod chart is present the note is hidden but still positioned.
					noteObjects[shownNotes].SetActive(!hasModChart);
					DrumsNoteContainer drumsNoteContainer = noteViews[shownNotes] as DrumsNoteContainer;
					drumsNoteContainer.ApplyBrightness = basePlayer.activationLanesEnabled;
					if (lane == 4)
					{
						position.x = 0f;
					}
					else
					{
						// For example, lane 2 gives x = firstNoteXPos + 2 * noteSpacing.
						position.x = firstNoteXPos + noteSpacing * lane;
					}
					position.z = noteZ;
					drumsNoteContainer.PlaceNote(position, lane, note, basePlayer.isStarPowerActive, false);
					shownNotes++;
				}
				j++;
			}
		}
		int shownActivations = 0;
		int shownLanes = 0;
		// A start of -1 means nothing is visible. The cursor is passed by ref so the search
		// carries over between frames.
		ValueTuple<int, int> laneRange = GetVisibleRange<DrumLaneSection>(basePlayer.DrumLanes, ref laneCursor);
		int laneStart = laneRange.Item1;
		int laneEnd = laneRange.Item2;
		if (laneStart != -1)
		{
			shownLanes = RenderNotes<DrumLaneSection>(basePlayer.DrumLanes, laneObjects, laneRenderers, laneStart, laneEnd, 0);
		}
		if (extraNoteGroups.Count > 0)
		{
			// Passing shownLanes as the starting slot places the sustains in the same pool after
			// the lane sections.
			shownLanes = RenderNotes<NoteData>(extraNoteGroups, laneObjects, laneRenderers, 0, 1, shownLanes);
		}
		if (basePlayer.activationLanesEnabled)
		{
			ValueTuple<int, int> activationRange = GetVisibleRange<ChartNote>(basePlayer.DrumFills, ref activationCursor);
			int activationStart = activationRange.Item1;
			int activationEnd = activationRange.Item2;
			if (activationStart != -1)
			{
				// Skips inactive fills at the front until the first active one. Inactive fills
				// after that one stay in the range.
				for (int i = activationStart; i <= activationEnd; i++)
				{
					if (basePlayer.DrumFills[i].IsActive)
					{
						break;
					}
					activationStart++;
				}
				if (activationStart <= activationEnd)
				{
					shownActivations = RenderNotes<ChartNote>(basePlayer.DrumFills, activationObjects, activationRenderers, activationStart, activationEnd, 0);
				}
			}
		}
		// Pool entries past each shown count are turned off, so views left over from the last
		// frame disappear.
		BaseNoteRenderer.DeactivateRemaining(noteObjects, shownNotes);
		BaseNoteRenderer.DeactivateRemaining(laneObjects, shownLanes);
		BaseNoteRenderer.DeactivateRemaining(activationObjects, shownActivations);
	}

	public override void Reset()
	{
		// Both cursors go back to the start so the next search scans from the first section again.
		laneCursor = 0;
		activationCursor = 0;
		base.Reset();
	}

	private void CreateLaneObjects()
	{
		// The same 0.25 by 100 size is used for lane and activation sprites.
		laneSpriteSize = new Vector2(0.25f, 100f);
		laneObjects = new GameObject[laneObjectCount];
		laneRenderers = new SpriteRenderer[laneObjectCount];
		for (int i = 0; i < laneObjects.Length; i++)
		{
			laneObjects[i] = UnityEngine.Object.Instantiate<GameObject>(laneModel, Vector3.zero, laneModel.transform.rotation);
			laneObjects[i].SetActive(false);
			laneObjects[i].transform.parent = base.transform;
			laneRenderers[i] = laneObjects[i].GetComponentInChildren<SpriteRenderer>();
			laneRenderers[i].sortingOrder = -1000;
			laneRenderers[i].size = laneSpriteSize;
		}
		activationObjects = new GameObject[activationCount];
		activationRenderers = new SpriteRenderer[activationCount];
		for (int j = 0; j < activationObjects.Length; j++)
		{
			activationObjects[j] = UnityEngine.Object.Instantiate<GameObject>(activationModel, Vector3.zero, activationModel.transform.rotation);
			activationObjects[j].SetActive(false);
			activationObjects[j].transform.parent = base.transform;
			activationRenderers[j] = activationObjects[j].GetComponentInChildren<SpriteRenderer>();
			// Sorting at -10000 keeps activation bars beneath lane bars (-1000).
			activationRenderers[j].sortingOrder = -10000;
			activationRenderers[j].size = laneSpriteSize;
		}
	}

	protected override float GetNoteSpriteWidth(int lane)
	{
		if (lane != 4)
		{
			return base.GetNoteSpriteWidth(lane);
		}
		// The kick note spans four default note widths.
		return defaultNoteWidth * 4f;
	}

	protected override Color GetNoteColor(ushort fretMask)
	{
		// Only single-bit masks get a colour; any combined mask falls through to white.
		switch (fretMask)
		{
		case 1:
			return Palette.DrumNoteTomRed;
		case 2:
			return Palette.DrumNoteTomYellow;
		case 4:
			return Palette.DrumNoteTomBlue;
		case 8:
			return Palette.DrumNoteTomGreen;
		case 128:
			return Palette.DrumNoteKick;
		case 16:
			return Palette.DrumNoteCymYellow;
		case 32:
			return Palette.DrumNoteCymBlue;
		case 64:
			return Palette.DrumNoteCymGreen;
		default:
			return Color.white;
		}
	}

	/// <summary>
	/// Same bits as GetNoteColor in a different palette order, for example 1 gives the blue tom and
	/// 8 gives the kick.
	/// </summary>
	protected Color GetLegacyColor(ushort fretMask)
	{
		switch (fretMask)
		{
		case 1:
			return Palette.DrumNoteTomBlue;
		case 2:
			return Palette.DrumNoteTomYellow;
		case 4:
			return Palette.DrumNoteTomRed;
		case 8:
			return Palette.DrumNoteKick;
		case 128:
			return Palette.DrumNoteTomGreen;
		case 16:
			return Palette.DrumNoteCymYellow;
		case 32:
			return Palette.DrumNoteCymRed;
		case 64:
			return Palette.DrumNoteCymGreen;
		default:
			return Color.white;
		}
	}

	protected override int GetLaneIndex(ushort fretMask)
	{
		if (isFlipped)
		{
			return GetLegacyLaneIndex(fretMask);
		}
		// A tom bit and its cymbal bit share a lane, for example 2 and 16 both give lane 1.
		// Unknown masks return -1.
		switch (fretMask)
		{
		case 1:
			return 0;
		case 2:
		case 16:
			return 1;
		case 4:
		case 32:
			return 2;
		case 8:
		case 64:
			return 3;
		case 128:
		case 32768:
			return 4;
		default:
			return -1;
		}
	}

	protected int GetLegacyLaneIndex(ushort fretMask)
	{
		// Reverses lanes 0 to 3, so mask 1 gives lane 3. The kick stays in lane 4.
		switch (fretMask)
		{
		case 1:
			return 3;
		case 2:
		case 16:
			return 2;
		case 4:
		case 32:
			return 1;
		case 8:
		case 64:
			return 0;
		case 128:
		case 32768:
			return 4;
		default:
			return -1;
		}
	}

	[SerializeField]
	protected GameObject activationModel;

	[SerializeField]
	protected GameObject laneModel;

	private Vector2 laneSpriteSize;

	private bool isFlipped;

	/// <summary>
	/// Pool size: no more than this many lane bars can show in one frame.
	/// </summary>
	protected int laneObjectCount = 32;

	protected GameObject[] laneObjects;

	protected SpriteRenderer[] laneRenderers;

	protected int laneCursor;

	protected int activationCount = 32;

	protected GameObject[] activationObjects;

	protected SpriteRenderer[] activationRenderers;

	protected int activationCursor;

	/// <summary>
	/// Holds at most the player's sustains, which are drawn as lane bars.
	/// </summary>
	protected List<NoteData> extraNoteGroups = new List<NoteData>();
}
