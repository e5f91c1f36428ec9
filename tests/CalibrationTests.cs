/*
 * Each test runs with a fresh temporary data folder set as PROGRAM_DATA, opens the calibration
 * scene through Open, and drives it with submit and cancel presses and Program.TapBeats, which is
 * given an offset in seconds. Submit moves from one step to the next, so the order of presses
 * decides whether taps count for the audio or the video calibration. Results are checked in the
 * SettingsController values, in the points under Latency Graph, in the start text and, after
 * Settings.Load, in what was saved. Dispose resets both calibration settings and the environment
 * variable so no value carries over to another test.
 */
using System;
using System.IO;
using System.Linq;
using StrikeCore;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The calibration screen the host builds: taps against the click track and against the scrolling beat marks give the
// audio and video calibration (the mean offset, rounded up to whole milliseconds).
public class CalibrationTests : IDisposable
{
    /// <summary>
    /// CreateTempSubdirectory makes a new, empty folder for each test instance.
    /// </summary>
    private readonly string data = Directory.CreateTempSubdirectory().FullName;

    public CalibrationTests()
    {
        Environment.SetEnvironmentVariable("PROGRAM_DATA", data);
    }

    public void Dispose()
    {
        // The settings are static, so without these resets one test's calibration would still be
        // set when the next test starts.
        SettingsController.AudioCalibration.Reset();
        SettingsController.VideoCalibration.Reset();
        Environment.SetEnvironmentVariable("PROGRAM_DATA", null);
        Directory.Delete(data, true);
    }

    /// <summary>
    /// The SceneManager stub only records the scene name, so the Engine.Frame call is what builds
    /// the scene; without it FindObjectOfType would find no Calibrator.
    /// </summary>
    private static Calibrator Open()
    {
        Boot.Start(null, Boot.Profile(Instrument.Guitar, Difficulty.Expert, false));
        CalibrationScene.Register();
        SceneManager.LoadScene("Calibration");
        Engine.Frame(1f / 60f);
        return UnityEngine.Object.FindObjectOfType<Calibrator>();
    }

    /// <summary>
    /// Each tap the calibrator keeps shows as one child of the Latency Graph object, so the child
    /// count is the number of samples.
    /// </summary>
    private static int Samples()
    {
        return GameObject.Find("Latency Graph").transform.childCount;
    }

    [Fact]
    public void TapsAtAKnownOffsetStoreItAsTheAudioAndThenTheVideoCalibration()
    {
        Calibrator calibrator = Open();

        PauseMenuTests.Press(BaseMenu.SubmitAction);
        // An offset of 0.0455 s is 45.5 ms, which rounds up to the 46 ms asserted below.
        Program.TapBeats(calibrator, 0.0455);
        Assert.Equal(46, SettingsController.AudioCalibration.CurrentValue);
        Assert.Equal(48, Samples());
        Assert.StartsWith("Audio Cal: 46 ms", GameObject.Find("Start Text").GetComponent<TMPro.TextMeshProUGUI>().text);
        PauseMenuTests.Press(BaseMenu.SubmitAction);
        // An offset of -0.0205 s is -20.5 ms, and rounding up gives -20, not -21.
        Program.TapBeats(calibrator, -0.0205);
        Assert.Equal(-20, SettingsController.VideoCalibration.CurrentValue);
        PauseMenuTests.Press(BaseMenu.SubmitAction);

        // The video step leaves the audio value it follows unchanged.
        Assert.Equal(46, SettingsController.AudioCalibration.CurrentValue);
        Assert.Equal("Main Menu", Engine.UnbuiltScene);
        // Clearing the in-memory values before Settings.Load shows that both calibrations were
        // written to the data folder, not merely kept in memory.
        SettingsController.AudioCalibration.Reset();
        SettingsController.VideoCalibration.Reset();
        Settings.Load();
        Assert.Equal(46, SettingsController.AudioCalibration.CurrentValue);
        Assert.Equal(-20, SettingsController.VideoCalibration.CurrentValue);
    }

    [Fact]
    public void RedStartsAStepOverAndTheVideoStepScrollsTheComingBeatsToTheStrikeLine()
    {
        Calibrator calibrator = Open();
        PauseMenuTests.Press(BaseMenu.SubmitAction);
        Program.TapBeats(calibrator, 0.1);
        // Cancel (red) throws away the taps at 0.1 s, so no samples are left and the 20 ms below
        // comes only from the second run (19.5 ms rounded up).
        PauseMenuTests.Press(BaseMenu.CancelAction);
        Assert.Equal(0, Samples());
        Program.TapBeats(calibrator, 0.0195);
        Assert.Equal(20, SettingsController.AudioCalibration.CurrentValue);

        PauseMenuTests.Press(BaseMenu.SubmitAction);
        // Frames run until the song has passed 3.1 s, so the marks checked below lie around the
        // strike line.
        while (calibrator.SongPosition < 3.1f)
        {
            Engine.Frame(1f / 60f);
        }
        Transform[] marks = GameObject.Find("Calibrator").GetComponentsInChildren<Transform>().Where(t => t.name.StartsWith("Beat Mark")).ToArray();
        float now = calibrator.SongPosition;

        // With y equal to 4 times the time until the beat, at now = 3.1 the mark of the 3 s beat
        // sits at -0.4 and the mark of the 5 s beat at 7.6; the checks allow three decimal places.
        Assert.Equal(5, marks.Length);
        Assert.Equal(4f * (3f - now), marks[0].localPosition.y, 3);
        Assert.Equal(4f * (5f - now), marks[4].localPosition.y, 3);
        // Scrolling alone records nothing; with no taps in the video step the setting stays 0.
        Assert.Equal(0, SettingsController.VideoCalibration.CurrentValue);
    }
}
