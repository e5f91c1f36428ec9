/// <summary>
/// Keeps a frame-driven clock in step with the audio stream's playback position. Update advances
/// elapsed time by frame time times speed, measures drift against the audio position, and spreads
/// any drift above the threshold over later frames instead of jumping. Latency, calibration and
/// lead offsets are applied only when the derived times are read. SampleRate must be set before
/// Update runs, and setting elapsed time clears the end flag so correction resumes.
/// </summary>
public class AudioTimeSync {
	private float correctionThreshold = 0.003f;

	private bool correctionDone = true;

	private float playbackSpeed = 1f;

	public void Update()
	{
		audioTime = BassAudioManager.instance.GetPosition() / sampleRate;
		elapsedTime += UnityEngine.Time.deltaTime * playbackSpeed;
		float drift = (float)(audioTime - elapsedTime);
		if (!reachedEnd && elapsedTime > BassAudioManager.instance.maxStreamLength / sampleRate - 1.0)
		{
			reachedEnd = true;
		}
		if (reachedEnd)
		{
			return;
		}
		// Once the applied correction reaches the target, the leftover stays in pendingCorrection
		// so the check below can either finish it or keep going.
		if (System.Math.Abs(appliedCorrection) >= System.Math.Abs(pendingCorrection))
		{
			pendingCorrection -= appliedCorrection;
			appliedCorrection = 0f;
			correctionDone = true;
		}
		if (audioTime > 0.0 && correctionDone && System.Math.Abs(drift) > correctionThreshold && BassAudioManager.instance.isPlaying && audioTime < BassAudioManager.instance.maxStreamLength / sampleRate - 1.0)
		{
			pendingCorrection = drift;
			correctionDone = false;
		}
		if (System.Math.Abs(pendingCorrection) > correctionThreshold)
		{
			// Each frame moves the clock by the pending amount times deltaTime, so a 0.01 s drift
			// at 0.016 s frames adds 0.00016 s per frame.
			float correctionStep = pendingCorrection * UnityEngine.Time.deltaTime;
			appliedCorrection += correctionStep;
			elapsedTime += correctionStep;
		}
		else
		{
			correctionDone = true;
		}
	}

	private float pendingCorrection;

	private float appliedCorrection;

	private double audioTime;

	public void SetElapsedTime(double value)
	{
		elapsedTime = value;
		reachedEnd = false;
	}

	public double OutputTime => CorrectedTime + calibrationOffset;

	public double ElapsedTime
	{
		set
		{
			elapsedTime = value;
			reachedEnd = false;
		}
	}

	public double CalibrationOffset
	{
		set
		{
			calibrationOffset = value;
		}
	}

	public float PlaybackSpeed
	{
		set
		{
			playbackSpeed = value;
		}
	}

	public double CorrectedTime => elapsedTime + latencyOffset;

	public double LatencyOffset
	{
		set
		{
			latencyOffset = value;
		}
	}

	public double PreviewTime => CorrectedTime - leadTime;

	public float SampleRate
	{
		set
		{
			sampleRate = value;
		}
	}

	private double elapsedTime;

	private float sampleRate;

	private double leadTime;

	private double calibrationOffset;

	private double latencyOffset;

	private bool reachedEnd;

	public double LeadTime
	{
		set
		{
			leadTime = value;
		}
	}

	public bool HasStarted => elapsedTime >= 0.0;
}
