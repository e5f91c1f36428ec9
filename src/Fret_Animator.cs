/*
 * Animates a fret striker that pops up, sinks back to a rest height or a lower pressed height, and
 * changes its layering and masking with its height. Update runs fixed steps: piston motion, then
 * sorting and colors, then writing CurrentPosition to the transform, then masking, which reads
 * that freshly written position. Start caches the three heights from the body's starting y.
 * SetAnimationState lifts the striker to raisedY, and isPlaying picks whether it settles at the
 * rest or the pressed height.
 */
using UnityEngine;

public class Fret_Animator : BaseFretAnimator
{
	private float raisedY;

	private float restY;

	private float pressedY;

	protected bool UseFlatColor;

	protected Transform FretTransform;

	public SpriteRenderer FretBody;

	public SpriteRenderer FretFront;

	public SpriteRenderer FretBack;

	public SpriteRenderer fretRingTop;

	public SpriteRenderer fretRingBottom;

	public SpriteRenderer FretCore;

	public SpriteRenderer FretGlow;

	public SpriteMask FretMask;

	public Sprite TopSprite;

	public Sprite BottomSprite;

	public Sprite BodySprite;

	public Sprite GlowSprite;

	public Color TintColor;

	protected Vector3 CurrentPosition;

	protected float TargetY;

	private float ticker;

	private bool other;

	/// <summary>
	/// Colors every part from the palette entries at fretIndex; Start calls it once, before any
	/// Update step runs.
	/// </summary>
	protected virtual void ApplyFretColors()
	{
		FretBack.color = colorInfo.GuitarStrikerBaseColors[fretIndex];
		FretBody.color = colorInfo.GuitarStrikerBaseColors[fretIndex];
		FretFront.color = colorInfo.GuitarStrikerBaseColors[fretIndex];
		fretRingTop.color = colorInfo.fretColors[fretIndex];
		fretRingBottom.color = colorInfo.fretColors[fretIndex];
		FretCore.color = colorInfo.GuitarStrikerHeadCoverColors[fretIndex];
		FretGlow.color = colorInfo.GuitarStrikerHeadLightColors[fretIndex];
	}

	public override void SetAnimationState(bool hold, bool flat)
	{
		// Lifts the striker to raisedY; while hold is true, UpdatePiston leaves it there. flat
		// selects the open head-light color until UpdateSorting clears it.
		isAnchored = hold;
		CurrentPosition.y = raisedY;
		UseFlatColor = flat;
	}

	private float pistonSpeed = 0.275f;

	private void UpdateMasking()
	{
		// When this utility flag is set, the mask state stays as it was last set.
		if (cUtilityClass.strikelineFPSFix)
		{
			return;
		}
		// Below rest, the body, core and glow draw only inside the mask and the front sprite is
		// hidden, so the sunken part is clipped.
		if (FretTransform.localPosition.y < restY)
		{
			FretFront.enabled = false;
			FretCore.maskInteraction = (FretGlow.maskInteraction = (FretBody.maskInteraction = SpriteMaskInteraction.VisibleInsideMask));
			FretMask.enabled = true;
		}
		else
		{
			FretFront.enabled = true;
			FretCore.maskInteraction = (FretGlow.maskInteraction = (FretBody.maskInteraction = SpriteMaskInteraction.None));
			FretMask.enabled = false;
		}
	}

	private void UpdateSorting()
	{
		// Above rest, all parts sort in the 20000 range, in front of other sprites. At or below
		// rest they sort at -999 to -994, and flat color is dropped.
		if (CurrentPosition.y > restY)
		{
			SetFrontSortingOrder();
		}
		else
		{
			UseFlatColor = false;
			SetBackSortingOrder();
		}
		if (isPlaying)
		{
			UseFlatColor = false;
			FretCore.enabled = true;
		}
		else
		{
			FretCore.enabled = false;
		}
		ApplyVisibleFretColors();
	}

