using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays music on one source and effects on a small ring of sources, scaled by the user's music and
/// effects volumes, which are kept through Persistence. Reached only through its static members;
/// the scene's instance is used, or one is made on first use.
/// </summary>
public class SoundPlayer : MonoBehaviour {
	public enum AudioClipNames {
		ButtonPress,
		ButtonRelease,
	}

	public const string MusicUserVolumeKey = "SoundPlayer.MusicUserVolume";
	public const string EffectsUserVolumeKey = "SoundPlayer.EffectsUserVolume";

	[SerializeField] AudioClip buttonPressClip;
	[SerializeField] AudioClip buttonReleaseClip;
	[SerializeField] AudioClip menuMusic;
	[SerializeField] AudioClip gameMusic;
	[SerializeField] int effectChannels = 8;

	static SoundPlayer shared;

	AudioSource musicSource;
	List<AudioSource> effectSources = new List<AudioSource>();
	List<AudioSource> customSources = new List<AudioSource>();
	int nextEffectSource;
	float musicUserVolume;
	float effectsUserVolume;

	static SoundPlayer Shared {
		get {
			if (shared == null) {
				shared = new GameObject("SoundPlayer").AddComponent<SoundPlayer>();
			}
			return shared;
		}
	}

	public static bool IsMusicMuted {
		get { return Shared.musicUserVolume <= 0f; }
	}

	public static float EffectsUserVolume {
		get { return Shared.effectsUserVolume; }
	}

	protected void Awake() {
		shared = this;
		musicUserVolume = Persistence.GetFloat(MusicUserVolumeKey, 1f);
		effectsUserVolume = Persistence.GetFloat(EffectsUserVolumeKey, 1f);
		musicSource = gameObject.AddComponent<AudioSource>();
		musicSource.loop = true;
		musicSource.volume = musicUserVolume;
		for (int i = 0; i < effectChannels; i++) {
			effectSources.Add(gameObject.AddComponent<AudioSource>());
		}
	}

	public static void Play(AudioClipNames name) {
		Play(name == AudioClipNames.ButtonPress ? Shared.buttonPressClip : Shared.buttonReleaseClip);
	}

	/// <summary>
	/// Plays on the next effect source in turn, cutting off the oldest sound when all are busy.
	/// </summary>
	public static void Play(AudioClip clip, float volume = 1f, float pitch = 1f) {
		var player = Shared;
		var source = player.effectSources[player.nextEffectSource];
		player.nextEffectSource = (player.nextEffectSource + 1) % player.effectSources.Count;
		source.clip = clip;
		source.volume = volume * player.effectsUserVolume;
		source.pitch = pitch;
		source.Play();
	}

	public static void StopClip(AudioClip clip) {
		foreach (var source in Shared.effectSources) {
			if (source.clip == clip) {
				source.Stop();
			}
		}
	}

	/// <summary>
	/// A source for the caller to drive itself; it follows the effects volume.
	/// </summary>
	public static AudioSource CreateCustomAudioSource(AudioClip clip) {
		var player = Shared;
		var source = player.gameObject.AddComponent<AudioSource>();
		source.clip = clip;
		source.volume = player.effectsUserVolume;
		player.customSources.Add(source);
		return source;
	}

	public static void PlayMenuMusic() {
		Shared.PlayMusic(Shared.menuMusic);
	}

	public static void PlayGameMusic() {
		Shared.PlayMusic(Shared.gameMusic);
	}

	/// <summary>
	/// Fades the current music out over fadeDuration real seconds, then plays clip from startTime.
	/// </summary>
	public static void SwapMusicClip(AudioClip clip, float fadeDuration, float startTime, bool loop) {
		var player = Shared;
		player.StopAllCoroutines();
		player.StartCoroutine(player.Swap(clip, fadeDuration, startTime, loop));
	}

	public static float GetCurrentMusicPos() {
		return Shared.musicSource.time;
	}

	/// <summary>
	/// Without a save the change lasts only for this session (as when ducking under an ad).
	/// </summary>
	public static void ChangeMusicUserVolume(float volume, Persistence.ISave save = null) {
		var player = Shared;
		player.musicUserVolume = volume;
		player.musicSource.volume = volume;
		if (save != null) {
			save.SetFloat(MusicUserVolumeKey, volume);
		}
	}

	public static void ChangeEffectsUserVolume(float volume, Persistence.ISave save) {
		var player = Shared;
		player.effectsUserVolume = volume;
		foreach (var source in player.customSources) {
			source.volume = volume;
		}
		save.SetFloat(EffectsUserVolumeKey, volume);
	}

	void PlayMusic(AudioClip clip) {
		StopAllCoroutines();
		musicSource.volume = musicUserVolume;
		if (musicSource.clip == clip && musicSource.isPlaying) {
			return;
		}
		musicSource.clip = clip;
		musicSource.loop = true;
		musicSource.Play();
	}

	IEnumerator Swap(AudioClip clip, float fadeDuration, float startTime, bool loop) {
		for (float timer = 0f; timer < fadeDuration; timer += Time.unscaledDeltaTime) {
			musicSource.volume = musicUserVolume * (1f - timer / fadeDuration);
			yield return null;
		}
		musicSource.clip = clip;
		musicSource.loop = loop;
		musicSource.volume = musicUserVolume;
		musicSource.Play();
		musicSource.time = startTime;
	}
}
