/*
 * Draws a guitar lane each frame using fixed pools of note-head and sustain objects. Update walks
 * the chart from the first note still in the window, places a head for each set fret bit of each
 * visible note and a tail for each note with length, then draws bodies for held notes at the
 * strike line. Three cursors count how many objects of each pool were used this frame, and
 * whatever lies past them is deactivated afterwards. The sustain pools are built in
 * CreateNoteObjects, and Start caches sprite UV rects and the property block that the per-frame
 * code reuses.
 */
using System;
using StrikeCore;
using UnityEngine;

public class GuitarNoteRenderer : BaseNoteRenderer
{
	public float NoteVerticalOffset;

	/// <summary>
	/// Pooled sustain objects, with the body and cap renderers of each kept at the same index in
	/// the parallel arrays below; the open arrays follow the same scheme.
	/// </summary>
	protected GameObject[] sustainObjects;

	protected GameObject[] openSustainObjects;

	protected SpriteRenderer[] sustainBodyRenderers;

	protected SpriteRenderer[] sustainCapRenderers;

	protected SpriteRenderer[] openSustainBodyRenderers;

	protected SpriteRenderer[] openSustainCapRenderers;

	/// <summary>
	/// Indexed by position: 0 plain tail, 1 tap tail, 2 missed tail, 3 held body and cap, 4 open
	/// body, 5 open cap; Start reads up to index 5, so six sprites are needed.
	/// </summary>
	[SerializeField]
	protected Sprite[] Sustains;

	protected float SustainBorderRatio;

	protected float SustainPixelScale;

	private Vector4 openSustainBodyUv;

	private Vector4 openSustainCapUv;

	protected Vector4 SustainUvRectC;

	protected MaterialPropertyBlock propertyBlock;

	protected bool isGamepadMode;

	/// <summary>
	/// Per-frame cursors into the note, sustain and open sustain pools. Update resets them to zero,
	/// and every object at or past a cursor is deactivated at the end of the frame.
	/// </summary>
	private int noteObjectIndex;

	private int sustainIndex;

	private int openSustainIndex;

	/// <summary>
	/// Walking cursor over basePlayer.notes; it starts each frame at noteIndex and may move further
	/// than noteIndex, which only advances past notes that are over.
	/// </summary>
	private int currentNote;

	private int noteCount;

	/// <summary>
	/// Pool sizes; createSustainObjects allocates this many objects, and the loop checks stop
	/// drawing once a pool is full.
	/// </summary>
	protected int MaxSustains = 250;

	protected int MaxOpenSustains = 50;

	protected int SustainPropertiesId = Shader.PropertyToID("_uSustainProperties");

	protected int UvPropertiesId = Shader.PropertyToID("_uUVProperties");

	protected int TailLengthId = Shader.PropertyToID("_TailLength");

