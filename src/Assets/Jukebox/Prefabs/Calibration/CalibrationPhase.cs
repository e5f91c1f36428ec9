// The steps of the calibration screen: the intro, the audio taps and their result, the video taps and their result.
public enum CalibrationPhase
{
    Intro,
    Audio,
    AudioFinished,
    Video,
    VideoFinished
}
