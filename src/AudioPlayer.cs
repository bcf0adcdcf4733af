using Jigsaw;
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class AudioPlayer : MonoBehaviour
{

	// Audio Mixer resources
	[SerializeField] private AudioClip backgroundTrack;
	[SerializeField] private AudioMixerSnapshot defaultBGSnapshot;
	[SerializeField] private AudioMixerSnapshot temporaryBGSnapshot;
	[SerializeField] private AudioMixer sfxMixer;
	[SerializeField] private AudioMixerGroup sfxMixerGroup;

	[SerializeField]
	[Tooltip("In Seconds")]
	private float timeToTransitionToTempBG = 0.3f;
	[SerializeField]
	[Tooltip("In Seconds")]
	private float timeToTransitionToBG = 0.3f;

	[Tooltip("Stars playing the configured background track on Awake")]
	[SerializeField] private bool playBGTrackOnAwake;

	// Local UI components
	[Tooltip("(Optional) Wire up the Music Toggle here")]
	[SerializeField] private Toggle musicToggle;

	[Tooltip ("(Optional) Wire up the SFX Toggle here")]
	[SerializeField] private Toggle sfxToggle;

	// Local state
	private bool isPlayingBackgroundTrack;
	private AudioSource bgAudioSource;

	// Local constants
	private readonly string PREF_MUSIC_OFF_KEY = "MusicIsOff";
	private readonly string PREF_SFX_OFF_KEY = "SFXIsOff";
	
	/// <summary>
	/// These names must match snapshot names defined in sfxMixer, because FindSnapshot looks
	/// snapshots up by name.
	/// </summary>
	private readonly string SFX_MIXER_NORMAL_SNAPSHOT = "Normal";
	private readonly string SFX_MIXER_MUTED_SNAPSHOT = "Muted";


	// An instance of this class for quick reference
	public static AudioPlayer Instance { get; private set; }

	// Returns the ON/OFF state saved in storage for background music
	public bool PrefersMusicOff
	{
		// A missing key reads as false, so music is on until the player turns it off.
		get { return StorageHelper.GetBool(PREF_MUSIC_OFF_KEY, false); }
		private set
		{
			StorageHelper.SetBool(PREF_MUSIC_OFF_KEY, value);
			StorageHelper.Save();
		}
	}

	// Returns the ON/OFF state saved in storage for SFX
	private bool PrefersSFXOff
	{
		get { return StorageHelper.GetBool(PREF_SFX_OFF_KEY, false); }
		set
		{
			StorageHelper.SetBool(PREF_SFX_OFF_KEY, value);
			StorageHelper.Save();
		}
	}

	// Called by Unity after instantiation of a GameObject
	private void Awake()
	{
		// Check if we already have a Singleton Instance of this class. If so then kill this object else it is current Singleton instance
		if (Instance == null)
		{
			Instance = this;
		}
		else
		{
			Destroy(gameObject);
			return;
		}

		// Setup the audio source and the background track
		bgAudioSource = GetComponent<AudioSource>();
		if (playBGTrackOnAwake) PlayBackgroundTrack();

		// Configures the mute state of the SFX channel based off what is saved in storage
		SetPreferredSFXMuteState();

		// Configures the toggles off their last saved state
		if (musicToggle)
		{
			// The toggles show an "on" state, which is the inverse of the stored "off" flags.
			musicToggle.SetState(!PrefersMusicOff);
		}
		if (sfxToggle)
		{
			sfxToggle.SetState(!PrefersSFXOff);
		}
	}

	// Mutes/Unmutes the SFX channel
	private void SetSFXMuteState(bool isMuted)
	{
		string preferredSnapshot = SFX_MIXER_NORMAL_SNAPSHOT;
		if(isMuted) preferredSnapshot = SFX_MIXER_MUTED_SNAPSHOT;
		
		// A transition time of zero switches the SFX channel at once, with no fade between muted
		// and normal.
		sfxMixer.FindSnapshot(preferredSnapshot).TransitionTo(0f);
	}

	// Waits until the temporary track has played through, then goes back to the default background track. Invokes
	// a callback if one is supplied.
	private IEnumerator WaitAndResetBackgroundTrack(OnBGTrackCompleted callback)
	{
		while (!bgAudioSource.isPlaying) yield return null;
		while (bgAudioSource.isPlaying) yield return null;
		// Both loops above must pass first: wait for playback to start, then for it to end, so a
		// clip not yet reporting isPlaying is not taken as finished.
		PlayBackgroundTrack();
		if (callback != null) callback();
	}

	// Callback for when background track completes
	public delegate void OnBGTrackCompleted();

	// Plays a background track with an optional callback to invoke afterwards (going back to normal BG track)
	public void PlayBackgroundTrack(AudioClip bgTrack = null, OnBGTrackCompleted callback = null)
	{
		bool transitionBackToDefaultBGTrack = false;
		bool shouldPlayBGTrack = true;

		// A null clip selects the looping default track and honours the music preference; a given
		// clip plays once whatever the preference is.
		if (bgTrack == null)
		{
			bgAudioSource.clip = backgroundTrack;
			bgAudioSource.loop = true;
			defaultBGSnapshot.TransitionTo(timeToTransitionToBG);

			// Play only if prefers music is on
			shouldPlayBGTrack = !PrefersMusicOff;
		}
		else
		{
			bgAudioSource.clip = bgTrack;
			temporaryBGSnapshot.TransitionTo(timeToTransitionToTempBG);
			// Looping is off so the clip can end and the coroutine can switch back to the default
			// track.
			bgAudioSource.loop = false;
			transitionBackToDefaultBGTrack = true;
		}

		// Plays the background track given a ON/OFF sound preference
		if (shouldPlayBGTrack)
		{
			// The flag is set only when Play is called, so StopBackgroundTrack does nothing if
			// music never started.
			isPlayingBackgroundTrack = true;
			bgAudioSource.Play();

			// If asked to transition to a new background track
			if (transitionBackToDefaultBGTrack)
			{
				// The callback is only used for a one-off track; it is ignored when bgTrack is
				// null.
				StartCoroutine(WaitAndResetBackgroundTrack(callback));
			}
		}
	}

	// Stops the background track
	public void StopBackgroundTrack()
	{
		if (isPlayingBackgroundTrack)
		{
			bgAudioSource.Stop();
			isPlayingBackgroundTrack = false;
		}
	}

	// Getter for the SFX Mixer Group
	public AudioMixerGroup GetSFXMixerGroup()
	{
		return sfxMixerGroup;
	}

	// Toggles the state of the background track
	public void ToggleBackgroundTrack()
	{
		// The preference is saved before acting, so PlayBackgroundTrack reads the new value.
		PrefersMusicOff = !PrefersMusicOff;

		if (PrefersMusicOff) StopBackgroundTrack();
		else PlayBackgroundTrack();
	}

	// Toggles the state of the SFX track
	public void ToggleSFXTrack()
	{
		PrefersSFXOff = !PrefersSFXOff;
		SetPreferredSFXMuteState();
	}

	// Sets the mute state of the SFX mixer based off the players preference
	public void SetPreferredSFXMuteState()
	{
		SetSFXMuteState(PrefersSFXOff);
	}

	// Force mutes the SFX channel
	public void MuteSFX() {
		SetSFXMuteState(true);
	}

	// Force unmutes the SFX channel
	public void UnmuteSFX() {
		SetSFXMuteState(false);
	}
}
