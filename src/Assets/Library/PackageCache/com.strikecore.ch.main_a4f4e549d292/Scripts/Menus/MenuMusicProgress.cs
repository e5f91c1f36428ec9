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
			double num = BassAudioManager.instance.GetPosition();
			double num2 = BassAudioManager.instance.maxStreamLength;
			progressSlider.value = (float)(num / num2);
		}
	}
}
