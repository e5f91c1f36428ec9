/*
 * Chooses a background video for the current track, prepares it on the VideoPlayer attached to the
 * same object, and starts, seeks or pauses it on request. SetupVideo must run first: it calls
 * FetchBgVideo, which picks either a file named "video" in the track folder or a configured
 * background clip, and the component is marked ready once preparation completes. The Seek methods
 * store a start position in seektime, which the Play methods then apply. A negative seektime makes
 * a Play method wait that many seconds in a coroutine before starting, and the pause methods
 * cancel that pending coroutine.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;
using System.Collections;
using System.IO;

public class MusicVideo : MonoBehaviour
{
    /// <summary>
    /// Assigned only when a video path is found, so it stays null otherwise and videoReady then
    /// stays false.
    /// </summary>
    VideoPlayer videoPlayer;
    /// <summary>
    /// Every play, seek and pause method checks this first; it is set by OnPrepareCompleted or when
    /// the length reads zero right after Prepare.
    /// </summary>
    public bool videoReady = false;
    string vpath;
    public bool loopVideo;

    public bool isLoading;
    /// <summary>
    /// Negative values mean a delayed start rather than a seek position.
    /// </summary>
    private float seektime = 0;

    /// <summary>
    /// Kept so the pause methods can cancel a delayed start that is still waiting.
    /// </summary>
    private Coroutine VideoCoroutine;

    public bool playing = false;

    public void SetupVideo()
    {
        if (GlobalVariables.instance == null)
            return;

        vpath = FetchBgVideo();

        // The Image is hidden only when a video will replace it.
        if(vpath != null) 
        {
            GetComponent<Image>().enabled = false;
            videoPlayer = GetComponent<VideoPlayer>();
        }

        if (vpath == null) 
        {
            return;
        }

        isLoading = true;

        videoPlayer.url = vpath;
        videoPlayer.isLooping = loopVideo;

        videoPlayer.prepareCompleted += OnPrepareCompleted;
        videoPlayer.Prepare();

        // A zero length right after Prepare marks the component ready at once instead of waiting
        // for prepareCompleted.
        if (videoPlayer.length == 0)
        {
            videoReady = true;
            isLoading = false;
        }

        videoPlayer.playOnAwake = false;

        // Non-looping song videos deactivate this object at their end through CheckOver.
        if(!videoPlayer.isLooping)
            videoPlayer.loopPointReached += CheckOver;
    }

    public void PlayWithShortDelay(bool setTime = true)
    {
        if (!videoReady)
        {
            return;
        }

        // Example: a seektime of -1.5 waits 1.5 seconds in ResumeDelay, then plays without setting
        // the time.
        if (seektime < 0)
        {
            VideoCoroutine = StartCoroutine(ResumeDelay(seektime));
            return;
        }
        
        videoPlayer.Play();

        if (setTime)
        {
            videoPlayer.time = seektime;
        }

        playing = true;
    }

    public void SeekWithSpeedLow(float timeadd)
    {
        if (!videoReady || videoPlayer.isLooping)
            return;

        // Each SeekWithSpeed variant divides VideoStartTime by a different constant before adding
        // the offset; looping background clips are never seeked.
        seektime = GlobalVariables.instance.chartSettings.VideoStartTime / 273f + timeadd;
        videoPlayer.time = seektime;
    }

    public void PlayWithLongDelay(bool setTime = true)
    {
        if (!videoReady)
            return;

        if (seektime < 0)
        {
            VideoCoroutine = StartCoroutine(PlayDelay(seektime));
            return;
        }

        videoPlayer.Play();

        if (setTime)
        {
            videoPlayer.time = seektime;
        }

        playing = true;
    }
    
    public void SeekWithSpeedMid(float timeadd)
    {
        if (!videoReady || videoPlayer.isLooping)
            return;

        seektime = GlobalVariables.instance.chartSettings.VideoStartTime / 1164f + timeadd;
        videoPlayer.time = seektime;
    }
    
    IEnumerator ResumeDelay(float time)
    {
        // The argument is negative, so it is negated into a positive wait.
        yield return new WaitForSeconds(-time);
        videoPlayer.Play();

        playing = true;
        yield break;
    }

    private void OnDestroy()
    {
        // Unity's bool test on the player covers the case where no video was found and videoPlayer
        // was never assigned.
        if(!videoPlayer)
            return;

        if (!videoPlayer.isLooping) 
        {
            videoPlayer.loopPointReached -= CheckOver;
        }

        videoPlayer.prepareCompleted -= OnPrepareCompleted;
    }
    
    public void SeekWithSpeedDefault(float offset) 
    {
        if (!videoReady || videoPlayer.isLooping)
            return;

        // Example: a VideoStartTime of 2500 and an offset of 0.5 give a seektime of 3.
        seektime = GlobalVariables.instance.chartSettings.VideoStartTime / 1000f + offset;
	    videoPlayer.time = seektime;
    }

    public void PlayAtCurrentTime(bool setTime = true)
    {
        if (!videoReady)
            return;

        if (seektime < 0)
        {
            VideoCoroutine = StartCoroutine(PlayDelay(seektime));
            return;
        }

        videoPlayer.Play();

        if (setTime)
        {
            videoPlayer.time = seektime;
        }

        playing = true;
    }
    
    private void CheckOver(VideoPlayer vp)
    {
        gameObject.SetActive(false);
    }

    public void Pause()
    {
        if (videoReady == false)
            return;

        videoPlayer.Pause();

        if (VideoCoroutine != null)
        {
            StopCoroutine(VideoCoroutine);
        }
    }

    private string FetchBgVideo()
    {
        string vpath = null;

        if (GlobalVariables.instance == null)
            return null;

        // Song videos are looked up only when the setting is on, the track is not flagged isEnc,
        // and practice is off.
        if (SettingsController.musicVideoSongs && GlobalVariables.instance.trackMetaData.isEnc == false && GlobalVariables.instance.isPracticeEnabled == false)
        {
            try
            {
                string[] videoFiles = FileUtility.GetFiles(GlobalVariables.instance.trackMetaData.folderPath, GlobalVariables.instance.videoFilePattern, SearchOption.AllDirectories);
                // The speed setting must also be at its preset value; the name match ignores case
                // and extension, and the first match wins.
                if (videoFiles != null && videoFiles.Length != 0 && SettingsController.SongSpeedSetting.IsPresetValue)
                {
                    for (int i = 0; i < videoFiles.Length; i++)
                    {
                        var videoFile = videoFiles[i];
                        if (Path.GetFileNameWithoutExtension(videoFile).ToLowerInvariant() == "video")
                        {
                            seektime = GlobalVariables.instance.chartSettings.VideoStartTime / 1000f;
                            vpath = videoFile;
                            break;
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                // Any failure leaves vpath null, so the background preset below can still apply.
                Debug.LogError("Failed to load song video background.");
            }
        }
        // This fallback runs when the background preset differs from its default and no song video
        // was found; a value of -1 picks a random clip.
        if(!SettingsController.videoBackgroundPreset.IsPresetValue && vpath == null)
        {
            if (SettingsController.videoBackgroundPreset.CurrentValue == -1)
            {
                vpath = GlobalVariables.instance.videos[Random.Range(0, GlobalVariables.instance.videos.Length)];
            }
            else
            {
                vpath = GlobalVariables.instance.videos[SettingsController.videoBackgroundPreset.CurrentValue];
            }
            // Background clips loop, which disables seeking and the end-of-video handler.
            loopVideo = true;
        }

        // A path that no longer exists on disk counts as no video.
        if (vpath == null || (File.Exists(vpath) == false))
        {
            return null;
        }

        return vpath;
    }

    /// <summary>
    /// Registered in SetupVideo and removed in OnDestroy.
    /// </summary>
    public void OnPrepareCompleted(VideoPlayer vp)
    {
        videoReady = true;
        isLoading = false;
    }
    
    public void PauseVideoPlayback()
    {
        if (videoReady == false)
            return;

        videoPlayer.Pause();

        if (VideoCoroutine != null)
        {
            StopCoroutine(VideoCoroutine);
        }
    }

    public void SeekWithSpeedHigh(float offset) 
    {
        if (!videoReady || videoPlayer.isLooping)
            return;

        seektime = GlobalVariables.instance.chartSettings.VideoStartTime / 575f + offset;
	    videoPlayer.time = seektime;
    }

    IEnumerator PlayDelay(float time)
    {
        // Works like ResumeDelay; the long-delay and current-time play methods use it.
        yield return new WaitForSeconds(-time);
        videoPlayer.Play();

        playing = true;
    }
}
