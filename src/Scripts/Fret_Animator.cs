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

	protected virtual void ApplyFretColors()
	{
		FretBack.color = colorInfo.ʿʽʶʴʸʷʶʺˀʸʴ[fretIndex];
		FretBody.color = colorInfo.ʿʽʶʴʸʷʶʺˀʸʴ[fretIndex];
		FretFront.color = colorInfo.ʿʽʶʴʸʷʶʺˀʸʴ[fretIndex];
		fretRingTop.color = colorInfo.fretColors[fretIndex];
		fretRingBottom.color = colorInfo.fretColors[fretIndex];
		FretCore.color = colorInfo.ʵʻʻʲʵʲʽʻʻʾʳ[fretIndex];
		FretGlow.color = colorInfo.ʺʶˁʲˁʺʴʶʼʽʾ[fretIndex];
	}

	public override void SetAnimationState(bool ʵˁʽʸʻʲʸʹʸʴʺ, bool ʹʹʸˀʳʾʴʺʺʻʸ)
	{
		ˁʸʶʶʿʿʽʿʴʶˀ = ʵˁʽʸʻʲʸʹʸʴʺ;
		CurrentPosition.y = raisedY;
		UseFlatColor = ʹʹʸˀʳʾʴʺʺʻʸ;
	}

	private float pistonSpeed = 0.275f;

	private void UpdateMasking()
	{
		if (cUtilityClass.strikelineFPSFix)
		{
			return;
		}
		if ((double)FretTransform.localPosition.y < restY)
		{
			FretFront.enabled = false;
			SpriteRenderer spriteRenderer = FretCore;
			SpriteMaskInteraction spriteMaskInteraction = (FretGlow.maskInteraction = (FretBody.maskInteraction = SpriteMaskInteraction.VisibleInsideMask));
			spriteRenderer.maskInteraction = spriteMaskInteraction;
			FretMask.enabled = true;
		}
		else
		{
			FretFront.enabled = true;
			SpriteRenderer spriteRenderer2 = FretCore;
			SpriteMaskInteraction spriteMaskInteraction = (FretGlow.maskInteraction = (FretBody.maskInteraction = SpriteMaskInteraction.None));
			spriteRenderer2.maskInteraction = spriteMaskInteraction;
			FretMask.enabled = false;
		}
	}

	private void UpdateSorting()
	{
		if (CurrentPosition.y > restY)
		{
			SetFrontSortingOrder();
		}
		else
		{
			UseFlatColor = false;
			SetBackSortingOrder();
		}
		if (ʶʿʲʿʹʼʽʶʵʴʾ)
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
		if (ˁʸʶʶʿʿʽʿʴʶˀ)
		{
			return;
		}
		float num = ((!ʶʿʲʿʹʼʽʶʵʴʾ) ? restY : pressedY);
		TargetY = num;
		if (CurrentPosition.y > TargetY)
		{
			if (!ˁʸʶʶʿʿʽʿʴʶˀ)
			{
				float num2 = 1f;
				if (CurrentPosition.y < restY)
				{
					num2 = 2f;
				}
				CurrentPosition.y -= 0.008333334f * cUtilityClass.strikelinePistonSpeed * pistonSpeed * num2;
			}
		}
		else
		{
			CurrentPosition.y = TargetY;
		}
	}

	public override void SetInactive()
	{
		ʶʿʲʿʹʼʽʶʵʴʾ = false;
	}

	public override void SetActive()
	{
		ʶʿʲʿʹʼʽʶʵʴʾ = true;
	}

	protected virtual void ApplyVisibleFretColors()
	{
		if (UseFlatColor)
		{
			FretCore.enabled = true;
			FretCore.color = colorInfo.ˁʴˀʳʽʲʼʽʵʽʺ;
			FretGlow.color = colorInfo.ˁʴˀʳʽʲʼʽʵʽʺ;
			return;
		}
		FretGlow.enabled = true;
		FretCore.color = colorInfo.ʵʻʻʲʵʲʽʻʻʾʳ[fretIndex];
		FretGlow.color = colorInfo.ʺʶˁʲˁʺʴʶʼʽʾ[fretIndex];
	}

	public virtual void ApplyPosition()
	{
		FretTransform.localPosition = CurrentPosition;
	}

	public virtual void ApplyAnimationState(bool ʵˁʽʸʻʲʸʹʸʴʺ, bool ʹʹʸˀʳʾʴʺʺʻʸ)
	{
		ˁʸʶʶʿʿʽʿʴʶˀ = ʵˁʽʸʻʲʸʹʸʴʺ;
		CurrentPosition.y = raisedY;
		UseFlatColor = ʹʹʸˀʳʾʴʺʺʻʸ;
	}

	public virtual void SyncLocalPosition()
	{
		FretTransform.localPosition = CurrentPosition;
	}

	public virtual void Activate()
	{
		ʶʿʲʿʹʼʽʶʵʴʾ = true;
	}

	public virtual void CommitPosition()
	{
		FretTransform.localPosition = CurrentPosition;
	}

	private void Start()
	{
		FretTransform = FretBody.transform;
		raisedY = FretTransform.position.y + 0.0375f;
		restY = FretTransform.position.y;
		pressedY = FretTransform.position.y - 0.0175f;
		ApplyFretColors();
		SetBackSortingOrder();
	}

	protected virtual void RefreshFretColors()
	{
		FretBack.color = colorInfo.ʿʽʶʴʸʷʶʺˀʸʴ[fretIndex];
		FretBody.color = colorInfo.ʿʽʶʴʸʷʶʺˀʸʴ[fretIndex];
		FretFront.color = colorInfo.ʿʽʶʴʸʷʶʺˀʸʴ[fretIndex];
		fretRingTop.color = colorInfo.fretColors[fretIndex];
		fretRingBottom.color = colorInfo.fretColors[fretIndex];
		FretCore.color = colorInfo.ʵʻʻʲʵʲʽʻʻʾʳ[fretIndex];
		FretGlow.color = colorInfo.ʺʶˁʲˁʺʴʶʼʽʾ[fretIndex];
	}

	private void SetBackSortingOrder()
	{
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
