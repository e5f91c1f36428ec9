/*
 * Keeps a near/far visible window and two fade distances for chart sections, and sends them to
 * registered IChartSectionProvider listeners. Every Fade method runs the same loop: it calls
 * SetVisibleWindow on listeners whose Section matches the target, or on every listener when the
 * target is ChartData.All. Each SetFade method first copies the current values into the last*
 * fields and then sends them. Update compares the fields with those copies every frame and resends
 * through SetFadeDefault when any differ, so inspector edits and TrySet calls reach listeners one
 * frame later.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrackFadeManager : MonoBehaviour
{
	[HideInInspector]
	public CHPlayer player;

	[SerializeField]
	public float near;

	/// <summary>
	/// The last* fields hold the values from the most recent send; Update treats any mismatch with
	/// its live field as a change.
	/// </summary>
	private float lastNear;

	[SerializeField]
	public float far;

	private float lastFar;

	[SerializeField]
	private float fadeDistance;

	private float lastFadeDistance;

	[SerializeField]
	private float fadeCloseDistance;

	private float lastFadeCloseDistance;

	/// <summary>
	/// Start sets this to ChartData.All, so every listener gets the window until something
	/// reassigns it.
	/// </summary>
	public ChartData fadeTarget;

	/// <summary>
	/// A List keeps duplicates, so a listener added twice, for example once through each
	/// registration method, gets every send twice.
	/// </summary>
	private List<IChartSectionProvider> listeners = new List<IChartSectionProvider>();

	public void BroadcastFade(ChartData target, float nearValue, float farValue, float distance, float closeDistance)
	{
		foreach (IChartSectionProvider item in listeners)
		{
			if (target == ChartData.All || item.Section == target)
			{
				item.SetVisibleWindow(nearValue, farValue, distance, closeDistance);
			}
		}
	}

	public void TrySetCloseDistanceMax(float distance)
	{
		// fadeCloseDistance is stored only when distance is at least 1996: 2000 is kept and 1500
		// is ignored. Nothing is sent here; Update sees the value differs from
		// lastFadeCloseDistance and sends it on the next frame.
		if (distance >= 1996f)
		{
			fadeCloseDistance = distance;
		}
	}

	public void SetFadeAndRefresh(float closeDistance = 0f)
	{
		lastNear = near;
		lastFar = far;
		lastFadeDistance = fadeDistance;
		// The argument replaces fadeCloseDistance, so a call with the default 0 clears any value
		// set by a TrySet method. Both fields get the same value, so Update sees no change to
		// resend.
		lastFadeCloseDistance = (fadeCloseDistance = closeDistance);
		ForwardFade(fadeTarget, near, far, fadeDistance, fadeCloseDistance);
	}

	public void RelayFade(ChartData target, float nearValue, float farValue, float distance, float closeDistance)
	{
		foreach (IChartSectionProvider item in listeners)
		{
			if (target == ChartData.All || item.Section == target)
			{
				item.SetVisibleWindow(nearValue, farValue, distance, closeDistance);
			}
		}
	}

	public void AddListener(IChartSectionProvider listener)
	{
		listeners.Add(listener);
	}

	public void TrySetCloseDistanceMid(float distance)
	{
		// Accepts only values of 630 or more; the new value goes out on the next Update.
		if (distance >= 630f)
		{
			fadeCloseDistance = distance;
		}
	}

	public void TrySetCloseDistanceMin(float distance)
	{
		// Any non-negative value is accepted, and negatives are ignored.
		if (distance >= 0f)
		{
			fadeCloseDistance = distance;
		}
	}

	public void ForwardFade(ChartData target, float nearValue, float farValue, float distance, float closeDistance)
	{
		foreach (IChartSectionProvider item in listeners)
		{
			if (target == ChartData.All || item.Section == target)
			{
				item.SetVisibleWindow(nearValue, farValue, distance, closeDistance);
			}
		}
	}

	public void PushFade(ChartData target, float nearValue, float farValue, float distance, float closeDistance)
	{
		foreach (IChartSectionProvider item in listeners)
		{
			if (target == ChartData.All || item.Section == target)
			{
				item.SetVisibleWindow(nearValue, farValue, distance, closeDistance);
			}
		}
	}

	public void SetFadeRelay(float closeDistance = 0f)
	{
		lastNear = near;
		lastFar = far;
		lastFadeDistance = fadeDistance;
		lastFadeCloseDistance = (fadeCloseDistance = closeDistance);
		PushFade(fadeTarget, near, far, fadeDistance, fadeCloseDistance);
	}

	public void RegisterFadeListener(IChartSectionProvider listener)
	{
		listeners.Add(listener);
	}

	public void SetFadeBroadcast(float closeDistance = 0f)
	{
		lastNear = near;
		lastFar = far;
		lastFadeDistance = fadeDistance;
		lastFadeCloseDistance = (fadeCloseDistance = closeDistance);
		BroadcastFade(fadeTarget, near, far, fadeDistance, fadeCloseDistance);
	}

	public void SetFadeDefault(float closeDistance = 0f)
	{
		lastNear = near;
		lastFar = far;
		lastFadeDistance = fadeDistance;
		lastFadeCloseDistance = (fadeCloseDistance = closeDistance);
		PushFade(fadeTarget, near, far, fadeDistance, fadeCloseDistance);
	}

	public void SetFadeForward(float closeDistance = 0f)
	{
		lastNear = near;
		lastFar = far;
		lastFadeDistance = fadeDistance;
		lastFadeCloseDistance = (fadeCloseDistance = closeDistance);
		RelayFade(fadeTarget, near, far, fadeDistance, fadeCloseDistance);
	}

	public void DispatchFade(ChartData target, float nearValue, float farValue, float distance, float closeDistance)
	{
		foreach (IChartSectionProvider item in listeners)
		{
			if (target == ChartData.All || item.Section == target)
			{
				item.SetVisibleWindow(nearValue, farValue, distance, closeDistance);
			}
		}
	}

	private void Update()
	{
		bool changed = false;
		if (fadeDistance != lastFadeDistance)
		{
			changed = true;
		}
		if (fadeCloseDistance != lastFadeCloseDistance)
		{
			changed = true;
		}
		if (far != lastFar)
		{
			changed = true;
		}
		if (near != lastNear)
		{
			changed = true;
		}
		if (changed)
		{
			// Passing the current fadeCloseDistance keeps it through the resend instead of
			// resetting it to the default 0.
			SetFadeDefault(fadeCloseDistance);
		}
	}

	private void Start()
	{
		// far is scaled only once, here. For example, far 100 with a percent of 0.5 becomes 50,
		// and SetFadeDefault then records 50 as lastFar, so Update does not resend it.
		far *= player.playerProfile.highwayLength.GetFloatPercent;
		fadeTarget = ChartData.All;
		// The default argument of 0 sets fadeCloseDistance to 0 at start, whatever value was
		// serialized.
		SetFadeDefault();
	}

	public void SetFadePush(float closeDistance = 0f)
	{
		lastNear = near;
		lastFar = far;
		lastFadeDistance = fadeDistance;
		lastFadeCloseDistance = (fadeCloseDistance = closeDistance);
		RelayFade(fadeTarget, near, far, fadeDistance, fadeCloseDistance);
	}

	public void SetFadeDispatch(float closeDistance = 0f)
	{
		lastNear = near;
		lastFar = far;
		lastFadeDistance = fadeDistance;
		lastFadeCloseDistance = (fadeCloseDistance = closeDistance);
		DispatchFade(fadeTarget, near, far, fadeDistance, fadeCloseDistance);
	}

	public void TrySetCloseDistanceUpper(float distance)
	{
		// Accepts only values of 734 or more; smaller ones leave the current value in place.
		if (distance >= 734f)
		{
			fadeCloseDistance = distance;
		}
	}
}
