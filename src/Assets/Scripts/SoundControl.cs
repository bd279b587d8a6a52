using UnityEngine;

// the phone's sound: plays only what the settings allow
public class SoundControl {
	public static bool soundOn = true;
	public static bool musicOn = true;
	private static AudioSource speaker;

	public static void PlaySound(string soundName, bool isSound = true) {
		// One speaker, made on first use, serves every sound. isSound false checks musicOn
		// instead.
		if (speaker == null)
			speaker = new GameObject("Sound").AddComponent<AudioSource>();
		if (isSound ? soundOn : musicOn)
			speaker.PlayOneShot(Resources.Load<AudioClip>(soundName));
	}
}