	/// <summary>
	/// Ghost fret values ease toward 1 at 20 per second, so a dip reaches 0 to 1 in 0.05 s.
	/// visibleStartTime advances by the profile note speed and stays frozen while paused.
	/// </summary>
	protected override void Update()
	{
		if (basePlayer.notes == null)
		{
			return;
		}
		for (int i = 0; i < 6; i++)
		{
			gameManager.Tracker.GhostFrets[i] = Mathf.Min(1f, Mathf.MoveTowards(gameManager.Tracker.GhostFrets[i], 1f, Time.deltaTime * 20f));
		}
		visibleStartTime += Time.deltaTime * ((NumericGameSetting<int>)basePlayer.playerStuff.playerProfile.noteSpeed).CurrentValue * (gameManager.isPaused ? 0f : 1f);
		UpdateWindowBeats();
		currentNote = noteIndex;
		noteObjectIndex = 0;
		sustainIndex = 0;
		openSustainIndex = 0;
		noteCount = basePlayer.notes.Count;
		// The loop also ends once the note pool is full, so later sustains are skipped in that
		// frame too.
		while (!isNoteLoopFinished())
		{
			Note note = basePlayer.notes[currentNote];
			if (note.Time - gameManager.displayTime >= visibleDuration)
			{
				break;
			}
			// Only the first note in the window can retire; moving noteIndex forward means later
			// frames no longer start their scan at it.
			if (currentNote == noteIndex && note.Time + note.Length < windowStartBeat)
			{
				noteIndex++;
				currentNote = noteIndex;
			}
			else if (!note.IsMissing && !note.IsPlayable)
			{
				currentNote++;
			}
			else
			{
				// Anchored notes are skipped here but still advance currentNote.
				if (!note.IsAnchored)
				{
					float notePosition = NoteMath.TimeToPosition(note.Time, gameManager.displayTime, hitOffset, noteSpeed);
					if (!note.IsNotPlayable)
					{
						RenderNotesFlag64(note, notePosition);
					}
					if (note.Length > 0f)
					{
						RenderSustainsFlag64(note, notePosition);
					}
				}
				currentNote++;
			}
		}
		// Held notes get their bodies drawn at a fixed z just past hitOffset, after the scrolling
		// tails, using the same sustain pools.
		if (notes != null)
		{
			foreach (Note heldNote in notes)
			{
				RenderSustainBodies(heldNote, new Vector3(0f, 0f, hitOffset + 0.09f));
			}
		}
		BaseNoteRenderer.DeactivateRemaining(noteObjects, noteObjectIndex);
		BaseNoteRenderer.DeactivateRemaining(sustainObjects, sustainIndex);
		BaseNoteRenderer.DeactivateRemaining(openSustainObjects, openSustainIndex);
	}

	protected override void CreateNoteObjects()
	{
		base.CreateNoteObjects();
		createSustainObjects();
		UpdateBassAltTapInNotes();
	}

	/// <summary>
	/// Maps a single fret bit to its colour; combined masks such as 3 fall to white.
	/// </summary>
	protected override Color GetNoteColor(ushort colorValue)
	{
		switch (colorValue)
		{
		default:
			return Color.white;
		case 1:
			return Palette.guitarNoteGreen;
		case 2:
			return Palette.guitarNoteRed;
		case 4:
			return Palette.guitarNoteYellow;
		case 8:
			return Palette.guitarNoteBlue;
		case 16:
			return Palette.guitarNoteOrange;
		case 64:
			return Palette.guitarNoteOpen;
		}
	}

	/// <summary>
	/// True when the open pool is exhausted or no notes remain.
	/// </summary>
	private bool isOpenSustainLoopFinished()
	{
		if (openSustainIndex < MaxOpenSustains)
		{
			return !(currentNote < noteCount);
		}
		return true;
	}

	/// <summary>
	/// Bits 1 to 16 map to lanes 0 to 4 and the open bit 64 maps to 6; any other value, including
	/// combined masks, gives -1.
	/// </summary>
	protected override int GetLaneIndex(ushort colorValue)
	{
		switch (colorValue)
		{
		default:
			return -1;
		case 1:
			return 0;
		case 2:
			return 1;
		case 4:
			return 2;
		case 8:
			return 3;
		case 16:
			return 4;
		case 64:
			return 6;
		}
	}

