/*
 * Loads a named sound from the sounds folder as a sample with the given playback limit; a file
 * that is not found leaves the handle at 0.
 */
using System.IO;

public struct SoundEffect
{
    public int sampleHandle;

    public float volume;

    public SoundEffect(string name, float volume, int maxPlaybacks)
    {
        string path = PathUtility.FindAudioFile(Path.Combine(CHUtility.GetSoundsFolder(), name), BassAudioManager.AudioExtensions, 3);
        sampleHandle = path != null ? AudioEngine.SampleLoad(path, maxPlaybacks, SampleFlags.OverrideLongestPlaying) : 0;
        this.volume = volume;
    }
}
