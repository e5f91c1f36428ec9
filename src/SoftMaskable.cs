/*
 * Removes this component from its GameObject when Start runs, doing nothing else.
 */
using UnityEngine;

public class SoftMaskable : MonoBehaviour
{
	private void Start()
	{
		Object.Destroy(this);
	}
}
