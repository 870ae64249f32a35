/*
 * Manages one persistent audio object with a separate AudioSource for each of three channels
 * (sound, music, voice), keeping per-channel volume and a global mute flag in PlayerPrefs so they
 * survive restarts. Awake must run before any other member, because every method indexes the
 * audioSources array it builds. Sounds are fire-and-forget one-shots, while voice and music each
 * replace the single clip on their source. ChangeMusic runs a coroutine that fades the music
 * source out, swaps the clip and fades back in to the stored volume.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : SingletonMonoBehaviour<AudioManager>
{
	/// <summary>
	/// Each value's integer is the index of its source in audioSources, and Count is only the array
	/// size, not a real channel.
	/// </summary>
	public enum E_AudioChanel
	{
		Sound,
		Music,
		Voice,
		Count
	}

	private AudioSource[] audioSources;
	/// <summary>
	/// The fade in progress, kept so a new ChangeMusic can stop it first and two fades never run
	/// against the same source.
	/// </summary>
	private Coroutine changeMusicCoroutine;

	protected override void Awake()
	{
		base.Awake();

		DontDestroyOnLoad(gameObject);

		gameObject.AddComponent<AudioListener>();
		// The stored volume and mute are applied as each source is created, so settings from a
		// previous session take effect before anything plays.
		audioSources = new AudioSource[(int)E_AudioChanel.Count];
		for (int i = 0; i < (int)E_AudioChanel.Count; i++)
		{
			audioSources[i] = gameObject.AddComponent<AudioSource>();
			audioSources[i].volume = GetVolume(((E_AudioChanel)i));
			audioSources[i].mute = Mute;
		}
	}

	public void Restart()
	{
		for (int i = 0; i < (int)E_AudioChanel.Count; i++)
		{
			SetVolume(((E_AudioChanel)i), 0.5f);
		}
		Mute = false;
	}

	public bool Mute
	{
		get
		{
			// Mute is stored as 1 or 0, and a missing key reads as 0, so the game starts unmuted.
			return PlayerPrefs.GetInt("audio_control_mute", 0) != 0 ? true : false;
		}
		set
		{
			PlayerPrefs.SetInt("audio_control_mute", value ? 1 : 0);
			for (int i = 0; i < (int)E_AudioChanel.Count; i++)
			{
				audioSources[i].mute = value;
			}
		}
	}

	public void SetVolume(E_AudioChanel audioChanel, float volume)
	{
		// The key includes the enum name, for example "audio_control_volume_Music", so each
		// channel keeps its own value.
		PlayerPrefs.SetFloat("audio_control_volume_" + audioChanel.ToString(), volume);

		audioSources[(int)audioChanel].volume = volume;
	}

	public float GetVolume(E_AudioChanel audioChanel)
	{
		return PlayerPrefs.GetFloat("audio_control_volume_" + audioChanel.ToString(), 0.5f);
	}

	public void PlaySound(string path)
	{
		AudioClip audioClip = Resources.Load<AudioClip>(path);
		PlaySound(audioClip);
	}

	public void PlaySound(AudioClip audioClip)
	{
		// PlayOneShot lets sounds overlap and leaves the source's clip alone.
		audioSources[(int)E_AudioChanel.Sound].PlayOneShot(audioClip);
	}

	public void PlayVoice(string path)
	{
		AudioClip audioClip = Resources.Load<AudioClip>(path);
		PlayVoice(audioClip);
	}

	public void PlayVoice(AudioClip audioClip)
	{
		audioSources[(int)E_AudioChanel.Voice].clip = audioClip;
		audioSources[(int)E_AudioChanel.Voice].loop = false;
		audioSources[(int)E_AudioChanel.Voice].Play();
	}

	public void StopVoice()
	{
		audioSources[(int)E_AudioChanel.Voice].Stop();
	}

	public bool IsPlayVoice()
	{
		return audioSources[(int)E_AudioChanel.Voice].isPlaying;
	}

	public void PlayMusic(string path, bool loop, float offset = 0)
	{
		AudioClip audioClip = Resources.Load<AudioClip>(path);
		PlayMusic(audioClip, loop, offset);
	}

	public void PlayMusic(AudioClip audioClip, bool loop, float offset = 0)
	{
		audioSources[(int)E_AudioChanel.Music].clip = audioClip;
		audioSources[(int)E_AudioChanel.Music].loop = loop;
		// An offset of 0 restarts the clip from its beginning, even if it was already playing.
		audioSources[(int)E_AudioChanel.Music].time = offset;
		audioSources[(int)E_AudioChanel.Music].Play();
	}

	public void ChangeMusic(string path, bool loop)
	{
		AudioClip audioClip = Resources.Load<AudioClip>(path);
		ChangeMusic(audioClip, loop);
	}

	public void ChangeMusic(AudioClip audioClip, bool loop)
	{
		if (changeMusicCoroutine != null)
		{
			StopCoroutine(changeMusicCoroutine);
			changeMusicCoroutine = null;
		}
		changeMusicCoroutine = StartCoroutine(ChangeMusicProcess(audioClip, loop));
	}

	public bool IsPlayMusic()
	{
		return audioSources[(int)E_AudioChanel.Music].isPlaying;
	}

	public bool IsPlayMusic(string name)
	{
		// The isPlaying check comes first, so a stopped source with no clip never reaches
		// clip.name.
		if (audioSources[(int)E_AudioChanel.Music].isPlaying && audioSources[(int)E_AudioChanel.Music].clip.name == name)
		{
			return true;
		}

		return false;
	}

	public void StopMusic()
	{
		audioSources[(int)E_AudioChanel.Music].Stop();
	}

	public void PauseMusic(bool pause)
	{
		if (pause)
		{
			audioSources[(int)E_AudioChanel.Music].Pause();
		}
		else
		{
			audioSources[(int)E_AudioChanel.Music].Play();
		}
	}

	public float GetMusicTime()
	{
		return audioSources[(int)E_AudioChanel.Music].time;
	}

	private IEnumerator ChangeMusicProcess(AudioClip audioClip, bool loop)
	{
		// Fades out at 0.5 volume per second, so from 0.5 this takes about one second. AudioSource
		// clamps volume to 0, which lets the loop end on exactly 0.
		while (audioSources[(int)E_AudioChanel.Music].volume != 0)
		{
			audioSources[(int)E_AudioChanel.Music].volume -= Time.deltaTime * 0.5f;
			yield return null;
		}

		PlayMusic(audioClip, loop);

		// Fading in reads the saved volume on each frame, so a SetVolume call made during the fade
		// changes the target.
		while (audioSources[(int)E_AudioChanel.Music].volume < GetVolume(E_AudioChanel.Music))
		{
			audioSources[(int)E_AudioChanel.Music].volume += Time.deltaTime * 0.5f;
			yield return null;
		}

		// The last step can overshoot the target, so the volume is snapped back to the saved
		// value.
		audioSources[(int)E_AudioChanel.Music].volume = GetVolume(E_AudioChanel.Music);
		changeMusicCoroutine = null;
	}
}
