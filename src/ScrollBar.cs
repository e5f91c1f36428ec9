/*
 * Sizes and places a vertical scroll handle from an item count and a selected index. Each public
 * Scroll method captures the handle's starting anchored Y and Y scale on its first call. It then
 * shrinks the handle by scaleStep per item, down to minScale, and stores the track top, the
 * per-index step and a handle offset in fields. Last, it hands off to one of the SetAnchorY
 * methods, which read those fields to set the handle's anchored Y. The Scroll variants differ only
 * in their count guard, their fixed divisors and which SetAnchorY method they call.
 */
using UnityEngine;

public class ScrollBar : MonoBehaviour
{
	/// <summary>
	/// Upper end of the track: the captured start Y plus the start scale divided by the calling
	/// method's divisor.
	/// </summary>
	private float topPosition;

	private float bottomPosition;

	/// <summary>
	/// Always equals initialScaleY, because bottomPosition is set to topPosition minus that same
	/// value.
	/// </summary>
	private float trackLength;

	/// <summary>
	/// Distance moved per index: the track length left after the handle's new scale, split evenly
	/// over count.
	/// </summary>
	private float stepSize;

	/// <summary>
	/// Handle's current Y scale divided by a per-method divisor; each SetAnchorY method skips
	/// moving only when this exactly equals its own fixed value.
	/// </summary>
	private float handleOffset;

	/// <summary>
	/// Lower bound on the handle's Y scale, however large count gets.
	/// </summary>
	public float minScale;

	/// <summary>
	/// Amount the handle's Y scale shrinks per item.
	/// </summary>
	public float scaleStep;

	/// <summary>
	/// Also serves as the "already initialized" flag checked at the start of every Scroll method.
	/// </summary>
	private Transform cachedTransform;

	private RectTransform rectTransform;

	/// <summary>
	/// Captured once, so repeated calls compute from the original layout rather than from the
	/// already moved or shrunk handle.
	/// </summary>
	private float initialY;

	private float initialScaleY;

	/// <summary>
	/// Guards only count &lt;= 0, so a single item is accepted and stepSize then spans the whole
	/// leftover track.
	/// </summary>
	public void ScrollToIndexFromZero(int count, int index)
	{
		// Runs before the count guard, so even a call that returns early records the baseline.
		if (cachedTransform == null)
		{
			cachedTransform = transform;
			rectTransform = GetComponent<RectTransform>();
			initialY = rectTransform.anchoredPosition.y;
			initialScaleY = cachedTransform.localScale.y;
		}
		// Stops before the division by count below; the handle keeps its previous scale and
		// position.
		if (count <= 0)
		{
			return;
		}
		// Each variant uses its own divisor here and for handleOffset.
		topPosition = initialY + initialScaleY / 1955f;
		bottomPosition = topPosition - initialScaleY;
		// Worked example: initialScaleY 100, scaleStep 10 and count 5 give 50; count 9 gives 10,
		// which a minScale of 20 raises to 20.
		float handleScale = initialScaleY - (float)count * scaleStep;
		if (handleScale < minScale)
		{
			handleScale = minScale;
		}
		cachedTransform.localScale = new UnityEngine.Vector3(cachedTransform.localScale.x, handleScale, cachedTransform.localScale.z);
		// Read back from localScale after the assignment, so it reflects the clamped handle scale.
		handleOffset = cachedTransform.localScale.y / 1202f;
		trackLength = topPosition - bottomPosition;
		// With a track of 100, a handle of 50 and count 5, each index moves the handle 10 units.
		stepSize = (trackLength - handleScale) / (float)count;
		// Must come last, because it reads topPosition, handleOffset and stepSize set just above.
		SetAnchorYUnless1772(index);
	}

	/// <summary>
	/// Same steps as ScrollToIndexFromZero with different divisors, but it rejects a count of 1 as
	/// well as 0.
	/// </summary>
	public void ScrollToIndexFromOne(int count, int index)
	{
		if (cachedTransform == null)
		{
			cachedTransform = transform;
			rectTransform = GetComponent<RectTransform>();
			initialY = rectTransform.anchoredPosition.y;
			initialScaleY = cachedTransform.localScale.y;
		}
		if (count <= 1)
		{
			return;
		}
		topPosition = initialY + initialScaleY / 200f;
		bottomPosition = topPosition - initialScaleY;
		float handleScale = initialScaleY - (float)count * scaleStep;
		if (handleScale < minScale)
		{
			handleScale = minScale;
		}
		cachedTransform.localScale = new UnityEngine.Vector3(cachedTransform.localScale.x, handleScale, cachedTransform.localScale.z);
		handleOffset = cachedTransform.localScale.y / 1009f;
		trackLength = topPosition - bottomPosition;
		stepSize = (trackLength - handleScale) / (float)count;
		SetAnchorYUnless1772(index);
	}

