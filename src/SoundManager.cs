/*
 * Relays requests to play four public audio sources through one private play method, which starts
 * a source only while the isSoundOn flag is set; setSoundEnabled changes that flag, which starts
 * true.
 */
using UnityEngine;

/// <summary>
/// Plays the game's sound effects while sound is on.
/// </summary>
public class SoundManager : MonoBehaviour {
	public AudioSource buttonSound;
	public AudioSource moveSound;
	public AudioSource winSound;
	public AudioSource tintOverSound;

	private bool isSoundOn = true;

	public void setSoundEnabled(bool isEnabled) {
		isSoundOn = isEnabled;
	}

	public void playButtonSound() {
		play(buttonSound);
	}

	public void playMoveSound() {
		play(moveSound);
	}

	public void playWinSound() {
		play(winSound);
	}

	public void playTintOver() {
		play(tintOverSound);
	}

	private void play(AudioSource source) {
		if (isSoundOn) {
			source.Play();
		}
	}
}
