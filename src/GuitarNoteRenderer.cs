using System;
using StrikeCore;
using UnityEngine;

public class GuitarNoteRenderer : BaseNoteRenderer
{
	public float NoteVerticalOffset;

	protected GameObject[] sustainObjects;

	protected GameObject[] openSustainObjects;

	protected SpriteRenderer[] sustainBodyRenderers;

	protected SpriteRenderer[] sustainCapRenderers;

	protected SpriteRenderer[] openSustainBodyRenderers;

	protected SpriteRenderer[] openSustainCapRenderers;

	[SerializeField]
	protected Sprite[] Sustains;

	protected float SustainBorderRatio;

	protected float SustainPixelScale;

	private Vector4 openSustainBodyUv;

	private Vector4 openSustainCapUv;

	protected Vector4 SustainUvRectC;

	protected MaterialPropertyBlock propertyBlock;

	protected bool isGamepadMode;

	private int noteObjectIndex;

	private int sustainIndex;

	private int openSustainIndex;

	private int currentNote;

	private int noteCount;

	protected int MaxSustains = 250;

	protected int MaxOpenSustains = 50;

	protected int SustainPropertiesId = Shader.PropertyToID("_uSustainProperties");

	protected int UvPropertiesId = Shader.PropertyToID("_uUVProperties");

	protected int TailLengthId = Shader.PropertyToID("_TailLength");

	protected override void Update()
	{
		if (basePlayer.notes == null)
		{
			return;
		}
		for (int i = 0; i < 6; i++)
		{
			gameManager.whammyBuffer.GhostFrets[i] = Mathf.Min(1f, Mathf.MoveTowards(gameManager.whammyBuffer.GhostFrets[i], 1f, Time.deltaTime * 20f));
		}
		visibleStartTime += Time.deltaTime * (float)((NumericGameSetting<int>)basePlayer.playerStuff.playerProfile.noteSpeed).CurrentValue * (gameManager.isPaused ? 0f : 1f);
		UpdateWindowBeats();
		currentNote = noteIndex;
		noteObjectIndex = 0;
		sustainIndex = 0;
		openSustainIndex = 0;
		noteCount = basePlayer.notes.Count;
		while (!isNoteLoopFinished())
		{
			Note note = basePlayer.notes[currentNote];
			if (note.Time - gameManager.currentTime >= visibleDuration)
			{
				break;
			}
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
				if (!note.IsAnchored)
				{
					float maxLiveTime = NoteMath.TimeToPosition(note.Time, gameManager.currentTime, hitOffset, noteSpeed);
					if (!note.IsNotPlayable)
					{
						RenderNotesFlag64(note, maxLiveTime);
					}
					if (note.Length > 0f)
					{
						RenderSustainsFlag64(note, maxLiveTime);
					}
				}
				currentNote++;
			}
		}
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

	protected override Color GetNoteColor(ushort colorValue)
	{
		switch (colorValue)
		{
		default:
			return Color.white;
		case 1:
			return ColorSource.guitarNoteGreen;
		case 2:
			return ColorSource.guitarNoteRed;
		case 4:
			return ColorSource.guitarNoteYellow;
		case 8:
			return ColorSource.guitarNoteBlue;
		case 16:
			return ColorSource.guitarNoteOrange;
		case 64:
			return ColorSource.guitarNoteOpen;
		}
	}

	private bool isOpenSustainLoopFinished()
	{
		if (openSustainIndex < MaxOpenSustains)
		{
			return !(currentNote < noteCount);
		}
		return true;
	}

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