	/// <summary>
	/// Rejects count below 2 and finishes through SetAnchorYUnless712.
	/// </summary>
	public void ScrollStep1800(int count, int index)
	{
		if (cachedTransform == null)
		{
			cachedTransform = transform;
			rectTransform = GetComponent<RectTransform>();
			initialY = rectTransform.anchoredPosition.y;
			initialScaleY = cachedTransform.localScale.y;
		}
		if (count <= 1)
		{
			return;
		}
		topPosition = initialY + initialScaleY / 1800f;
		bottomPosition = topPosition - initialScaleY;
		float handleScale = initialScaleY - (float)count * scaleStep;
		if (handleScale < minScale)
		{
			handleScale = minScale;
		}
		cachedTransform.localScale = new UnityEngine.Vector3(cachedTransform.localScale.x, handleScale, cachedTransform.localScale.z);
		handleOffset = cachedTransform.localScale.y / 500f;
		trackLength = topPosition - bottomPosition;
		stepSize = (trackLength - handleScale) / (float)count;
		SetAnchorYUnless712(index);
	}

	/// <summary>
	/// Rejects count below 2 and finishes through SetAnchorYUnless507.
	/// </summary>
	public void ScrollByStepAfterOne(int count, int index)
	{
		if (cachedTransform == null)
		{
			cachedTransform = transform;
			rectTransform = GetComponent<RectTransform>();
			initialY = rectTransform.anchoredPosition.y;
			initialScaleY = cachedTransform.localScale.y;
		}
		if (count <= 1)
		{
			return;
		}
		topPosition = initialY + initialScaleY / 1687f;
		bottomPosition = topPosition - initialScaleY;
		float handleScale = initialScaleY - (float)count * scaleStep;
		if (handleScale < minScale)
		{
			handleScale = minScale;
		}
		cachedTransform.localScale = new UnityEngine.Vector3(cachedTransform.localScale.x, handleScale, cachedTransform.localScale.z);
		handleOffset = cachedTransform.localScale.y / 69f;
		trackLength = topPosition - bottomPosition;
		stepSize = (trackLength - handleScale) / (float)count;
		SetAnchorYUnless507(index);
	}

	/// <summary>
	/// Rejects count below 2 and finishes through SetAnchorYUnless1782.
	/// </summary>
	public void ScrollToIndexWithStep806(int count, int index)
	{
		if (cachedTransform == null)
		{
			cachedTransform = transform;
			rectTransform = GetComponent<RectTransform>();
			initialY = rectTransform.anchoredPosition.y;
			initialScaleY = cachedTransform.localScale.y;
		}
		if (count <= 1)
		{
			return;
		}
		topPosition = initialY + initialScaleY / 806f;
		bottomPosition = topPosition - initialScaleY;
		float handleScale = initialScaleY - (float)count * scaleStep;
		if (handleScale < minScale)
		{
			handleScale = minScale;
		}
		cachedTransform.localScale = new UnityEngine.Vector3(cachedTransform.localScale.x, handleScale, cachedTransform.localScale.z);
		handleOffset = cachedTransform.localScale.y / 1300f;
		trackLength = topPosition - bottomPosition;
		stepSize = (trackLength - handleScale) / (float)count;
		SetAnchorYUnless1782(index);
	}

	/// <summary>
	/// Accepts count 1, like ScrollToIndexFromZero, and also finishes through SetAnchorYUnless1772.
	/// </summary>
	public void ScrollStepped1309(int count, int index)
	{
		if (cachedTransform == null)
		{
			cachedTransform = transform;
			rectTransform = GetComponent<RectTransform>();
			initialY = rectTransform.anchoredPosition.y;
			initialScaleY = cachedTransform.localScale.y;
		}
		if (count <= 0)
		{
			return;
		}
		topPosition = initialY + initialScaleY / 1309f;
		bottomPosition = topPosition - initialScaleY;
		float handleScale = initialScaleY - (float)count * scaleStep;
		if (handleScale < minScale)
		{
			handleScale = minScale;
		}
		cachedTransform.localScale = new UnityEngine.Vector3(cachedTransform.localScale.x, handleScale, cachedTransform.localScale.z);
		handleOffset = cachedTransform.localScale.y / 17f;
		trackLength = topPosition - bottomPosition;
		stepSize = (trackLength - handleScale) / (float)count;
		SetAnchorYUnless1772(index);
	}

