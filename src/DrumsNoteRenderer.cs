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
		this.isFlipped = true;
	}

	protected override void CreateNoteObjects()
	{
		base.CreateNoteObjects();
		this.CreateLaneObjects();
		foreach (INoteView noteView in this.noteViews)
		{
			DrumsNoteContainer drumsNoteContainer = (DrumsNoteContainer)noteView;
			drumsNoteContainer.IsMuted = this.basePlayer.playerStuff.playerProfile.drumDynamicsHidden;
			drumsNoteContainer.IsMirrored = this.basePlayer.playerStuff.playerProfile.squareTomNotes;
		}
	}

	protected override Vector3 GetNotePosition(int lane, float z)
	{
		if (lane != 4)
		{
			return base.GetNotePosition(lane, z);
		}
		return new Vector3(0f, 0f, z);
	}

	protected override void Update()
	{
		if (this.basePlayer.notes == null)
		{
			return;
		}
		if (this.basePlayer.Sustains != null && this.extraNoteGroups.Count == 0)
		{
			this.extraNoteGroups.Add(this.basePlayer.Sustains);
		}
		this.UpdateWindowBeats();
		int shownNotes = 0;
		int j = this.noteIndex;
		Vector3 position = Vector3.zero;
		while (shownNotes < this.maxNoteCount && j < this.basePlayer.notes.Count)
		{
			Note note = this.basePlayer.notes[j];
			if (note.Time - this.gameManager.currentTime >= this.visibleDuration)
			{
				break;
			}
			float noteZ = NoteMath.TimeToPosition(note.Time, this.gameManager.currentTime, this.hitOffset, this.noteSpeed);
			if (j == this.noteIndex && note.Time < this.windowStartBeat)
			{
				this.noteIndex++;
				j = this.noteIndex;
			}
			else if (note.IsNotPlayable)
			{
				j++;
			}
			else
			{
				if (note.IsValidTarget())
				{
					int lane = this.GetLaneIndex(note.FretMask);
					this.noteObjects[shownNotes].SetActive(!this.hasModChart);
					DrumsNoteContainer drumsNoteContainer = this.noteViews[shownNotes] as DrumsNoteContainer;
					drumsNoteContainer.ApplyBrightness = this.basePlayer.activationLanesEnabled;
					if (lane == 4)
					{
						position.x = 0f;
					}
					else
					{
						position.x = this.firstNoteXPos + this.noteSpacing * (float)lane;
					}
					position.z = noteZ;
					drumsNoteContainer.ShowPongNote(position, lane, note, this.basePlayer.isStarPowerActive, false);
					shownNotes++;
				}
				j++;
			}
		}
		int shownActivations = 0;
		int shownLanes = 0;
		ValueTuple<int, int> laneRange = this.GetVisibleRange<DrumLaneSection>(this.basePlayer.DrumLanes, ref this.laneCursor);
		int laneStart = laneRange.Item1;
		int laneEnd = laneRange.Item2;
		if (laneStart != -1)
		{
			shownLanes = this.RenderNotes<DrumLaneSection>(this.basePlayer.DrumLanes, this.laneObjects, this.laneRenderers, laneStart, laneEnd, 0);
		}
		if (this.extraNoteGroups.Count > 0)
		{
			shownLanes = this.RenderNotes<NoteData>(this.extraNoteGroups, this.laneObjects, this.laneRenderers, 0, 1, shownLanes);
		}
		if (this.basePlayer.activationLanesEnabled)
		{
			ValueTuple<int, int> activationRange = this.GetVisibleRange<ChartNote>(this.basePlayer.DrumFills, ref this.activationCursor);
			int activationStart = activationRange.Item1;
			int activationEnd = activationRange.Item2;
			if (activationStart != -1)
			{
				for (int i = activationStart; i <= activationEnd; i++)
				{
					if (this.basePlayer.DrumFills[i].IsActive)
					{
						break;
					}
					activationStart++;
				}
				if (activationStart <= activationEnd)
				{
					shownActivations = this.RenderNotes<ChartNote>(this.basePlayer.DrumFills, this.activationObjects, this.activationRenderers, activationStart, activationEnd, 0);
				}
			}
		}
		BaseNoteRenderer.DeactivateRemaining(this.noteObjects, shownNotes);
		BaseNoteRenderer.DeactivateRemaining(this.laneObjects, shownLanes);
		BaseNoteRenderer.DeactivateRemaining(this.activationObjects, shownActivations);
	}

	public override void Reset()
	{
		this.laneCursor = 0;
		this.activationCursor = 0;
		base.Reset();
	}

	private void CreateLaneObjects()
	{
		this.laneSpriteSize = new Vector2(0.25f, 100f);
		this.laneObjects = new GameObject[this.laneCount2];
		this.laneRenderers = new SpriteRenderer[this.laneCount2];
		for (int i = 0; i < this.laneObjects.Length; i++)
		{
			this.laneObjects[i] = UnityEngine.Object.Instantiate<GameObject>(this.laneModel, Vector3.zero, this.laneModel.transform.rotation);
			this.laneObjects[i].SetActive(false);
			this.laneObjects[i].transform.parent = base.transform;
			this.laneRenderers[i] = this.laneObjects[i].GetComponentInChildren<SpriteRenderer>();
			this.laneRenderers[i].sortingOrder = -1000;
			this.laneRenderers[i].size = this.laneSpriteSize;
		}
		this.activationObjects = new GameObject[this.activationCount];
		this.activationRenderers = new SpriteRenderer[this.activationCount];
		for (int j = 0; j < this.activationObjects.Length; j++)
		{
			this.activationObjects[j] = UnityEngine.Object.Instantiate<GameObject>(this.activationModel, Vector3.zero, this.activationModel.transform.rotation);
			this.activationObjects[j].SetActive(false);
			this.activationObjects[j].transform.parent = base.transform;
			this.activationRenderers[j] = this.activationObjects[j].GetComponentInChildren<SpriteRenderer>();
			this.activationRenderers[j].sortingOrder = -10000;
			this.activationRenderers[j].size = this.laneSpriteSize;
		}
	}

	protected override float GetNoteSpriteWidth(int lane)
	{
		if (lane != 4)
		{
			return base.GetNoteSpriteWidth(lane);
		}
		return this.defaultNoteWidth * 4f;
	}

	protected override Color GetNoteColor(ushort fretMask)
	{
		switch (fretMask)
		{
		case 1:
			return ColorSource.redColor;
		case 2:
			return ColorSource.yellowColor;
		case 4:
			return ColorSource.blueColor;
		case 8:
			return ColorSource.greenColor;
		case 128:
			return ColorSource.kickColor;
		case 16:
			return ColorSource.yellowCymbalColor;
		case 32:
			return ColorSource.blueCymbalColor;
		case 64:
			return ColorSource.greenCymbalColor;
		default:
			return Color.white;
		}
	}

	protected Color GetLegacyColor(ushort fretMask)
	{
		switch (fretMask)
		{
		case 1:
			return ColorSource.blueColor;
		case 2:
			return ColorSource.yellowColor;
		case 4:
			return ColorSource.redColor;
		case 8:
			return ColorSource.kickColor;
		case 128:
			return ColorSource.greenColor;
		case 16:
			return ColorSource.yellowCymbalColor;
		case 32:
			return ColorSource.redCymbalColor;
		case 64:
			return ColorSource.greenCymbalColor;
		default:
			return Color.white;
		}
	}

	protected override int GetLaneIndex(ushort fretMask)
	{
		if (this.isFlipped)
		{
			return this.GetLegacyLaneIndex(fretMask);
		}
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

	protected int laneCount2 = 32;

	protected GameObject[] laneObjects;

	protected SpriteRenderer[] laneRenderers;

	protected int laneCursor;

	protected int activationCount = 32;

	protected GameObject[] activationObjects;

	protected SpriteRenderer[] activationRenderers;

	protected int activationCursor;

	protected List<NoteData> extraNoteGroups = new List<NoteData>();
}