	/// <summary>
	/// Tail length is the full note length scaled by noteSpeed, but while paused only the part
	/// after displayTime is used. Because remainingBigSustainPos is a struct, changing its x
	/// affects only this call.
	/// </summary>
	protected void RenderSustainBodies(Note note, Vector3 remainingBigSustainPos)
	{
		float tailLength = (gameManager.isPaused ? (note.EndTime - (float)gameManager.displayTime) : note.Length) * noteSpeed;
		NoteFlagBitIterator enumerator = NoteMath.GetSetBits(note.FretMask).GetEnumerator();
		while (enumerator.MoveNext())
		{
			byte current = (byte)enumerator.Current;
			// A note counts as open here when its mask contains the 0x40 bit, so every bit of such
			// a mask takes the open branch.
			bool isOpen = (note.FretMask & 0x40) != 0;
			SpriteRenderer openBodyRenderer;
			SpriteRenderer openCapRenderer;
			Color color;
			SpriteRenderer capRenderer;
			SpriteRenderer bodyRenderer;
			if (isOpen)
			{
				if (openSustainIndex >= MaxOpenSustains)
				{
					break;
				}
				GameObject openSustainObject = openSustainObjects[openSustainIndex];
				openSustainObject.SetActive(!hasModChart);
				openBodyRenderer = openSustainBodyRenderers[openSustainIndex];
				openCapRenderer = openSustainCapRenderers[openSustainIndex];
				// The cap is switched back on because RenderSustainsFlag64 may have disabled it on
				// this pooled object earlier in the same frame.
				openCapRenderer.enabled = true;
				remainingBigSustainPos.x = 0f;
				openSustainObject.transform.localPosition = remainingBigSustainPos;
				openBodyRenderer.sprite = Sustains[4];
				if (basePlayer.isStarPowerActive)
				{
					openCapRenderer.color = Palette.GuitarSustainSpActive;
					openBodyRenderer.color = Palette.GuitarSustainSpActive;
				}
				else if (note.HasStarPower && ((BaseGuitarPlayer)basePlayer).starPower > 0f)
				{
					color = (basePlayer.isStarPowerActive ? Palette.GuitarSustainSpPhraseActive : Palette.GuitarSustainSpPhrase);
					openCapRenderer.color = color;
					openBodyRenderer.color = color;
				}
				else
				{
					openCapRenderer.color = Palette.GuitarSustainOpen;
					openBodyRenderer.color = Palette.GuitarSustainOpen;
				}
				openSustainIndex++;
			}
			else
			{
				if (sustainIndex >= MaxSustains)
				{
					break;
				}
				GameObject sustainObject = sustainObjects[sustainIndex];
				sustainObject.SetActive(!hasModChart);
				bodyRenderer = sustainBodyRenderers[sustainIndex];
				capRenderer = sustainCapRenderers[sustainIndex];
				capRenderer.enabled = true;
				remainingBigSustainPos.x = firstNoteXPos + noteSpacing * current;
				sustainObject.transform.localPosition = remainingBigSustainPos;
				bodyRenderer.sprite = Sustains[3];
				if (basePlayer.isStarPowerActive)
				{
					bodyRenderer.color = Palette.GuitarSustainSpActive;
				}
				else if (note.HasStarPower && ((BaseGuitarPlayer)basePlayer).starPower > 0f)
				{
					bodyRenderer.color = (basePlayer.isStarPowerActive ? Palette.GuitarSustainSpPhraseActive : Palette.GuitarSustainSpPhrase);
				}
				else
				{
					bodyRenderer.color = Palette.GuitarSustainColors[current];
				}
				capRenderer.color = bodyRenderer.color;
				sustainIndex++;
			}
			// Open sustains report as lane 5 before LaneIndexer maps the lane for this player.
			int laneIndex = ((!isOpen) ? current : 5);
			int sustainLane = LaneIndexer.GetSustainLane(laneIndex, basePlayer.playerStuff.playerIndex);
			float whammy = ((BaseGuitarPlayer)basePlayer).whammyValue;
			// In gamepad mode whammy can be negative, so its magnitude is used.
			if (isGamepadMode)
			{
				whammy = Mathf.Abs(whammy);
			}
			gameManager.Tracker.SetValue(sustainLane, whammy);
			SpriteRenderer spriteRenderer;
			Vector4 uvRect;
			if (isOpen)
			{
				// The cursor has already been advanced, so index minus one is the object just
				// filled.
				spriteRenderer = openSustainCapRenderers[openSustainIndex - 1];
				uvRect = openSustainCapUv;
			}
			else
			{
				spriteRenderer = sustainCapRenderers[sustainIndex - 1];
				uvRect = SustainUvRectC;
			}
			// Packs the lane, tail length, scroll time and a read position scaled by
			// LaneIndexer.Columns into one vector for the shader.
			Vector4 sustainProperties = new Vector4(sustainLane, tailLength, visibleStartTime, (gameManager.Tracker.writePosition + gameManager.Tracker.readOffset) / LaneIndexer.Columns);
			spriteRenderer.GetPropertyBlock(propertyBlock);
			propertyBlock.SetVector(SustainPropertiesId, sustainProperties);
			propertyBlock.SetVector(UvPropertiesId, uvRect);
			spriteRenderer.SetPropertyBlock(propertyBlock);
			if (isOpen)
			{
				spriteRenderer = openSustainBodyRenderers[openSustainIndex - 1];
				spriteRenderer.GetPropertyBlock(propertyBlock);
				propertyBlock.SetVector(SustainPropertiesId, sustainProperties);
				propertyBlock.SetVector(UvPropertiesId, openSustainBodyUv);
				spriteRenderer.SetPropertyBlock(propertyBlock);
				continue;
			}
			// Closed bodies only receive the tail length, not the packed sustain vector.
			spriteRenderer = sustainBodyRenderers[sustainIndex - 1];
			spriteRenderer.GetPropertyBlock(propertyBlock);
			propertyBlock.SetFloat(TailLengthId, tailLength);
			spriteRenderer.SetPropertyBlock(propertyBlock);
		}
	}