	private void UpdatePiston()
	{
		if (isAnchored)
		{
			return;
		}
		// The raise is instant, not smoothed. Example: when not playing, the target is restY, and
		// each step lowers y by (1/120) × strikelinePistonSpeed × 0.275 until y is no longer above
		// the target. It then snaps exactly onto the target.
		TargetY = ((!isPlaying) ? restY : pressedY);
		if (CurrentPosition.y > TargetY)
		{
			if (!isAnchored)
			{
				float speedFactor = 1f;
				// Below rest, only the descent toward pressedY remains, and it runs at double
				// speed.
				if (CurrentPosition.y < restY)
				{
					speedFactor = 2f;
				}
				CurrentPosition.y -= 0.008333334f * cUtilityClass.strikelinePistonSpeed * pistonSpeed * speedFactor;
			}
		}
		else
		{
			CurrentPosition.y = TargetY;
		}
	}

	public override void SetInactive()
	{
		isPlaying = false;
	}

	public override void SetActive()
	{
		isPlaying = true;
	}

	protected virtual void ApplyVisibleFretColors()
	{
		if (UseFlatColor)
		{
			FretCore.enabled = true;
			FretCore.color = colorInfo.GuitarStrikerHeadLightOpen;
			FretGlow.color = colorInfo.GuitarStrikerHeadLightOpen;
			return;
		}
		FretGlow.enabled = true;
		FretCore.color = colorInfo.GuitarStrikerHeadCoverColors[fretIndex];
		FretGlow.color = colorInfo.GuitarStrikerHeadLightColors[fretIndex];
	}

	public virtual void ApplyPosition()
	{
		FretTransform.localPosition = CurrentPosition;
	}

	public virtual void ApplyAnimationState(bool hold, bool flat)
	{
		isAnchored = hold;
		CurrentPosition.y = raisedY;
		UseFlatColor = flat;
	}

	public virtual void SyncLocalPosition()
	{
		FretTransform.localPosition = CurrentPosition;
	}

	public virtual void Activate()
	{
		isPlaying = true;
	}

	public virtual void CommitPosition()
	{
		FretTransform.localPosition = CurrentPosition;
	}

	private void Start()
	{
		FretTransform = FretBody.transform;
		// The raised height sits 0.0375 above the starting y, and the pressed height 0.0175 below
		// it.
		raisedY = FretTransform.position.y + 0.0375f;
		restY = FretTransform.position.y;
		pressedY = FretTransform.position.y - 0.0175f;
		ApplyFretColors();
		SetBackSortingOrder();
	}

	protected virtual void RefreshFretColors()
	{
		FretBack.color = colorInfo.GuitarStrikerBaseColors[fretIndex];
		FretBody.color = colorInfo.GuitarStrikerBaseColors[fretIndex];
		FretFront.color = colorInfo.GuitarStrikerBaseColors[fretIndex];
		fretRingTop.color = colorInfo.fretColors[fretIndex];
		fretRingBottom.color = colorInfo.fretColors[fretIndex];
		FretCore.color = colorInfo.GuitarStrikerHeadCoverColors[fretIndex];
		FretGlow.color = colorInfo.GuitarStrikerHeadLightColors[fretIndex];
	}

	private void SetBackSortingOrder()
	{
		// Within each order set, the back draws first and the bottom ring draws last, on top.
		FretBack.sortingOrder = -999;
		FretFront.sortingOrder = -998;
		fretRingTop.sortingOrder = -998;
		FretBody.sortingOrder = -997;
		FretGlow.sortingOrder = -996;
		FretCore.sortingOrder = -995;
		fretRingBottom.sortingOrder = -994;
	}

	private void SetFrontSortingOrder()
	{
		FretBack.sortingOrder = 20000;
		FretFront.sortingOrder = 20001;
		fretRingTop.sortingOrder = 20001;
		FretBody.sortingOrder = 20002;
		FretGlow.sortingOrder = 20003;
		FretCore.sortingOrder = 20004;
		fretRingBottom.sortingOrder = 20005;
	}

	private void Update()
	{
		// Time is doubled and then consumed in 1/60 s steps, giving about 120 steps per second of
		// real time. A long frame runs several steps inside one Update.
		ticker += Time.deltaTime * 2f;
		while (ticker > 0.016666668f)
		{
			other = !other;
			UpdatePiston();
			UpdateSorting();
			ApplyPosition();
			UpdateMasking();
			ticker -= 0.016666668f;
		}
	}
}
