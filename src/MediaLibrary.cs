using UnityEngine;
using System.Collections;

/// <summary>
/// Sound effects, music and the chat balloon prefabs.
/// </summary>
public class MediaLibrary : MonoBehaviour {
	public static MediaLibrary Instance;

	public GameObject panelChatBaloon;
	public GameObject panelChatBaloonNPCLeft;

	// Made in Awake when the scene leaves them empty.
	public AudioSource audioSource;
	public AudioSource musicSource;

	string currentMusic;

	void Awake () {
		Instance = this;
		if (audioSource == null) audioSource = gameObject.AddComponent<AudioSource>();
		if (musicSource == null) musicSource = gameObject.AddComponent<AudioSource>();
		musicSource.volume = PlayerPrefs.GetFloat("musicVolume", 1);
	}

	public void PlayAudio(string clipName) {
		PlayAudioPitch(clipName, 1f);
	}

	/// <summary>
	/// Plays the effect over and over for that many seconds.
	/// </summary>
	public void PlayAudio(string clipName, float seconds) {
		PlayAudio(clipName);
		audioSource.loop = true;
		StartCoroutine(StopLoop(clipName, seconds));
	}

	IEnumerator StopLoop(string clipName, float seconds) {
		yield return new WaitForSeconds(seconds);
		if (audioSource.clipName == clipName && audioSource.loop) {
			audioSource.loop = false;
			audioSource.Stop();
		}
	}

	public void PlayAudioPitch(string clipName, float pitch) {
		audioSource.loop = false;
		audioSource.clipName = clipName;
		audioSource.pitch = pitch;
		audioSource.Play();
	}

	public void PlayMusic(string musicName) {
		PlayMusic(musicName, true);
	}

	public void PlayMusic(string musicName, bool loop) {
		currentMusic = musicName;
		musicSource.clipName = musicName;
		musicSource.loop = loop;
		musicSource.Play();
	}

	public void PlayMusicFromPlace() {
		PlayMusicFromPlace(false);
	}

	/// <summary>
	/// The current place's music; it starts over only when it is not already playing or when
	/// forced (after a tune of its own, e.g. a cinematic).
	/// </summary>
	public void PlayMusicFromPlace(bool force) {
		Place place = GameLibrary.Instance.GetCurrentPlace();
		if (place == null || place.placeMusic == null || string.IsNullOrEmpty(place.placeMusic.clipName)) return;
		if (!force && place.placeMusic.clipName == currentMusic) return;
		PlayMusic(place.placeMusic.clipName, true);
	}
}