	private bool isSustainLoopFinished()
	{
		if (sustainIndex < MaxSustains)
		{
			return !(currentNote < noteCount);
		}
		return true;
	}

	/// <summary>
	/// Draws scrolling tails with caps off. When the head has passed -0.7 the tail is pinned there
	/// and shortened by the overshoot, so its far end stays put: position -1.0 with length 2 gives
	/// z -0.7 and tail 1.7, both ending at 1.0.
	/// </summary>
	protected void RenderSustainsFlag64(Note note, float notePosition)
	{
		SpriteRenderer spriteRenderer;
		float length = note.Length * noteSpeed;
		NoteFlagBitIterator enumerator = NoteMath.GetSetBits(note.FretMask).GetEnumerator();
		while (enumerator.MoveNext())
		{
			byte current = (byte)enumerator.Current;
			float tailLength = length + Mathf.Min(0f, notePosition - -0.7f);
			// Unlike RenderSustainBodies, only a mask of exactly 64 counts as open here.
			if (note.FretMask == 64)
			{
				if (isOpenSustainLoopFinished())
				{
					break;
				}
				GameObject openSustainObject = openSustainObjects[openSustainIndex];
				spriteRenderer = openSustainBodyRenderers[openSustainIndex];
				openSustainCapRenderers[openSustainIndex].enabled = false;
				openSustainObject.SetActive(!hasModChart);
				openSustainObject.transform.localPosition = new Vector3(0f, 0f, Mathf.Max(notePosition, -0.7f));
				if (note.IsMissing)
				{
					spriteRenderer.color = Color.gray;
				}
				else if (basePlayer.isStarPowerActive)
				{
					spriteRenderer.color = Palette.GuitarSustainSpActive;
				}
				else
				{
					spriteRenderer.color = Palette.GuitarSustainOpen;
				}
				spriteRenderer.sprite = Sustains[4];
				spriteRenderer.GetPropertyBlock(propertyBlock);
				// The first component is set to the constant 1 for open tails.
				propertyBlock.SetVector(SustainPropertiesId, new Vector4(1f, tailLength, visibleStartTime, (gameManager.Tracker.writePosition + gameManager.Tracker.readOffset) / LaneIndexer.Columns));
				propertyBlock.SetVector(UvPropertiesId, openSustainBodyUv);
				spriteRenderer.SetPropertyBlock(propertyBlock);
				openSustainIndex++;
			}
			else
			{
				if (isSustainLoopFinished())
				{
					break;
				}
				GameObject sustainObject = sustainObjects[sustainIndex];
				spriteRenderer = sustainBodyRenderers[sustainIndex];
				// The body is enabled explicitly because pooled objects are reused across frames.
				spriteRenderer.enabled = true;
				sustainCapRenderers[sustainIndex].enabled = false;
				sustainObject.SetActive(!hasModChart);
				sustainObject.transform.localPosition = new Vector3(firstNoteXPos + noteSpacing * current, 0f, Mathf.Max(notePosition, -0.7f));
				if (note.IsMissing)
				{
					spriteRenderer.color = Color.white;
					spriteRenderer.sprite = Sustains[2];
				}
				else
				{
					if (basePlayer.isStarPowerActive)
					{
						spriteRenderer.color = Palette.GuitarSustainSpActive;
					}
					else
					{
						spriteRenderer.color = Palette.GuitarSustainColors[current];
					}
					spriteRenderer.sprite = (note.IsTap ? Sustains[1] : Sustains[0]);
				}
				spriteRenderer.GetPropertyBlock(propertyBlock);
				propertyBlock.SetFloat(TailLengthId, tailLength);
				spriteRenderer.SetPropertyBlock(propertyBlock);
				sustainIndex++;
			}
		}
	}

