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

	ChartData IChartSectionProvider.Section
	{
		get
		{
			return this.Section;
		}
	}

	public void Start()
	{
		this.fadeManager = base.GetComponent<TrackFadeManager>();
		this.player = base.gameObject.GetComponent<BasePlayer>();
		if (this.player.playerStuff.playerProfile.HasModChartModifier)
		{
			base.enabled = false;
		}
		this.gameManager = GameObject.Find("Game Manager").GetComponent<GameManager>();
		this.noteSpeed = this.player.playerStuff.playerProfile.noteSpeed.CurrentValue;
		this.beatMap = this.gameManager.ChartTimeline;
		this.UpdateLastBeatIndex();
		this.CreateNotePool();
		this.fadeManager.RegisterFadeListener(this);
	}

	public void Update()
	{
		this.RenderVisibleNotes();
	}

	public void OnDisable()
	{
		if (this.NoteObjects == null)
		{
			return;
		}
		foreach (GameObject noteObject in this.NoteObjects)
		{
			noteObject.SetActive(false);
		}
	}

	private void CreateNotePool()
	{
		this.NoteObjects = new GameObject[this.PoolSize];
		this.NoteTransforms = new Transform[this.PoolSize];
		this.NoteRenderers = new SpriteRenderer[this.PoolSize];
		GameObject prefab = Resources.Load("Prefabs/Gameplay/Notes/Beatline") as GameObject;
		for (int i = 0; i < this.PoolSize; i++)
		{
			this.NoteObjects[i] = Object.Instantiate<GameObject>(prefab, Vector3.zero, prefab.transform.rotation);
			this.NoteObjects[i].SetActive(false);
			this.NoteObjects[i].transform.parent = base.transform;
			this.NoteObjects[i].transform.localScale = new Vector3(this.NoteScale, 1f);
			this.NoteTransforms[i] = this.NoteObjects[i].transform;
			this.NoteRenderers[i] = this.NoteObjects[i].GetComponent<SpriteRenderer>();
		}
	}

	public void RenderVisibleNotes()
	{
		int i = 0;
		while (i < this.PoolSize)
		{
			int index = this.NoteCursor + i;
			if (index > this.lastBeatIndex)
			{
				break;
			}
			double offset = this.beatMap.BeatTimes[index] - this.gameManager.displayTime;
			float position = (float)(this.ScrollOffset + offset * this.noteSpeed) + this.TimingOffset;
			if (position > this.visibleEnd)
			{
				break;
			}
			if (position <= this.visibleStart)
			{
				this.NoteCursor++;
				continue;
			}
			BeatKind kind = this.beatMap.BeatTypes[index];
			this.NoteObjects[i].SetActive(true);
			this.NoteTransforms[i].localScale = new Vector3(this.NoteScale, this.GetBeatScale(kind));
			this.NoteTransforms[i].localPosition = new Vector3(0f, 0f, position);
			Color color;
			if (kind == BeatKind.MEASURE)
			{
				color = this.measureColor;
			}
			else if (kind == BeatKind.BEAT_WEAK)
			{
				color = this.weakBeatColor;
			}
			else
			{
				color = this.strongBeatColor;
			}
			this.NoteRenderers[i].color = color;
			i++;
		}
		while (i < this.NoteObjects.Length && this.NoteObjects[i].activeSelf)
		{
			this.NoteObjects[i].SetActive(false);
			i++;
		}
	}

	private void UpdateLastBeatIndex()
	{
		this.player = base.GetComponent<BasePlayer>();
		if (this.player.notes == null || this.player.notes.Count == 0)
		{
			this.lastBeatIndex = -1;
			return;
		}
		float num = 0f;
		using (List<Note>.Enumerator enumerator = this.player.notes.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Note note = enumerator.Current;
				if (note.EndTime > num)
				{
					num = note.EndTime;
				}
			}
		}
		this.lastBeatIndex = this.beatMap.BeatTotal - 1;
		while (this.lastBeatIndex > 0)
		{
			if (num > this.beatMap.BeatTimes[this.lastBeatIndex])
			{
				break;
			}
			this.lastBeatIndex--;
		}
		if (this.lastBeatIndex < this.beatMap.BeatTotal - 1)
		{
			this.lastBeatIndex++;
		}
	}

	private float GetBeatScale(BeatKind kind)
	{
		if (kind == BeatKind.BEAT_STRONG)
		{
			return StrongBeatScale * this.NoteScale;
		}
		if (kind == BeatKind.BEAT_WEAK)
		{
			return WeakBeatScale * this.NoteScale;
		}
		if (kind == BeatKind.MEASURE)
		{
			return MeasureScale * this.NoteScale;
		}
		return 1f;
	}

	public void SetPlayWindow(float start, float end, float fadeStart, float fadeEnd)
	{
		this.visibleEnd = end;
		this.visibleStart = start;
	}

	public void SetVisibleWindow(float start, float end, float fadeStart, float fadeEnd)
	{
		this.visibleEnd = end;
		this.visibleStart = start;
	}

	public void SetLookAheadWindow(float start, float end, float fadeStart, float fadeEnd)
	{
		this.visibleEnd = end;
		this.visibleStart = start;
	}

	public void Reset()
	{
		if (!base.enabled)
		{
			return;
		}
		this.NoteCursor = 0;
		this.UpdateLastBeatIndex();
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

	protected int PoolSize = 200;

	public float NoteScale = 1f;

	public float TimingOffset = 0.0125f;

	private readonly Color measureColor = new Color(1f, 1f, 1f, 1f);

	private readonly Color strongBeatColor = new Color(1f, 1f, 1f, 0.7f);

	private readonly Color weakBeatColor = new Color(1f, 1f, 1f, 0.4f);
}