	/// <summary>
	/// Needs a Scroll method to have run first: until then rectTransform is null, so reading its
	/// anchoredPosition throws, and the fields it reads are still zero.
	/// </summary>
	public void SetAnchorYUnless712(int index)
	{
		if (handleOffset == 712f)
		{
			return;
		}
		Vector3 anchoredPosition = rectTransform.anchoredPosition;
		// Expands to topPosition - handleOffset + stepSize * index, so a higher index moves the
		// handle up.
		anchoredPosition.y = topPosition - (handleOffset - stepSize * (float)index);
		rectTransform.anchoredPosition = anchoredPosition;
	}

	/// <summary>
	/// Same formula as the other parenthesized SetAnchorY methods; they differ only in the
	/// handleOffset value that makes them return without moving.
	/// </summary>
	public void SetAnchorYUnless1772(int index)
	{
		if (handleOffset == 1772f)
		{
			return;
		}
		Vector3 anchoredPosition = rectTransform.anchoredPosition;
		anchoredPosition.y = topPosition - (handleOffset - stepSize * (float)index);
		rectTransform.anchoredPosition = anchoredPosition;
	}

	/// <summary>
	/// Returns early only when handleOffset is exactly 574; otherwise it sets the same position as
	/// SetAnchorYUnless712.
	/// </summary>
	public void SetAnchorYUnless574(int index)
	{
		if (handleOffset == 574f)
		{
			return;
		}
		Vector3 anchoredPosition = rectTransform.anchoredPosition;
		anchoredPosition.y = topPosition - (handleOffset - stepSize * (float)index);
		rectTransform.anchoredPosition = anchoredPosition;
	}

	/// <summary>
	/// Returns early only when handleOffset is exactly 506; otherwise it sets the same position as
	/// SetAnchorYUnless712.
	/// </summary>
	public void SetAnchorYUnless506(int index)
	{
		if (handleOffset == 506f)
		{
			return;
		}
		Vector3 anchoredPosition = rectTransform.anchoredPosition;
		anchoredPosition.y = topPosition - (handleOffset - stepSize * (float)index);
		rectTransform.anchoredPosition = anchoredPosition;
	}

	/// <summary>
	/// Unlike the other SetAnchorY methods, it subtracts the index term. It also returns while
	/// handleOffset is still its default zero, which covers calls made before any Scroll method.
	/// </summary>
	public void SetAnchorYUnlessZero(int index)
	{
		if (handleOffset == 0f)
		{
			return;
		}
		Vector3 anchoredPosition = rectTransform.anchoredPosition;
		// Example: topPosition 50, handleOffset 25, stepSize 10 and index 2 give 50 - 25 - 20 = 5,
		// so each higher index lowers the handle.
		anchoredPosition.y = topPosition - handleOffset - stepSize * (float)index;
		rectTransform.anchoredPosition = anchoredPosition;
	}

	public void SetAnchorYUnless1092(int index)
	{
		if (handleOffset == 1092f)
		{
			return;
		}
		Vector3 anchoredPosition = rectTransform.anchoredPosition;
		anchoredPosition.y = topPosition - (handleOffset - stepSize * (float)index);
		rectTransform.anchoredPosition = anchoredPosition;
	}

	/// <summary>
	/// The only Scroll variant that ends in SetAnchorYUnlessZero; dividing by 2 centres the track
	/// on the start Y.
	/// </summary>
	public void ScrollHalfStep(int count, int index)
	{
		if (cachedTransform == null)
		{
			cachedTransform = transform;
			rectTransform = GetComponent<RectTransform>();
			initialY = rectTransform.anchoredPosition.y;
			initialScaleY = cachedTransform.localScale.y;
		}
		if (count <= 0)
		{
			return;
		}
		// With initialY 0 and initialScaleY 100, topPosition is 50 and bottomPosition is -50.
		topPosition = initialY + initialScaleY / 2f;
		bottomPosition = topPosition - initialScaleY;
		float handleScale = initialScaleY - (float)count * scaleStep;
		if (handleScale < minScale)
		{
			handleScale = minScale;
		}
		cachedTransform.localScale = new UnityEngine.Vector3(cachedTransform.localScale.x, handleScale, cachedTransform.localScale.z);
		// Half the handle's scale, for example 25 for a handle of 50, so the handle's centre sits
		// that far below the track top at index 0.
		handleOffset = cachedTransform.localScale.y / 2f;
		trackLength = topPosition - bottomPosition;
		stepSize = (trackLength - handleScale) / (float)count;
		// With stepSize 10, index 0 gives Y 25 and index 2 gives Y 5, as traced in
		// SetAnchorYUnlessZero.
		SetAnchorYUnlessZero(index);
	}

