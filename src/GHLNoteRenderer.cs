using StrikeCore;
using UnityEngine;

public class GHLNoteRenderer : GuitarNoteRenderer
{
	protected override void Start()
	{
		base.Start();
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
		visibleStartTime += Time.deltaTime * ((NumericGameSetting<int>)basePlayer.playerStuff.playerProfile.noteSpeed).CurrentValue * (gameManager.isPaused ? 0f : 1f);
		int indexer = 0;
		int num = 0;
		int num2 = 0;
		while (num < maxNoteCount && noteIndex + indexer < basePlayer.notes.Count)
		{
			Note note = basePlayer.notes[noteIndex + indexer];
			if (note.Time - gameManager.songTime > visibleDuration)
			{
				break;
			}
			float num3 = NoteMath.TimeToPosition(note.Time, gameManager.songTime, hitOffset, noteSpeed);
			float num4 = note.Length * noteSpeed;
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
				for (int i = 0; i < 4; i++)
				{
					if ((laneMask & (1 << i)) == 0)
					{
						continue;
					}
					SpriteRenderer değiştirdi;
					if (!note.IsAnchored && !note.IsNotPlayable)
					{
						Vector3 localPosition = Vector3.zero;
						localPosition.z = num3;
						noteObjects[num].SetActive(!hasModChart);
						localPosition.x = ((fretMask == 64) ? 0f : (firstNoteXPos + noteSpacing * (float)i));
						noteViews[num].PlaceNote(localPosition, i, note, basePlayer.isStarPowerActive, basePlayer.playerStuff.playerProfile.leftyFlip.GetBoolValue);
						num++;
					}
					if (note.Length > 0f)
					{
						GameObject gameObject = sustainObjects[num2];
						değiştirdi = sustainBodyRenderers[num2];
						sustainCapRenderers[num2].enabled = false;
						gameObject.SetActive(!hasModChart);
						float x = 0f;
						if (fretMask != 64)
						{
							x = firstNoteXPos + noteSpacing * (float)i;
						}
						gameObject.transform.localPosition = new Vector3(x, 0f, num3);
						değiştirdi.sortingOrder = -100;
						sustainCapRenderers[num2].sortingOrder = 0;
						if (note.IsMissing)
						{
							değiştirdi.color = Color.white;
							değiştirdi.sprite = base.Sustains[2];
						}
						else
						{
							if (basePlayer.isStarPowerActive)
							{
								değiştirdi.color = ColorSource.shiftChordNote;
							}
							else
							{
								değiştirdi.color = ColorSource.noteColors[i];
							}
							if (note.IsTap)
							{
								değiştirdi.sprite = base.Sustains[1];
							}
							else
							{
								değiştirdi.sprite = base.Sustains[0];
							}
						}
						değiştirdi.GetPropertyBlock(propertyBlock);
						propertyBlock.SetFloat(TailLengthId, num4);
						değiştirdi.SetPropertyBlock(propertyBlock);
						num2++;
					}
				}
			}
			indexer++;
		}
		if (notes != null)
		{
			var array = notes;
			foreach (Note note2 in array)
			{
				float num6 = (gameManager.isPaused ? (note2.EndTime - (float)gameManager.songTime) : note2.Length) * noteSpeed;
				byte b = (byte)(note2.FretMask >> 3);
				byte b2 = (byte)(note2.FretMask & 7);
				byte b3 = (byte)(b | b2);
				for (int k = 0; k < 4; k++)
				{
					if ((b3 & (1 << k)) == 0)
					{
						continue;
					}
					GameObject gameObject2 = sustainObjects[num2];
					SpriteRenderer spriteRenderer = sustainBodyRenderers[num2];
					spriteRenderer.sprite = base.Sustains[3];
					SpriteRenderer spriteRenderer2 = sustainCapRenderers[num2];
					spriteRenderer2.enabled = true;
					gameObject2.SetActive(true);
					float x2 = firstNoteXPos + noteSpacing * (float)k;
					if (k == 3)
					{
						x2 = 0f;
					}
					gameObject2.transform.localPosition = new Vector3(x2, 0f, hitOffset);
					if (basePlayer.isStarPowerActive || (note2.HasStarPower && ((BaseGuitarPlayer)basePlayer).starPower > 0f))
					{
						spriteRenderer.color = ColorSource.shiftChordNote;
					}
					else
					{
						spriteRenderer.color = ColorSource.noteColors[k];
					}
					spriteRenderer.sortingOrder = -27001;
					spriteRenderer2.sortingOrder = -27000;
					spriteRenderer2.color = spriteRenderer.color;
					int num7 = LaneIndexer.GetSustainLane(((b3 & 8) != 0) ? 1 : k, basePlayer.playerStuff.playerIndex);
					float num8 = (basePlayer as BaseGuitarPlayer).whammyValue;
					if (isGamepadMode)
					{
						num8 = Mathf.Abs(num8);
					}
					gameManager.whammyBuffer.SetValue(num7, num8);
					spriteRenderer2.GetPropertyBlock(propertyBlock);
					propertyBlock.SetVector(SustainPropertiesId, new Vector4(num7, num6, visibleStartTime, (gameManager.whammyBuffer.writePosition + gameManager.whammyBuffer.readOffset) / 1024f));
					propertyBlock.SetVector(UvPropertiesId, SustainUvRectC);
					spriteRenderer2.SetPropertyBlock(propertyBlock);
					spriteRenderer.GetPropertyBlock(propertyBlock);
					propertyBlock.SetFloat(TailLengthId, num6);
					spriteRenderer.SetPropertyBlock(propertyBlock);
					num2++;
				}
			}
		}
		BaseNoteRenderer.DeactivateRemaining(noteObjects, num);
		BaseNoteRenderer.DeactivateRemaining(sustainObjects, num2);
	}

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

	protected override Color GetNoteColor(ushort fret)
	{
		switch (fret)
		{
		case 1:
			return ColorSource.green;
		case 2:
			return ColorSource.red;
		case 4:
			return ColorSource.yellow;
		case 8:
			return ColorSource.blue;
		case 16:
			return ColorSource.orange;
		case 32:
			return ColorSource.purple;
		default:
			return Color.white;
		}
	}
}
