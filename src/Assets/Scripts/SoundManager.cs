/*
 * Plays short effects on effectSource and a looping engine sound on engineSource. PlayStartSound
 * plays the start effect and starts the engine loop; StopEngineSound stops only the loop, leaving
 * effects already playing.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {

	public AudioSource effectSource;
	public AudioSource engineSource;

	public AudioClip clickSound;
	public AudioClip gemSound;
	public AudioClip crashSound;
	public AudioClip unlockSound;
	public AudioClip wrongClickSound;
	public AudioClip charSelectSound;
	public AudioClip startSound;
	public AudioClip engineSound;

	public void PlayClickSound(){
		// PlayOneShot lets effects overlap instead of cutting each other off.
		effectSource.PlayOneShot(clickSound);
	}

	public void PlayGemSound(){
		effectSource.PlayOneShot(gemSound);
	}

	public void PlayCrashSound(){
		effectSource.PlayOneShot(crashSound);
	}

	public void PlayUnlockSound(){
		effectSource.PlayOneShot(unlockSound);
	}

	public void PlayWrongClickSound(){
		effectSource.PlayOneShot(wrongClickSound);
	}

	public void PlayCharSelectSound(){
		effectSource.PlayOneShot(charSelectSound);
	}

	public void PlayStartSound(){
		effectSource.PlayOneShot(startSound);
		// Each start sets the clip and loop again and restarts the engine sound from its
		// beginning.
		engineSource.clip = engineSound;
		engineSource.loop = true;
		engineSource.Play();
	}

	public void StopEngineSound(){
		engineSource.Stop();
	}
}
