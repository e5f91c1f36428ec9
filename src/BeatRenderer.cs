/*
 * Draws beat lines along the highway by reusing a fixed pool of sprite objects. Start builds the
 * pool, reads the note speed and finds the last beat worth drawing from the player's notes. Update
 * then places pooled sprites for each beat whose scrolled position falls inside the window that
 * the fade manager sets through the three window setters. Within this class NoteCursor only moves
 * forward, so Reset must zero it and recompute the last beat index when playback restarts.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BasePlayer))]
public class BeatRenderer : MonoBehaviour, IChartSectionProvider
{
	public ChartData Section
	{
		get
		{
			return ChartData.Highway;
		}
	}

	public void Start()
	{
		fadeManager = base.GetComponent<TrackFadeManager>();
		player = base.gameObject.GetComponent<BasePlayer>();
		// Start keeps running after this, so the pool is still built, but a disabled component
		// gets no Update calls and draws nothing.
		if (player.playerStuff.playerProfile.HasModChartModifier)
		{
			base.enabled = false;
		}
		gameManager = GameObject.Find("Game Manager").GetComponent<GameManager>();
		noteSpeed = player.playerStuff.playerProfile.noteSpeed.CurrentValue;
		beatMap = gameManager.ChartTimeline;
		// Needs beatMap assigned on the line above, because it reads the beat times.
		UpdateLastBeatIndex();
		CreateNotePool();
		fadeManager.RegisterFadeListener(this);
	}

	public void Update()
	{
		RenderVisibleNotes();
	}

	public void OnDisable()
	{
		// When Start disables the component, this runs before the pool exists.
		if (NoteObjects == null)
		{
			return;
		}
		foreach (GameObject noteObject in NoteObjects)
		{
			noteObject.SetActive(false);
		}
	}

	private void CreateNotePool()
	{
		NoteObjects = new GameObject[PoolSize];
		NoteTransforms = new Transform[PoolSize];
		NoteRenderers = new SpriteRenderer[PoolSize];
		GameObject prefab = Resources.Load("Prefabs/Gameplay/Notes/Beatline") as GameObject;
		for (int i = 0; i < PoolSize; i++)
		{
			NoteObjects[i] = Object.Instantiate<GameObject>(prefab, Vector3.zero, prefab.transform.rotation);
			NoteObjects[i].SetActive(false);
			NoteObjects[i].transform.parent = base.transform;
			NoteObjects[i].transform.localScale = new Vector3(NoteScale, 1f);
			NoteTransforms[i] = NoteObjects[i].transform;
			NoteRenderers[i] = NoteObjects[i].GetComponent<SpriteRenderer>();
		}
	}

	public void RenderVisibleNotes()
	{
		int i = 0;
		while (i < PoolSize)
		{
			// Slot i holds beat NoteCursor+i. For example, with speed 10 and ScrollOffset 0, a
			// beat 0.5 s ahead sits at 5.0125.
			int index = NoteCursor + i;
			if (index > lastBeatIndex)
			{
				break;
			}
			double offset = beatMap.BeatTimes[index] - gameManager.displayTime;
			float position = (float)(ScrollOffset + offset * noteSpeed) + TimingOffset;
			if (position > visibleEnd)
			{
				break;
			}
			if (position <= visibleStart)
			{
				// A beat at or behind visibleStart advances the cursor without using a slot, so
				// the same slot tries the next beat.
				NoteCursor++;
				continue;
			}
			BeatKind kind = beatMap.BeatTypes[index];
			NoteObjects[i].SetActive(true);
			NoteTransforms[i].localScale = new Vector3(NoteScale, GetBeatScale(kind));
			NoteTransforms[i].localPosition = new Vector3(0f, 0f, position);
			Color color;
			if (kind == BeatKind.MEASURE)
			{
				color = measureColor;
			}
			else if (kind == BeatKind.BEAT_WEAK)
			{
				color = weakBeatColor;
			}
			else
			{
				color = strongBeatColor;
			}
			NoteRenderers[i].color = color;
			i++;
		}
		// Last frame filled slots contiguously from zero, so hiding stops at the first slot that
		// is already inactive.
		while (i < NoteObjects.Length && NoteObjects[i].activeSelf)
		{
			NoteObjects[i].SetActive(false);
			i++;
		}
	}

	/// <summary>
	/// Walks back from the final beat to the last beat strictly before the latest note end, then
	/// steps one past it. For example, beats at 0,1,2,3 with a note ending at 1.5 give 1, then 2.
	/// No notes gives -1, so nothing draws.
	/// </summary>
	private void UpdateLastBeatIndex()
	{
		player = base.GetComponent<BasePlayer>();
		if (player.notes == null || player.notes.Count == 0)
		{
			lastBeatIndex = -1;
			return;
		}
		float lastNoteEnd = 0f;
		using (List<Note>.Enumerator enumerator = player.notes.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Note note = enumerator.Current;
				if (note.EndTime > lastNoteEnd)
				{
					lastNoteEnd = note.EndTime;
				}
			}
		}
		lastBeatIndex = beatMap.BeatCount - 1;
		while (lastBeatIndex > 0)
		{
			if (lastNoteEnd > beatMap.BeatTimes[lastBeatIndex])
			{
				break;
			}
			lastBeatIndex--;
		}
		if (lastBeatIndex < beatMap.BeatCount - 1)
		{
			lastBeatIndex++;
		}
	}

	private float GetBeatScale(BeatKind kind)
	{
		if (kind == BeatKind.BEAT_STRONG)
		{
			return StrongBeatScale * NoteScale;
		}
		if (kind == BeatKind.BEAT_WEAK)
		{
			return WeakBeatScale * NoteScale;
		}
		if (kind == BeatKind.MEASURE)
		{
			return MeasureScale * NoteScale;
		}
		// An unlisted kind gets a height of 1, not scaled by NoteScale.
		return 1f;
	}

	/// <summary>
	/// All three setters ignore the fade bounds and overwrite the same two fields, so the last call
	/// wins.
	/// </summary>
	public void SetPlayWindow(float start, float end, float fadeStart, float fadeEnd)
	{
		visibleEnd = end;
		visibleStart = start;
	}

	public void SetVisibleWindow(float start, float end, float fadeStart, float fadeEnd)
	{
		visibleEnd = end;
		visibleStart = start;
	}

	public void SetLookAheadWindow(float start, float end, float fadeStart, float fadeEnd)
	{
		visibleEnd = end;
		visibleStart = start;
	}

	public void Reset()
	{
		// While disabled, the cursor and last index stay as they were.
		if (!base.enabled)
		{
			return;
		}
		NoteCursor = 0;
		UpdateLastBeatIndex();
	}

	private const float MeasureScale = 2.2f;

	private const float StrongBeatScale = 1.1f;

	private const float WeakBeatScale = 0.55f;

	private GameManager gameManager;

	private BeatMap beatMap;

	protected int NoteCursor;

	protected Transform[] NoteTransforms;

	protected SpriteRenderer[] NoteRenderers;

	protected GameObject[] NoteObjects;

	private float visibleEnd;

	private float visibleStart;

	public float ScrollOffset;

	private float noteSpeed;

	private int lastBeatIndex;

	private TrackFadeManager fadeManager;

	private BasePlayer player;

	/// <summary>
	/// Read only in CreateNotePool, so a change after Start has no effect.
	/// </summary>
	protected int PoolSize = 200;

	public float NoteScale = 1f;

	/// <summary>
	/// Added after the speed scaling, so it is in position units, not seconds.
	/// </summary>
	public float TimingOffset = 0.0125f;

	/// <summary>
	/// The three colours differ only in alpha.
	/// </summary>
	private readonly Color measureColor = new Color(1f, 1f, 1f, 1f);

	private readonly Color strongBeatColor = new Color(1f, 1f, 1f, 0.7f);

	private readonly Color weakBeatColor = new Color(1f, 1f, 1f, 0.4f);
}
