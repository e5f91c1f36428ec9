/*
 * Points PROGRAM_DATA at a fresh temp folder for each test. The tests check that Settings.Load
 * reads settings.ini and writes defaults back for keys it lacks, that Commit saves values which
 * the next Load restores, and that integer settings stay within their range. Settings created
 * inside a test are picked up by Load without being passed to it. Dispose puts song speed back to
 * its preset before removing the folder.
 */
using System;
using System.IO;
using StrikeCore;
using UnityEngine;
using Xunit;

// The settings registry and PROGRAM_DATA are process-wide, so these tests run apart from the others.
[CollectionDefinition("Settings file", DisableParallelization = true)]
public class SettingsFileCollection
{
}

[Collection("Settings file")]
public class SettingsTests : IDisposable
{
    readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    public SettingsTests()
    {
        Directory.CreateDirectory(folder);
        Environment.SetEnvironmentVariable("PROGRAM_DATA", folder);
    }

    public void Dispose()
    {
        // Song speed is shared by every test, so it is returned to its preset here.
        SettingsController.SongSpeedSetting.Reset();
        Environment.SetEnvironmentVariable("PROGRAM_DATA", null);
        Directory.Delete(folder, true);
    }

    string SettingsFile => Path.Combine(folder, "settings.ini");

    [Fact]
    public void LoadReadsTheFileAndWritesDefaultsBackForMissingKeys()
    {
        Vector3Setting camera = new Vector3Setting(SectionKey.Game, "test_camera", new Vector3(1f, 2.5f, -0.1f));
        IntGameSetting volume = new IntGameSetting(SectionKey.Game, "test_volume", 80, 0, 100);
        // test_camera is missing from the file, so Load must write its x, y and z defaults back.
        File.WriteAllText(SettingsFile, "[game]\ntest_volume = 30\nsong_speed = 0\n");

        Settings.Load();

        Assert.Equal(30, volume.CurrentValue);
        // A stored 0 comes back as 5, so values below the allowed range are raised to it.
        Assert.Equal(5, (int)SettingsController.SongSpeedSetting);
        // A file value of 30 differs from the preset 80, so the setting no longer counts as a
        // preset value.
        Assert.False(volume.IsPresetValue);
        Assert.Equal(new Vector3(1f, 2.5f, -0.1f), camera.Value);
        string text = File.ReadAllText(SettingsFile);
        Assert.Contains("test_volume = 30", text);
        Assert.Contains("test_camera_x = 1", text);
        Assert.Contains("test_camera_y = 2.5", text);
        Assert.Contains("test_camera_z = -0.1", text);
    }

    [Fact]
    public void CommittedValuesComeBackOnTheNextLoad()
    {
        Vector3Setting offset = new Vector3Setting(SectionKey.Game, "test_offset", Vector3.zero);
        Settings.Load();
        // Changing the value marks the setting dirty. Song speed is then set through its
        // NumericGameSetting<int> view, and 150 reads back as 1.5 through GetFloatPercent.
        offset.Value = new Vector3(0.1f, -3f, 7.25f);
        ((NumericGameSetting<int>)SettingsController.SongSpeedSetting).CurrentValue = 150;
        Assert.True(offset.IsDirty);

        // Commit writes the values and clears IsDirty. The Resets that follow prove the values
        // come back from the file and not from memory.
        Settings.Commit(false);
        Assert.False(offset.IsDirty);
        offset.Reset();
        SettingsController.SongSpeedSetting.Reset();
        Settings.Load();

        Assert.Equal(new Vector3(0.1f, -3f, 7.25f), offset.Value);
        Assert.Equal(150, (int)SettingsController.SongSpeedSetting);
        Assert.Equal(1.5f, SettingsController.SongSpeedSetting.GetFloatPercent);
    }

    [Fact]
    public void IncrementAndDecrementStayWithinTheRange()
    {
        IntGameSetting device = new IntGameSetting(SectionKey.Game, "test_device", -1, -1, 2);
        Assert.True(device.IsPresetValue);

        // Decrement at the minimum -1 stays at -1. Four increments from -1 stop at the maximum 2
        // instead of reaching 3.
        device.Decrement();
        Assert.Equal(-1, device.CurrentValue);
        for (int i = 0; i < 4; i++)
        {
            device.Increment();
        }
        Assert.Equal(2, device.CurrentValue);
        Assert.False(device.IsPresetValue);

        // After MaxValue drops to 0, an Increment from 2 gives 0, the new maximum.
        device.MaxValue = 0;
        device.Increment();
        Assert.Equal(0, device.CurrentValue);
        device.Reset();
        Assert.True(device.IsPresetValue);
    }
}
