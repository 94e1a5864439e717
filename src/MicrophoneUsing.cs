using UnityEngine;

public class MicrophoneUsing : MonoBehaviour
{
	public AudioClip record;

	public void Record()
	{
		// Loops a 10-second clip at 44100 Hz, overwriting the oldest audio.
		record = Microphone.Start("Built-in Microphone", true, 10, 44100);
	}

	public void Play()
	{
		AudioSource.PlayClipAtPoint(record, Vector3.zero);
	}
}
