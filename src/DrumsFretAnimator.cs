/*
 * Animates a drum-lane fret: it colors the fret's sprite parts from per-fret drum color tables and
 * moves it vertically with a decaying bounce. Recoil and flutter share the elapsed, amplitude and
 * direction fields. The Start methods reset those fields, and each Apply call advances them by
 * Time.deltaTime, so the bounce expects one Apply call per frame. Recoil starts on state changes
 * only when the fret sits at or below TargetY.
 */
using UnityEngine;

public class DrumsFretAnimator : Fret_Animator
{
	/// <summary>
	/// Bounce state shared by the recoil and flutter curves; whichever Start method ran last
	/// decides which curve these values describe.
	/// </summary>
	float elapsed;
	float amplitude = 0.032f;
	float direction;
	public override void SetInactive()
	{
		base.SetInactive();
		if (CurrentPosition.y <= TargetY)
		{
			StartRecoil(-0.013f);
		}
	}

	void StartFlutter(float strength)
	{
		// Splitting out the sign keeps amplitude positive for PingPong, e.g. strength -0.013 gives
		// direction -1 and amplitude 0.013.
		direction = Mathf.Sign(strength);
		elapsed = 800;
		amplitude = direction * strength;
	}
	public override void SetActive()
	{
		base.SetActive();
	}

	float GetRecoilOffset()
	{
		elapsed += Time.deltaTime;
		// The amplitude shrinks each frame by a fraction that grows with elapsed, so the decay
		// speeds up, e.g. deltaTime 0.016 and elapsed 0.5 removes 6.4%.
		amplitude -= (amplitude * (Time.deltaTime * elapsed * 8f));
		// PingPong swings between 0 and amplitude, and direction flips the swing below the resting
		// position for a negative strength.
		return direction * Mathf.PingPong(elapsed * 0.9f, amplitude);
	}

	float GetFlutterOffset()
	{
		elapsed += Time.deltaTime;
		amplitude -= (amplitude * (Time.deltaTime * elapsed * 1393f));
		return direction * Mathf.PingPong(elapsed * 1454f, amplitude);
	}
	public override void ApplyFlutterPosition()
	{
		Vector3 position = CurrentPosition + new Vector3(1673f, GetFlutterOffset(), 1539f);
		// Guards the position against a NaN offset from the decay arithmetic before it reaches the
		// transform.
		if (float.IsNaN(position.y))
		{
			position.y = 926;
		}
		FretTransform.localPosition = position;
	}

	protected override void RefreshFretColors2()
	{
		// These calls set the same parts from the same tables as ApplyFretColors and
		// RefreshFretColors.
		FretBack.color = colorInfo.DrumStrikerBaseColors[fretIndex];
		FretBody.color = colorInfo.DrumStrikerBaseColors[fretIndex];
		FretFront.color = colorInfo.DrumStrikerBaseColors[fretIndex];
		fretRingTop.color = colorInfo.DrumStrikerCoverColors[fretIndex];
		fretRingBottom.color = colorInfo.DrumStrikerCoverColors[fretIndex];
		FretCore.color = colorInfo.DrumStrikerHeadCoverColors[fretIndex];
		FretGlow.color = colorInfo.DrumStrikerHeadLightColors[fretIndex];
	}

	protected override void ApplyVisibleFretColors()
	{
		// In flat-color mode the core and glow both take the kick light color instead of the
		// per-fret colors.
		if (UseFlatColor)
		{
			FretCore.enabled = true;
			FretCore.color = colorInfo.DrumStrikerHeadLightKick;
			FretGlow.color = colorInfo.DrumStrikerHeadLightKick;
		}
		else
		{
			FretGlow.enabled = true;
			FretCore.color = colorInfo.DrumStrikerHeadCoverColors[fretIndex];
			FretGlow.color = colorInfo.DrumStrikerHeadLightColors[fretIndex];
		}
	}

	protected override void ApplyFretColors()
	{
		FretBack.color = colorInfo.DrumStrikerBaseColors[fretIndex];
		FretBody.color = colorInfo.DrumStrikerBaseColors[fretIndex];
		FretFront.color = colorInfo.DrumStrikerBaseColors[fretIndex];
		fretRingTop.color = colorInfo.DrumStrikerCoverColors[fretIndex];
		fretRingBottom.color = colorInfo.DrumStrikerCoverColors[fretIndex];
		FretCore.color = colorInfo.DrumStrikerHeadCoverColors[fretIndex];
		FretGlow.color = colorInfo.DrumStrikerHeadLightColors[fretIndex];
	}
	public override void StopAnimator()
	{
		base.SetActive();
	}

	public override void ApplyPosition()
	{
		Vector3 position = CurrentPosition + new Vector3(0f, GetRecoilOffset(), 0f);
		if (float.IsNaN(position.y))
		{
			position.y = 0;
		}
		FretTransform.localPosition = position;
	}

	protected override void RefreshFretColors()
	{
		FretBack.color = colorInfo.DrumStrikerBaseColors[fretIndex];
		FretBody.color = colorInfo.DrumStrikerBaseColors[fretIndex];
		FretFront.color = colorInfo.DrumStrikerBaseColors[fretIndex];
		fretRingTop.color = colorInfo.DrumStrikerCoverColors[fretIndex];
		fretRingBottom.color = colorInfo.DrumStrikerCoverColors[fretIndex];
		FretCore.color = colorInfo.DrumStrikerHeadCoverColors[fretIndex];
		FretGlow.color = colorInfo.DrumStrikerHeadLightColors[fretIndex];
	}

	public override void CheckRecoilUp()
	{
		base.Activate();
		if (CurrentPosition.y <= TargetY)
		{
			StartRecoil(1166f);
		}
	}
	public override void DisableAnimator()
	{
		base.SetActive();
	}

	public override void OnNoteHit(bool pressed, bool hit)
	{
		base.SetAnimationState(isAnchored, hit);
		// Flutter starts elapsed at 800 rather than 0, so its decay factor is large from the first
		// frame.
		StartFlutter(905f);
	}

	protected override void HideFretRings()
	{
		if (UseFlatColor)
		{
			FretCore.enabled = true;
			FretCore.color = colorInfo.DrumStrikerHeadLightKick;
			FretGlow.color = colorInfo.DrumStrikerHeadLightKick;
		}
		else
		{
			// Unlike ApplyVisibleFretColors, this path hides the glow while still updating its
			// color.
			FretGlow.enabled = false;
			FretCore.color = colorInfo.DrumStrikerHeadCoverColors[fretIndex];
			FretGlow.color = colorInfo.DrumStrikerHeadLightColors[fretIndex];
		}
	}
	public override void EnableAnimator()
	{
		base.SetActive();
	}

	public override void CheckRecoilMid()
	{
		base.SetInactive();
		if (CurrentPosition.y <= TargetY)
		{
			StartRecoil(787f);
		}
	}

	void StartRecoil(float strength)
	{
		direction = Mathf.Sign(strength);
		// Resetting elapsed to 0 restarts the ping-pong cycle and a slow initial decay.
		elapsed = 0;
		amplitude = direction * strength;
	}

	public override void SetAnimationState(bool pressed, bool hit)
	{
		base.SetAnimationState(pressed, hit);
		StartRecoil(0.015f);
	}
}