	/// <summary>
	/// True when the note pool is full or no notes remain.
	/// </summary>
	private bool isNoteLoopFinished()
	{
		if (noteObjectIndex < maxNoteCount)
		{
			return !(currentNote < noteCount);
		}
		return true;
	}

	/// <summary>
	/// Widths scale with the sustain width setting; heights stay near 100. Each prefab is expected
	/// to list the body first and the cap second among its child SpriteRenderers.
	/// </summary>
	private void createSustainObjects()
	{
		float sustainWidth = SettingsController.sustainSettingsValue.GetFloatPercent;
		Vector2 newSustainSize = new Vector2(0.13f * sustainWidth, 100.2f);
		Vector2 newSustainPartSize = new Vector2(0.3f * sustainWidth, 101.2f);
		Vector2 newOpenSustainSize = new Vector2(0.9f * sustainWidth, 100.2f);
		Vector2 newOpenSustainPartSize = new Vector2(0.85f * sustainWidth, 100.2f);
		sustainObjects = new GameObject[MaxSustains];
		GameObject sustainPrefab = Resources.Load("Prefabs/Gameplay/Notes/Sustain") as GameObject;
		sustainBodyRenderers = new SpriteRenderer[MaxSustains];
		sustainCapRenderers = new SpriteRenderer[MaxSustains];
		for (int i = 0; i < sustainObjects.Length; i++)
		{
			sustainObjects[i] = UnityEngine.Object.Instantiate(sustainPrefab, Vector3.zero, sustainPrefab.transform.rotation);
			sustainObjects[i].SetActive(false);
			sustainObjects[i].transform.parent = base.transform;
			SpriteRenderer[] renderers = sustainObjects[i].GetComponentsInChildren<SpriteRenderer>();
			sustainBodyRenderers[i] = renderers[0];
			// The cap sorts one step above the body so it draws on top.
			sustainBodyRenderers[i].sortingOrder = -1000;
			sustainBodyRenderers[i].size = newSustainSize;
			sustainCapRenderers[i] = renderers[1];
			sustainCapRenderers[i].sortingOrder = -999;
			sustainCapRenderers[i].size = newSustainPartSize;
		}
		openSustainObjects = new GameObject[MaxOpenSustains];
		GameObject openSustainPrefab = Resources.Load("Prefabs/Gameplay/Notes/Open_Sustain") as GameObject;
		openSustainBodyRenderers = new SpriteRenderer[MaxOpenSustains];
		openSustainCapRenderers = new SpriteRenderer[MaxOpenSustains];
		for (int j = 0; j < openSustainObjects.Length; j++)
		{
			openSustainObjects[j] = UnityEngine.Object.Instantiate(openSustainPrefab, Vector3.zero, openSustainPrefab.transform.rotation);
			openSustainObjects[j].SetActive(false);
			openSustainObjects[j].transform.parent = base.transform;
			SpriteRenderer[] openRenderers = openSustainObjects[j].GetComponentsInChildren<SpriteRenderer>();
			openSustainBodyRenderers[j] = openRenderers[0];
			openSustainBodyRenderers[j].sortingOrder = -1000;
			openSustainBodyRenderers[j].size = newOpenSustainSize;
			openSustainCapRenderers[j] = openRenderers[1];
			openSustainCapRenderers[j].sortingOrder = -999;
			openSustainCapRenderers[j].size = newOpenSustainPartSize;
		}
	}

