/*
 * Each frame during playback, moves a slider to the fraction of the audio stream already played.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuMusicProgress : MonoBehaviour
{
    [SerializeField]
    private Slider progressSlider;

    void Update()
    {
		if (BassAudioManager.instance.isPlaying)
		{
			double position = BassAudioManager.instance.GetPosition();
			double length = BassAudioManager.instance.maxStreamLength;
			// Position 30 over length 120 gives 0.25.
			progressSlider.value = (float)(position / length);
		}
	}
}
