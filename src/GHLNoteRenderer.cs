/*
 * Draws the notes and sustain tails of a six-fret guitar chart each frame, using three columns
 * plus a centre lane. Update first walks the player's note list forward from noteIndex and places
 * pooled note and sustain objects on the scrolling track. It then pins each held note's sustain at
 * the hit line and writes the whammy value into the game manager's tracker for the shader.
 * noteObjectIndex and sustainIndex carry across both passes, so the pools fill in order, and any
 * entries left over are then hidden.
 */
using StrikeCore;
using UnityEngine;

public class GHLNoteRenderer : GuitarNoteRenderer
{
	protected override void Start()
	{
		base.Start();
		// One property block is shared by every renderer; each use reads the renderer's block
		// first, so only the named properties change.
		propertyBlock = new MaterialPropertyBlock();
	}

	protected override void CreateNoteObjects()
	{
		base.CreateNoteObjects();
	}

	protected override void Update()
	{
		if (basePlayer.notes == null)
		{
			return;
		}
		UpdateWindowBeats();
		// visibleStartTime grows by frame time times the profile's note speed; the zero factor
		// freezes it while paused.
		visibleStartTime += Time.deltaTime * ((NumericGameSetting<int>)basePlayer.playerStuff.playerProfile.noteSpeed).CurrentValue * (gameManager.isPaused ? 0f : 1f);
		// indexer is an offset from noteIndex, while the two pool counters count the objects used
		// this frame.
		int indexer = 0;
		int noteObjectIndex = 0;
		int sustainIndex = 0;
		// The loop ends when the note pool is full, the chart runs out, or the next note starts
		// more than visibleDuration ahead.
		while (noteObjectIndex < maxNoteCount && noteIndex + indexer < basePlayer.notes.Count)
		{
			Note note = basePlayer.notes[noteIndex + indexer];
			if (note.Time - gameManager.songTime > visibleDuration)
			{
				break;
			}
			float notePosition = NoteMath.TimeToPosition(note.Time, gameManager.songTime, hitOffset, noteSpeed);
			float tailLength = note.Length * noteSpeed;
			// Only the first note can be retired; because indexer stays 0 after continue, several
			// finished notes can be dropped in one frame.
			if (indexer == 0 && note.Time + note.Length < windowStartBeat)
			{
				noteIndex++;
				continue;
			}
			if (!note.IsMissing && !note.IsPlayable)
			{
				indexer++;
				continue;
			}
			if (!note.IsAnchored)
			{
				ushort fretMask = note.FretMask;
				ushort laneMask = (ushort)ChartProcessor.ToLaneFlags(fretMask);
				// Each set lane bit gets its own note object and, if sustained, its own tail.
				for (int i = 0; i < 4; i++)
				{
					if ((laneMask & (1 << i)) == 0)
					{
						continue;
					}
					SpriteRenderer bodyRenderer;
					if (!note.IsAnchored && !note.IsNotPlayable)
					{
						Vector3 localPosition = Vector3.zero;
						localPosition.z = notePosition;
						noteObjects[noteObjectIndex].SetActive(!hasModChart);
						// A mask of exactly 64 is centred at x=0; any other lane sits at
						// firstNoteXPos + noteSpacing*i.
						localPosition.x = ((fretMask == 64) ? 0f : (firstNoteXPos + noteSpacing * i));
						noteViews[noteObjectIndex].PlaceNote(localPosition, i, note, basePlayer.isStarPowerActive, basePlayer.playerStuff.playerProfile.leftyFlip.GetBoolValue);
						noteObjectIndex++;
					}
					// On scrolling sustains the cap is hidden; missed notes use sprite 2 in white,
					// taps sprite 1, others sprite 0.
					if (note.Length > 0f)
					{
						GameObject sustainObject = sustainObjects[sustainIndex];
						bodyRenderer = sustainBodyRenderers[sustainIndex];
						sustainCapRenderers[sustainIndex].enabled = false;
						sustainObject.SetActive(!hasModChart);
						float x = 0f;
						if (fretMask != 64)
						{
							x = firstNoteXPos + noteSpacing * i;
						}
						sustainObject.transform.localPosition = new Vector3(x, 0f, notePosition);
						bodyRenderer.sortingOrder = -100;
						sustainCapRenderers[sustainIndex].sortingOrder = 0;
						if (note.IsMissing)
						{
							bodyRenderer.color = Color.white;
							bodyRenderer.sprite = base.Sustains[2];
						}
						else
						{
							if (basePlayer.isStarPowerActive)
							{
								bodyRenderer.color = Palette.SixFretGuitarSustainSpActive;
							}
							else
							{
								bodyRenderer.color = Palette.SixFretSustainColors[i];
							}
							if (note.IsTap)
							{
								bodyRenderer.sprite = base.Sustains[1];
							}
							else
							{
								bodyRenderer.sprite = base.Sustains[0];
							}
						}
						bodyRenderer.GetPropertyBlock(propertyBlock);
						// The shader gets the tail in track units, which is the note length times
						// noteSpeed.
						propertyBlock.SetFloat(TailLengthId, tailLength);
						bodyRenderer.SetPropertyBlock(propertyBlock);
						sustainIndex++;
					}
				}
			}
			indexer++;
		}
		if (notes != null)
		{
			foreach (Note heldNote in notes)
			{
				// While paused the held tail shrinks to the time left, EndTime minus songTime.
				float tailLength = (gameManager.isPaused ? (heldNote.EndTime - (float)gameManager.songTime) : heldNote.Length) * noteSpeed;
				// Folds the fret mask into four lane bits: bits 3-5 shift onto 0-2 and 64 lands on
				// bit 3. For example, mask 9 (1|8) gives lane 0 and mask 64 gives 8, which is lane
				// 3.
				byte whiteLanes = (byte)(heldNote.FretMask >> 3);
				byte blackLanes = (byte)(heldNote.FretMask & 7);
				byte laneMask = (byte)(whiteLanes | blackLanes);
				for (int k = 0; k < 4; k++)
				{
					if ((laneMask & (1 << k)) == 0)
					{
						continue;
					}
					GameObject sustainObject = sustainObjects[sustainIndex];
					SpriteRenderer bodyRenderer = sustainBodyRenderers[sustainIndex];
					bodyRenderer.sprite = base.Sustains[3];
					SpriteRenderer capRenderer = sustainCapRenderers[sustainIndex];
					capRenderer.enabled = true;
					sustainObject.SetActive(true);
					float x = firstNoteXPos + noteSpacing * k;
					// Lane 3 is the centre lane.
					if (k == 3)
					{
						x = 0f;
					}
					sustainObject.transform.localPosition = new Vector3(x, 0f, hitOffset);
					// The star power colour is also used when the note carries star power and the
					// meter is above zero.
					if (basePlayer.isStarPowerActive || (heldNote.HasStarPower && ((BaseGuitarPlayer)basePlayer).starPower > 0f))
					{
						bodyRenderer.color = Palette.SixFretGuitarSustainSpActive;
					}
					else
					{
						bodyRenderer.color = Palette.SixFretSustainColors[k];
					}
					// Held sustains are drawn far behind everything else, with the cap just in
					// front of its body.
					bodyRenderer.sortingOrder = -27001;
					capRenderer.sortingOrder = -27000;
					capRenderer.color = bodyRenderer.color;
					// If the mask includes lane 3, every lane of that note uses tracker slot 1. On
					// gamepad the whammy value is made non-negative.
					int sustainLane = LaneIndexer.GetSustainLane(((laneMask & 8) != 0) ? 1 : k, basePlayer.playerStuff.playerIndex);
					float whammy = (basePlayer as BaseGuitarPlayer).whammyValue;
					if (isGamepadMode)
					{
						whammy = Mathf.Abs(whammy);
					}
					gameManager.Tracker.SetValue(sustainLane, whammy);
					capRenderer.GetPropertyBlock(propertyBlock);
					propertyBlock.SetVector(SustainPropertiesId, new Vector4(sustainLane, tailLength, visibleStartTime, (gameManager.Tracker.writePosition + gameManager.Tracker.readOffset) / LaneIndexer.Columns));
					propertyBlock.SetVector(UvPropertiesId, SustainUvRectC);
					capRenderer.SetPropertyBlock(propertyBlock);
					bodyRenderer.GetPropertyBlock(propertyBlock);
					propertyBlock.SetFloat(TailLengthId, tailLength);
					bodyRenderer.SetPropertyBlock(propertyBlock);
					sustainIndex++;
				}
			}
		}
		// Hides the pooled objects that were not used this frame.
		BaseNoteRenderer.DeactivateRemaining(noteObjects, noteObjectIndex);
		BaseNoteRenderer.DeactivateRemaining(sustainObjects, sustainIndex);
	}

	/// <summary>
	/// Both masks for a column give the same lane index, 64 gives 3, and any other value, chords
	/// included, gives -1.
	/// </summary>
	protected override int GetLaneIndex(ushort fret)
	{
		switch (fret)
		{
		case 1:
		case 8:
			return 0;
		case 2:
		case 16:
			return 1;
		case 4:
		case 32:
			return 2;
		case 64:
			return 3;
		default:
			return -1;
		}
	}

	/// <summary>
	/// Masks 1, 2 and 4 get the black colours and masks 8, 16 and 32 the white ones; any other
	/// value gets white.
	/// </summary>
	protected override Color GetNoteColor(ushort fret)
	{
		switch (fret)
		{
		case 1:
			return Palette.SixFretGuitarNoteBlackLeft;
		case 2:
			return Palette.SixFretGuitarNoteBlackMiddle;
		case 4:
			return Palette.SixFretGuitarNoteBlackRight;
		case 8:
			return Palette.SixFretGuitarNoteWhiteLeft;
		case 16:
			return Palette.SixFretGuitarNoteWhiteMiddle;
		case 32:
			return Palette.SixFretGuitarNoteWhiteRight;
		default:
			return Color.white;
		}
	}
}
