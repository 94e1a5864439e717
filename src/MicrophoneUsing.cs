using UnityEngine;
using UnityEngine.UI;

public class MicrophoneUsing : MonoBehaviour
{
	public AudioClip record;
	public Button RecordButton;
	public Button PlayButton;

	void Awake()
	{
		RecordButton.onClick.AddListener(Record);
		PlayButton.onClick.AddListener(Play);
	}

	public void Record()
	{
		// Loops a 10-second clip at 44100 Hz from the default device, overwriting the oldest audio.
		record = Microphone.Start(null, true, 10, 44100);
	}

	public void Play()
	{
		AudioSource.PlayClipAtPoint(record, Vector3.zero);
	}
}