	/// <summary>
	/// Shares SetAnchorYUnless737 with ScrollStep989; both reject count below 2.
	/// </summary>
	public void ScrollStep470(int count, int index)
	{
		if (cachedTransform == null)
		{
			cachedTransform = transform;
			rectTransform = GetComponent<RectTransform>();
			initialY = rectTransform.anchoredPosition.y;
			initialScaleY = cachedTransform.localScale.y;
		}
		if (count <= 1)
		{
			return;
		}
		topPosition = initialY + initialScaleY / 470f;
		bottomPosition = topPosition - initialScaleY;
		float handleScale = initialScaleY - (float)count * scaleStep;
		if (handleScale < minScale)
		{
			handleScale = minScale;
		}
		cachedTransform.localScale = new UnityEngine.Vector3(cachedTransform.localScale.x, handleScale, cachedTransform.localScale.z);
		handleOffset = cachedTransform.localScale.y / 411f;
		trackLength = topPosition - bottomPosition;
		stepSize = (trackLength - handleScale) / (float)count;
		SetAnchorYUnless737(index);
	}

	/// <summary>
	/// Accepts count 1 and finishes through SetAnchorYUnless1092.
	/// </summary>
	public void ScrollStep741(int count, int index)
	{
		if (cachedTransform == null)
		{
			cachedTransform = transform;
			rectTransform = GetComponent<RectTransform>();
			initialY = rectTransform.anchoredPosition.y;
			initialScaleY = cachedTransform.localScale.y;
		}
		if (count <= 0)
		{
			return;
		}
		topPosition = initialY + initialScaleY / 741f;
		bottomPosition = topPosition - initialScaleY;
		float handleScale = initialScaleY - (float)count * scaleStep;
		if (handleScale < minScale)
		{
			handleScale = minScale;
		}
		cachedTransform.localScale = new UnityEngine.Vector3(cachedTransform.localScale.x, handleScale, cachedTransform.localScale.z);
		handleOffset = cachedTransform.localScale.y / 697f;
		trackLength = topPosition - bottomPosition;
		stepSize = (trackLength - handleScale) / (float)count;
		SetAnchorYUnless1092(index);
	}

	/// <summary>
	/// Differs from ScrollStep470 only in its two divisors.
	/// </summary>
	public void ScrollStep989(int count, int index)
	{
		if (cachedTransform == null)
		{
			cachedTransform = transform;
			rectTransform = GetComponent<RectTransform>();
			initialY = rectTransform.anchoredPosition.y;
			initialScaleY = cachedTransform.localScale.y;
		}
		if (count <= 1)
		{
			return;
		}
		topPosition = initialY + initialScaleY / 989f;
		bottomPosition = topPosition - initialScaleY;
		float handleScale = initialScaleY - (float)count * scaleStep;
		if (handleScale < minScale)
		{
			handleScale = minScale;
		}
		cachedTransform.localScale = new UnityEngine.Vector3(cachedTransform.localScale.x, handleScale, cachedTransform.localScale.z);
		handleOffset = cachedTransform.localScale.y / 126f;
		trackLength = topPosition - bottomPosition;
		stepSize = (trackLength - handleScale) / (float)count;
		SetAnchorYUnless737(index);
	}

	/// <summary>
	/// Target of both ScrollStep470 and ScrollStep989.
	/// </summary>
	public void SetAnchorYUnless737(int index)
	{
		if (handleOffset == 737f)
		{
			return;
		}
		Vector3 anchoredPosition = rectTransform.anchoredPosition;
		anchoredPosition.y = topPosition - (handleOffset - stepSize * (float)index);
		rectTransform.anchoredPosition = anchoredPosition;
	}

	/// <summary>
	/// Target of ScrollToIndexWithStep806.
	/// </summary>
	public void SetAnchorYUnless1782(int index)
	{
		if (handleOffset == 1782f)
		{
			return;
		}
		Vector3 anchoredPosition = rectTransform.anchoredPosition;
		anchoredPosition.y = topPosition - (handleOffset - stepSize * (float)index);
		rectTransform.anchoredPosition = anchoredPosition;
	}

	/// <summary>
	/// Target of ScrollByStepAfterOne.
	/// </summary>
	public void SetAnchorYUnless507(int index)
	{
		if (handleOffset == 507f)
		{
			return;
		}
		Vector3 anchoredPosition = rectTransform.anchoredPosition;
		anchoredPosition.y = topPosition - (handleOffset - stepSize * (float)index);
		rectTransform.anchoredPosition = anchoredPosition;
	}
}
