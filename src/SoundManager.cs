using UnityEngine;

/// <summary>
/// Persistent singleton playing music and effects by clip name from Resources; music plays only
/// while GameData.musicEnabled, effects only while sfxEnabled.
/// </summary>
public class SoundManager : MonoBehaviour
{
	public static SoundManager instance { get; private set; }

	private AudioSource mMusic;
	private AudioSource mEffects;
	private bool mMusicPlaying;

	void Awake()
	{
		instance = this;
		mMusic = gameObject.AddComponent<AudioSource>();
		mEffects = gameObject.AddComponent<AudioSource>();
	}

	/// <summary>
	/// Starts or stops the music when the setting changes.
	/// </summary>
	void Update()
	{
		if(mMusicPlaying != GameData.instance.musicEnabled)
		{
			mMusicPlaying = GameData.instance.musicEnabled;
			if(mMusicPlaying)
			{
				mMusic.Play();
			}
			else
			{
				mMusic.Stop();
			}
		}
	}

	public void PlayMusic(string name, bool loop)
	{
		mMusic.clip = Resources.Load<AudioClip>(name);
		mMusic.loop = loop;
		mMusicPlaying = GameData.instance.musicEnabled;
		if(mMusicPlaying)
		{
			mMusic.Play();
		}
	}

	public void PlayEffect(string name)
	{
		PlayEffect(name, false);
	}

	public void PlayEffect(string name, bool loop)
	{
		if(!GameData.instance.sfxEnabled)
		{
			return;
		}

		AudioClip clip = Resources.Load<AudioClip>(name);
		if(loop)
		{
			mEffects.clip = clip;
			mEffects.loop = true;
			mEffects.Play();
		}
		else
		{
			mEffects.PlayOneShot(clip);
		}
	}
}
