using System.IO;

// A sound from the sound folder, loaded as a sample; without its file, sampleHandle is 0 and nothing plays.
public struct SoundEffect
{
    public int sampleHandle;

    public float volume;

    public SoundEffect(string name, float volume, int maxPlaybacks)
    {
        string path = PathUtility.FindAudioFile(Path.Combine(__FIXME_clon_util.ʴʶʾʵʻʺʻˀˁˁʷ(), name), BassAudioManager.AudioExtensions, 3);
        sampleHandle = path != null ? AudioEngine.SampleLoad(path, maxPlaybacks, SampleFlags.OverrideLongestPlaying) : 0;
        this.volume = volume;
    }

    // The sample handle.
    public int ʾʾʻʳʴʲʽʴʸʶʹ
    {
        get { return sampleHandle; }
    }
}
