using System.Linq;
using UnityEngine;

public class StarProgress : MonoBehaviour
{
	public void Start()
	{
		this.sr = this.BarTransform.gameObject.GetComponent<SpriteRenderer>();
		Debug.Log(this.sr.color.ToString() + " starprogress");
		this.origColor = this.sr.color;
		this.HeadRenderer.sprite = (this.TailRenderer.sprite = null);
		this.widthAdderStart -= this.starSize;
		this.starpartOffsetY = this.starparticleTransform.localPosition.y;
		if (!SettingsController.particles)
		{
			this.v = this.starParticles.emission;
			this.v.enabled = false;
		}
	}

	public void Reset()
	{
		this.currentStarNumber = 0;
		this.scoreRange = 0;
		this.oldBracket = 0;
		this.HeadRenderer.sprite = (this.TailRenderer.sprite = null);
	}

	public void AddPointsFromStart(int newScore)
	{
		if (GlobalVariables.instance.isPracticeEnabled)
		{
			return;
		}
		this.progressScore += newScore;
		this.Reset();
		for (int i = 0; i < this.starBrackets.Length; i++)
		{
			this.starBrackets[i] = Mathf.CeilToInt((float)this.progressScore * StarProgress.StepMultipliers[i]);
		}
	}

	public void UpdateProgress(int newScore)
	{
		this.ticker += Time.deltaTime;
		if (this.ticker > 0.3f)
		{
			this.ticker -= 0.3f;
			string text = cUtilityClass.starProgressColor;
			if (this.lastColor != text)
			{
				this.lastColor = text;
				StrikeCore.HexColor hexColor = StrikeCore.HexColor.FromHexString(this.lastColor);
				Color color = new Color((float)hexColor.Red, (float)hexColor.Green, (float)hexColor.Blue, 1f);
				if (color == new Color(1f, 1f, 1f, 1f))
				{
					color = this.origColor;
				}
				if (color == Color.black)
				{
					color = Color.clear;
				}
				this.sr.color = color;
			}
		}
		if (this.starBrackets == null)
		{
			return;
		}
		if (this.currentStarNumber == this.maxStarNumber)
		{
			return;
		}
		if (newScore == this.newScorePreviousFrame)
		{
			return;
		}
		int num = this.starBrackets[this.currentStarNumber];
		this.newScorePreviousFrame = newScore;
		while (this.currentStarNumber < this.maxStarNumber && newScore >= num)
		{
			this.oldBracket = num;
			int[] array = this.starBrackets;
			int num2 = this.currentStarNumber + 1;
			this.currentStarNumber = num2;
			num = array[num2];
			this.HeadRenderer.sprite = (this.TailRenderer.sprite = this.Frames[this.currentStarNumber]);
			this.starParticles.Play();
			if (this.currentStarNumber == this.maxStarNumber)
			{
				this.BarTransform.localScale = new Vector3(this.barWidthStart, 0.15f, 1f);
				this.starparticleTransform.localPosition = new Vector3(this.starSize + this.widthAdderStart, this.starpartOffsetY, 0f);
				return;
			}
			this.scoreRange = num - this.oldBracket;
		}
		this.prevPercentage = this.percentage;
		if (this.scoreRange > 0)
		{
			this.percentage = (float)newScore - (float)this.oldBracket;
			this.percentage /= (float)this.scoreRange;
		}
		else
		{
			this.percentage = (float)newScore / (float)num;
		}
		if (this.percentage != this.prevPercentage)
		{
			this.BarTransform.localScale = new Vector3(this.barWidthStart * this.percentage, 0.15f, 1f);
			this.starparticleTransform.localPosition = new Vector3(this.starSize + this.widthAdderStart * this.percentage, this.starpartOffsetY, 0f);
		}
	}

	[SerializeField]
	private ParticleSystem starParticles;

	public Transform BarTransform;

	public Transform starparticleTransform;

	public SpriteRenderer HeadRenderer;

	public SpriteRenderer TailRenderer;

	public Sprite[] Frames;

	private int[] starBrackets = new int[9];

	private int currentStarNumber;

	private int maxStarNumber = 8;

	private int oldBracket;

	private int scoreRange;

	private int progressScore;

	private float barWidthStart = 3.51f;

	private float starSize = 1.07f;

	private float widthAdderStart = 1.63f;

	private float starpartOffsetY;

	private float prevPercentage;

	private float percentage = -1f;

	private int newScorePreviousFrame = -1;

	public static readonly float[] StepMultipliers = (from x in new float[] { 0.1f, 0.5f, 1f, 2f, 2.8f, 3.6f, 4.4f, 5.2f, 6f }
		select x * 1f).ToArray<float>();

	private ParticleSystem.EmissionModule v;

	private SpriteRenderer sr;

	private float ticker;

	private string lastColor;

	private Color origColor;
}
