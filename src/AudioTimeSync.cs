public class AudioTimeSync {
	private float correctionThreshold = 0.003f;

	private bool correctionDone = true;

	private float playbackSpeed = 1f;

	public void Update()
	{
		audioTime = BassAudioManager.instance.GetPosition() / (double)sampleRate;
		elapsedTime += UnityEngine.Time.deltaTime * playbackSpeed;
		float num = (float)(audioTime - elapsedTime);
		if (!reachedEnd && elapsedTime > BassAudioManager.instance.maxStreamLength / (double)sampleRate - 1.0)
		{
			reachedEnd = true;
		}
		if (reachedEnd)
		{
			return;
		}
		if (System.Math.Abs(appliedCorrection) >= System.Math.Abs(pendingCorrection))
		{
			pendingCorrection -= appliedCorrection;
			appliedCorrection = 0f;
			correctionDone = true;
		}
		if (audioTime > 0.0 && correctionDone && (double)System.Math.Abs(num) > (double)this.correctionThreshold && BassAudioManager.instance.isPlaying && audioTime < BassAudioManager.instance.maxStreamLength / (double)sampleRate - 1.0)
		{
			pendingCorrection = num;
			correctionDone = false;
		}
		if ((double)System.Math.Abs(pendingCorrection) > (double)this.correctionThreshold)
		{
			float num2 = pendingCorrection * UnityEngine.Time.deltaTime;
			appliedCorrection += num2;
			elapsedTime += num2;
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