	/// <summary>
	/// The property block and UV rects must exist before Update runs. Each UV rect stores the first
	/// and fourth mesh UVs of a sprite. SustainPixelScale is the inverse of the first sprite's
	/// height in world units.
	/// </summary>
	protected override void Start()
	{
		isGamepadMode = basePlayer.playerStuff.playerProfile.IsGamepadMode();
		SustainBorderRatio = Sustains[0].border[3] / 2f / Sustains[0].rect.height;
		SustainPixelScale = 1f / (Sustains[0].rect.height / Sustains[0].pixelsPerUnit);
		propertyBlock = new MaterialPropertyBlock();
		Vector2[] openCapUvs = Sustains[5].uv;
		openSustainCapUv = new Vector4(openCapUvs[0].x, openCapUvs[0].y, openCapUvs[3].x, openCapUvs[3].y);
		Vector2[] openBodyUvs = Sustains[4].uv;
		openSustainBodyUv = new Vector4(openBodyUvs[0].x, openBodyUvs[0].y, openBodyUvs[3].x, openBodyUvs[3].y);
		Vector2[] sustainUvs = Sustains[3].uv;
		SustainUvRectC = new Vector4(sustainUvs[0].x, sustainUvs[0].y, sustainUvs[3].x, sustainUvs[3].y);
		base.Start();
	}

	/// <summary>
	/// Places one pooled head for each set bit. The benchmark branch runs when Random.Range(0, 33)
	/// returns 23, about 1 in 33, and places the head in a random lane 0 to 4 at a random depth
	/// across the track.
	/// </summary>
	protected void RenderNotesFlag64(Note note, float notePosition)
	{
		Vector3 position = default(Vector3);
		NoteFlagBitIterator enumerator = NoteMath.GetSetBits(note.FretMask).GetEnumerator();
		while (enumerator.MoveNext())
		{
			byte current = (byte)enumerator.Current;
			if (isNoteLoopFinished())
			{
				break;
			}
			bool isOpen = note.FretMask == 64;
			noteObjects[noteObjectIndex].SetActive(!hasModChart);
			if (BaseMenu.isBenchmarkMode && UnityEngine.Random.Range(0, 33) == 23)
			{
				position.x = firstNoteXPos + noteSpacing * UnityEngine.Random.Range(0, 5);
				position.y = 0f;
				position.z = UnityEngine.Random.Range(trackStartTime, trackEndTime);
			}
			else
			{
				position.x = (isOpen ? 0f : (firstNoteXPos + noteSpacing * current));
				position.y = 0f;
				position.z = notePosition;
			}
			noteViews[noteObjectIndex].PlaceNote(position, current, note, basePlayer.isStarPowerActive, false);
			noteObjectIndex++;
		}
	}

	/// <summary>
	/// For GHL controllers the heads are left as they are. Otherwise every note view is cast to
	/// NoteContainer and takes the profile's alternate tap head setting.
	/// </summary>
	private void UpdateBassAltTapInNotes()
	{
		if (basePlayer.playerStuff.playerProfile.IsGHLController)
		{
			return;
		}
		for (int i = 0; i < noteViews.Length; i++)
		{
			((NoteContainer)noteViews[i]).UseAlternateHead = (bool)basePlayer.playerStuff.playerProfile.altTaps;
		}
	}
}
