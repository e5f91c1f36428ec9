/*
 * Slides and fades a list of UI targets in or out, relative to positions captured on first enable.
 * ToggleStaggered starts one coroutine per target, stopping that target's earlier one, and delays
 * each by its index so the targets move in sequence. Each coroutine samples both curves by a
 * progress value to set the position between HiddenOffset and ShownOffset and the alpha of the
 * target's CanvasRenderers. OnEnable must run before ToggleStaggered.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Transition : MonoBehaviour
{
	public Vector3 ShownOffset;

	public Vector3 HiddenOffset;

	public AnimationCurve PositionCurve;

	public AnimationCurve AlphaCurve;

	public List<Transform> Targets;

	public float Speed = 1f;

	public float StaggerDelay = 0.25f;

	/// <summary>
	/// Indexed in step with Targets; animations offset from these, so an interrupted animation
	/// never shifts the base position.
	/// </summary>
	private List<Vector3> originalPositions;

	/// <summary>
	/// One slot per target, so a new toggle can stop that target's running animation first.
	/// </summary>
	private List<Coroutine> runningRoutines;

	private IEnumerator HideRoutine(float offset, Transform animatedComponent, Vector3 originalPosition, float speed)
	{
		// Renderers go fully opaque at once, before the stagger wait begins.
		CanvasRenderer[] renderers = animatedComponent.GetComponentsInChildren<CanvasRenderer>();
		foreach (CanvasRenderer renderer in renderers)
		{
			renderer.SetAlpha(1f);
		}
		RectTransform rectTransform = animatedComponent as RectTransform;
		if (speed > 0f)
		{
			yield return new WaitForSecondsRealtime(offset);
			// Progress runs from 1 down to 0 through the same curves the show uses, so hiding
			// replays showing in reverse; at speed 2 this takes about half a second.
			for (float progress = 1f; progress >= 0f; progress -= Time.deltaTime * speed)
			{
				rectTransform.anchoredPosition3D = originalPosition + Vector3.Lerp(HiddenOffset, ShownOffset, PositionCurve.Evaluate(progress));
				foreach (CanvasRenderer renderer in renderers)
				{
					float alpha = AlphaCurve.Evaluate(progress);
					renderer.SetAlpha(alpha);
				}
				yield return new WaitForEndOfFrame();
			}
		}
		// Snaps to the exact end state, since the loop exits one step past 0; at speed zero or
		// below this happens immediately.
		rectTransform.anchoredPosition3D = originalPosition + HiddenOffset;
		foreach (CanvasRenderer renderer in renderers)
		{
			renderer.SetAlpha(0f);
		}
		yield return null;
	}

	private IEnumerator ShowRoutine(float offset, Transform animatedComponent, Vector3 originalPosition, float speed)
	{
		CanvasRenderer[] renderers = animatedComponent.GetComponentsInChildren<CanvasRenderer>();
		foreach (CanvasRenderer renderer in renderers)
		{
			renderer.SetAlpha(0f);
		}
		RectTransform rectTransform = animatedComponent as RectTransform;
		if (speed > 0f)
		{
			yield return new WaitForSecondsRealtime(offset);
			for (float progress = 0f; progress <= 1f; progress += Time.deltaTime * speed)
			{
				rectTransform.anchoredPosition3D = originalPosition + Vector3.Lerp(HiddenOffset, ShownOffset, PositionCurve.Evaluate(progress));
				foreach (CanvasRenderer renderer in renderers)
				{
					float alpha = AlphaCurve.Evaluate(progress);
					renderer.SetAlpha(alpha);
				}
				yield return new WaitForEndOfFrame();
			}
		}
		rectTransform.anchoredPosition3D = originalPosition + ShownOffset;
		foreach (CanvasRenderer renderer in renderers)
		{
			renderer.SetAlpha(1f);
		}
		yield return null;
	}

	public void ToggleStaggered(bool show = true, float delay = 0f)
	{
		// Built once, with one empty slot per target.
		if (runningRoutines == null)
		{
			runningRoutines = new List<Coroutine>();
			for (int i = 0; i < Targets.Count; i++)
			{
				runningRoutines.Add(null);
			}
		}
		for (int j = 0; j < Targets.Count; j++)
		{
			Transform target = Targets[j];
			Vector3 originalPosition = originalPositions[j];
			if (runningRoutines[j] != null)
			{
				StopCoroutine(runningRoutines[j]);
			}
			if (show)
			{
				// With three targets and StaggerDelay 0.25, the waits are 0, 0.25 and 0.5, plus
				// delay.
				runningRoutines[j] = StartCoroutine(ShowRoutine(StaggerDelay * (float)j + delay, target, originalPosition, Speed));
			}
			else
			{
				// Hiding reverses the order, so the last target waits only for delay.
				runningRoutines[j] = StartCoroutine(HideRoutine(StaggerDelay * (float)(Targets.Count - 1 - j) + delay, target, originalPosition, Speed));
			}
		}
	}

	private void OnEnable()
	{
		// Only the first enable records positions; later enables keep them.
		if (originalPositions != null)
		{
			return;
		}
		originalPositions = new List<Vector3>();
		foreach (Transform item in Targets)
		{
			originalPositions.Add((item.transform as RectTransform).anchoredPosition3D);
		}
	}
}
