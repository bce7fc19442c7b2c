using UnityEngine;

/// <summary>
/// Measures the loudness (root mean square) of what the AudioSource on this object plays now, every frame.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class GetAudioData : MonoBehaviour
{
	public int qSamples = 1024;

	[HideInInspector] public float rmsValue;

	private float[] samples;

	void Update()
	{
		if (samples == null || samples.Length != qSamples) samples = new float[qSamples];
		audio.GetOutputData(samples, 0);
		float sum = 0f;
		for (int i = 0; i < samples.Length; i++) sum += samples[i] * samples[i];
		rmsValue = Mathf.Sqrt(sum / samples.Length);
	}
}
