/// <summary>
/// Stages of calibration: intro, then audio and video, each with a finished state.
/// </summary>
public enum CalibrationPhase
{
    Intro,
    Audio,
    AudioFinished,
    Video,
    VideoFinished
}