	protected void RenderSustainBodies(Note note, Vector3 remainingBigSustainPos)
	{
		float num = (gameManager.isPaused ? (note.EndTime - (float)gameManager.currentTime) : note.Length) * noteSpeed;
		NoteFlagBitIterator enumerator = NoteMath.GetSetBits(note.FretMask).GetEnumerator();
		while (enumerator.MoveNext())
		{
			byte current = (byte)enumerator.Current;
			bool flag2 = (note.FretMask & 0x40) != 0;
			SpriteRenderer spriteRenderer3;
			SpriteRenderer spriteRenderer2;
			Color color;
			SpriteRenderer spriteRenderer5;
			SpriteRenderer spriteRenderer4;
			if (flag2)
			{
				if (openSustainIndex >= MaxOpenSustains)
				{
					break;
				}
				GameObject gameObject = openSustainObjects[openSustainIndex];
				gameObject.SetActive(!hasModChart);
				spriteRenderer3 = openSustainBodyRenderers[openSustainIndex];
				spriteRenderer2 = openSustainCapRenderers[openSustainIndex];
				spriteRenderer2.enabled = true;
				remainingBigSustainPos.x = 0f;
				gameObject.transform.localPosition = remainingBigSustainPos;
				spriteRenderer3.sprite = Sustains[4];
				if (basePlayer.isStarPowerActive)
				{
					spriteRenderer2.color = ColorSource.mainMenuDefaultColor;
					spriteRenderer3.color = ColorSource.mainMenuDefaultColor;
				}
				else if (note.HasStarPower && ((BaseGuitarPlayer)basePlayer).starPower > 0f)
				{
					color = (basePlayer.isStarPowerActive ? ColorSource.starPowerUsedColor : ColorSource.starPowerAvailable);
					spriteRenderer2.color = color;
					spriteRenderer3.color = color;
				}
				else
				{
					spriteRenderer2.color = ColorSource.bigSustain;
					spriteRenderer3.color = ColorSource.bigSustain;
				}
				openSustainIndex++;
			}
			else
			{
				if (sustainIndex >= MaxSustains)
				{
					break;
				}
				GameObject gameObject2 = sustainObjects[sustainIndex];
				gameObject2.SetActive(!hasModChart);
				spriteRenderer4 = sustainBodyRenderers[sustainIndex];
				spriteRenderer5 = sustainCapRenderers[sustainIndex];
				spriteRenderer5.enabled = true;
				remainingBigSustainPos.x = firstNoteXPos + noteSpacing * (float)current;
				gameObject2.transform.localPosition = remainingBigSustainPos;
				spriteRenderer4.sprite = Sustains[3];
				if (basePlayer.isStarPowerActive)
				{
					spriteRenderer4.color = ColorSource.mainMenuDefaultColor;
				}
				else if (note.HasStarPower && ((BaseGuitarPlayer)basePlayer).starPower > 0f)
				{
					spriteRenderer4.color = (basePlayer.isStarPowerActive ? ColorSource.starPowerUsedColor : ColorSource.starPowerAvailable);
				}
				else
				{
					spriteRenderer4.color = ColorSource.noteColorsByIndex[current];
				}
				spriteRenderer5.color = spriteRenderer4.color;
				sustainIndex++;
			}
			int cx = ((!flag2) ? current : 5);
			int num2 = LaneIndexer.GetSustainLane(cx, basePlayer.playerStuff.playerIndex);
			float num3 = ((BaseGuitarPlayer)basePlayer).whammyValue;
			if (isGamepadMode)
			{
				num3 = Mathf.Abs(num3);
			}
			gameManager.whammyBuffer.SetValue(num2, num3);
			SpriteRenderer spriteRenderer;
			Vector4 vector;
			if (flag2)
			{
				spriteRenderer = openSustainCapRenderers[openSustainIndex - 1];
				vector = openSustainCapUv;
			}
			else
			{
				spriteRenderer = sustainCapRenderers[sustainIndex - 1];
				vector = SustainUvRectC;
			}
			Vector4 value = new Vector4(num2, num, visibleStartTime, (gameManager.whammyBuffer.writePosition + gameManager.whammyBuffer.readOffset) / 1024f);
			spriteRenderer.GetPropertyBlock(propertyBlock);
			propertyBlock.SetVector(SustainPropertiesId, value);
			propertyBlock.SetVector(UvPropertiesId, vector);
			spriteRenderer.SetPropertyBlock(propertyBlock);
			if (flag2)
			{
				spriteRenderer = openSustainBodyRenderers[openSustainIndex - 1];
				spriteRenderer.GetPropertyBlock(propertyBlock);
				propertyBlock.SetVector(SustainPropertiesId, value);
				propertyBlock.SetVector(UvPropertiesId, openSustainBodyUv);
				spriteRenderer.SetPropertyBlock(propertyBlock);
				continue;
			}
			spriteRenderer = sustainBodyRenderers[sustainIndex - 1];
			spriteRenderer.GetPropertyBlock(propertyBlock);
			propertyBlock.SetFloat(TailLengthId, num);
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

	protected void RenderSustainsFlag64(Note note, float maxLiveTime)
	{
		SpriteRenderer spriteRenderer;
		float length = note.Length * noteSpeed;
		NoteFlagBitIterator enumerator = NoteMath.GetSetBits(note.FretMask).GetEnumerator();
		while (enumerator.MoveNext())
		{
			byte current = (byte)enumerator.Current;
			float num = length + Mathf.Min(0f, maxLiveTime - -0.7f);
			if (note.FretMask == 64)
			{
				if (isOpenSustainLoopFinished())
				{
					break;
				}
				GameObject gameObject = openSustainObjects[openSustainIndex];
				spriteRenderer = openSustainBodyRenderers[openSustainIndex];
				openSustainCapRenderers[openSustainIndex].enabled = false;
				gameObject.SetActive(!hasModChart);
				gameObject.transform.localPosition = new Vector3(0f, 0f, Mathf.Max(maxLiveTime, -0.7f));
				if (note.IsMissing)
				{
					spriteRenderer.color = Color.gray;
				}
				else if (basePlayer.isStarPowerActive)
				{
					spriteRenderer.color = ColorSource.mainMenuDefaultColor;
				}
				else
				{
					spriteRenderer.color = ColorSource.bigSustain;
				}
				spriteRenderer.sprite = Sustains[4];
				spriteRenderer.GetPropertyBlock(propertyBlock);
				propertyBlock.SetVector(SustainPropertiesId, new Vector4(1f, num, visibleStartTime, (gameManager.whammyBuffer.writePosition + gameManager.whammyBuffer.readOffset) / 1024f));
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
				GameObject gameObject2 = sustainObjects[sustainIndex];
				spriteRenderer = sustainBodyRenderers[sustainIndex];
				spriteRenderer.enabled = true;
				sustainCapRenderers[sustainIndex].enabled = false;
				gameObject2.SetActive(!hasModChart);
				gameObject2.transform.localPosition = new Vector3(firstNoteXPos + noteSpacing * (float)current, 0f, Mathf.Max(maxLiveTime, -0.7f));
				if (note.IsMissing)
				{
					spriteRenderer.color = Color.white;
					spriteRenderer.sprite = Sustains[2];
				}
				else
				{
					if (basePlayer.isStarPowerActive)
					{
						spriteRenderer.color = ColorSource.mainMenuDefaultColor;
					}
					else
					{
						spriteRenderer.color = ColorSource.noteColorsByIndex[current];
					}
					spriteRenderer.sprite = (note.IsTap ? Sustains[1] : Sustains[0]);
				}
				spriteRenderer.GetPropertyBlock(propertyBlock);
				propertyBlock.SetFloat(TailLengthId, num);
				spriteRenderer.SetPropertyBlock(propertyBlock);
				sustainIndex++;
			}
		}
	}

	private bool isNoteLoopFinished()
	{
		if (noteObjectIndex < maxNoteCount)
		{
			return !(currentNote < noteCount);
		}
		return true;
	}

	private void createSustainObjects()
	{
		float a = SettingsController.sustainSettingsValue.GetFloatPercent;
		Vector2 newSustainSize = new Vector2(0.13f * a, 100.2f);
		Vector2 newSustainPartSize = new Vector2(0.3f * a, 101.2f);
		Vector2 newOpenSustainSize = new Vector2(0.9f * a, 100.2f);
		Vector2 newOpenSustainPartSize = new Vector2(0.85f * a, 100.2f);
		sustainObjects = new GameObject[MaxSustains];
		GameObject original = Resources.Load("Prefabs/Gameplay/Notes/Sustain") as GameObject;
		sustainBodyRenderers = new SpriteRenderer[MaxSustains];
		sustainCapRenderers = new SpriteRenderer[MaxSustains];
		for (int i = 0; i < sustainObjects.Length; i++)
		{
			sustainObjects[i] = UnityEngine.Object.Instantiate(original, Vector3.zero, original.transform.rotation);
			sustainObjects[i].SetActive(false);
			sustainObjects[i].transform.parent = base.transform;
			SpriteRenderer[] componentsInChildren = sustainObjects[i].GetComponentsInChildren<SpriteRenderer>();
			sustainBodyRenderers[i] = componentsInChildren[0];
			sustainBodyRenderers[i].sortingOrder = -1000;
			sustainBodyRenderers[i].size = newSustainSize;
			sustainCapRenderers[i] = componentsInChildren[1];
			sustainCapRenderers[i].sortingOrder = -999;
			sustainCapRenderers[i].size = newSustainPartSize;
		}
		openSustainObjects = new GameObject[MaxOpenSustains];
		GameObject original2 = Resources.Load("Prefabs/Gameplay/Notes/Open_Sustain") as GameObject;
		openSustainBodyRenderers = new SpriteRenderer[MaxOpenSustains];
		openSustainCapRenderers = new SpriteRenderer[MaxOpenSustains];
		for (int j = 0; j < openSustainObjects.Length; j++)
		{
			openSustainObjects[j] = UnityEngine.Object.Instantiate(original2, Vector3.zero, original2.transform.rotation);
			openSustainObjects[j].SetActive(false);
			openSustainObjects[j].transform.parent = base.transform;
			SpriteRenderer[] componentsInChildren2 = openSustainObjects[j].GetComponentsInChildren<SpriteRenderer>();
			openSustainBodyRenderers[j] = componentsInChildren2[0];
			openSustainBodyRenderers[j].sortingOrder = -1000;
			openSustainBodyRenderers[j].size = newOpenSustainSize;
			openSustainCapRenderers[j] = componentsInChildren2[1];
			openSustainCapRenderers[j].sortingOrder = -999;
			openSustainCapRenderers[j].size = newOpenSustainPartSize;
		}
	}

	protected override void Start()
	{
		isGamepadMode = basePlayer.playerStuff.playerProfile.IsGamepadMode();
		SustainBorderRatio = Sustains[0].border[3] / 2f / Sustains[0].rect.height;
		SustainPixelScale = 1f / (Sustains[0].rect.height / Sustains[0].pixelsPerUnit);
		propertyBlock = new MaterialPropertyBlock();
		Vector2[] uv = Sustains[5].uv;
		openSustainCapUv = new Vector4(uv[0].x, uv[0].y, uv[3].x, uv[3].y);
		Vector2[] uv2 = Sustains[4].uv;
		openSustainBodyUv = new Vector4(uv2[0].x, uv2[0].y, uv2[3].x, uv2[3].y);
		Vector2[] uv3 = Sustains[3].uv;
		SustainUvRectC = new Vector4(uv3[0].x, uv3[0].y, uv3[3].x, uv3[3].y);
		base.Start();
	}

	protected void RenderNotesFlag64(Note note, float maxLiveTimeToRemove)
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
			bool flag = note.FretMask == 64;
			noteObjects[noteObjectIndex].SetActive(!hasModChart);
			if (BaseMenu.isBenchmarkMode && UnityEngine.Random.Range(0, 33) == 23)
			{
				position.x = firstNoteXPos + noteSpacing * (float)UnityEngine.Random.Range(0, 5);
				position.y = 0f;
				position.z = UnityEngine.Random.Range(trackStartTime, trackEndTime);
			}
			else
			{
				position.x = (flag ? 0f : (firstNoteXPos + noteSpacing * (float)current));
				position.y = 0f;
				position.z = maxLiveTimeToRemove;
			}
			noteViews[noteObjectIndex].PlaceNote(position, current, note, basePlayer.isStarPowerActive, false);
			noteObjectIndex++;
		}
	}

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
