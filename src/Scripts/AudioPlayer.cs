/*
 * A persistent singleton that plays all game audio. Music plays on one dedicated source, one-shot
 * effects on a second shared source, and looping effects on a pool of sources that grows on
 * demand. Static methods forward to the singleton instance, and most log an error when none
 * exists. A per-frame list, emptied in LateUpdate, stops the same SFXData from playing twice in
 * one frame. Music changes run as a coroutine that fades the current track out, swaps the clip and
 * fades the new one in to BGMVolume.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AudioPlayer : PersistentSingleton<AudioPlayer> {
    #region FIELDS

    [Header("Music")]
    [SerializeField]
    private AudioClip              mainMenuMusic;

    [SerializeField]
    private List<AudioClip>        inGameMusic;

    [Header("Sounds")]
    [SerializeField]
    private SFXData                sfxButtonPress;

    [SerializeField]
    private SFXData                sfxButtonHover;

    /// <summary>
    /// Dedicated source for background music. Every music path sets it up again as a looping 2D
    /// source, so only one track plays at a time.
    /// </summary>
    private AudioSource            musicSource;
    /// <summary>
    /// Shared source for one-shot sounds. PlayOneShot lets several clips overlap on it.
    /// </summary>
    private AudioSource            oneShotSource;
    /// <summary>
    /// Pool for looping sounds. Awake seeds it with startSfxCount sources, GetFreeSource adds more
    /// when every source is busy, and it never shrinks.
    /// </summary>
    private List<AudioSource>      audioSources;
    /// <summary>
    /// SFXData assets already played this frame. _PlaySound skips any asset listed here, and
    /// LateUpdate empties the list.
    /// </summary>
    private List<SFXData>          soundsPlayedThisFrame;

    // Settings
    [Header("Settings")]

    [SerializeField]
    private float                  BGMVolume = 1.0f;

    [SerializeField]
    private float                  SFXVolume = 1.0f;

    [SerializeField]
    private int                    startSfxCount = 1;

    #endregion FIELDS

    #region INITIALIZATION METHODS

    /// <summary>
    /// Adds every AudioSource component to this object, so any call that reaches the sources before
    /// Awake runs finds them null.
    /// </summary>
    public override void Awake() {
        base.Awake();
        musicSource = gameObject.AddComponent<AudioSource>();
        oneShotSource = gameObject.AddComponent<AudioSource>();

        audioSources = new List<AudioSource>();

        for (int i = 0; i < startSfxCount; i++) {
            audioSources.Add(gameObject.AddComponent<AudioSource>());
        }

        soundsPlayedThisFrame = new List<SFXData>();
    }

    #endregion INITIALIZATION METHODS

    #region UPDATE LOOP METHODS

    /// <summary>
    /// LateUpdate runs after every Update, so the duplicate filter covers exactly the sounds
    /// requested during one frame.
    /// </summary>
    private void LateUpdate() {
        soundsPlayedThisFrame.Clear();
    }

    /// <summary>
    /// The stored volumes apply to sounds started later. Music is set to BGMVolume at once, without
    /// the per-asset factor _PlayMusic applies, and pooled loops already playing keep their volume.
    /// </summary>
    public static void SetVolume(float bgm, float sfx) {
        PersistentSingleton<AudioPlayer>.Instance.BGMVolume = bgm;
        PersistentSingleton<AudioPlayer>.Instance.SFXVolume = sfx;
        PersistentSingleton<AudioPlayer>.Instance.musicSource.volume =
            PersistentSingleton<AudioPlayer>.Instance.BGMVolume;
    }

    #endregion UPDATE LOOP METHODS

    #region PUBLIC STATIC API METHODS

    public static void PlaySound(SoundType soundType) {
        if (PersistentSingleton<AudioPlayer>.Instance != null) {
            PersistentSingleton<AudioPlayer>.Instance._PlaySound(soundType);
        } else {
            Debug.LogError("Couldn't play " + soundType + ". AudioPlayer has not been created!");
        }
    }

    /// <summary>
    /// Returns the pooled source so the caller can stop it; once it stops playing, GetFreeSource
    /// may hand it out again. Returns null for a null asset or when no instance exists.
    /// </summary>
    public static AudioSource PlayLooping(SFXData sfx) {
        if (sfx == null) {
            return null;
        }

        if (PersistentSingleton<AudioPlayer>.Instance != null) {
            return PersistentSingleton<AudioPlayer>.Instance._PlayLooping(sfx);
        } else {
            Debug.LogError("Couldn't play " + sfx + ". AudioPlayer has not been created!");
            return null;
        }
    }

    public static void PlaySound(SFXData sfx) {
        if (sfx == null) {
            return;
        }

        if (PersistentSingleton<AudioPlayer>.Instance != null) {
            PersistentSingleton<AudioPlayer>.Instance._PlaySound(sfx);
        } else {
            Debug.LogError("Couldn't play " + sfx + ". AudioPlayer has not been created!");
        }
    }

    public static void ChangeMusic(MusicType musicType) {
        if (PersistentSingleton<AudioPlayer>.Instance != null) {
            PersistentSingleton<AudioPlayer>.Instance._ChangeMusic(musicType);
        } else {
            Debug.LogError("Couldn't play " + musicType + ". AudioPlayer has not been created!");
        }
    }

    /// <summary>
    /// Mutes by volume rather than stopping, so the track keeps its playback position, and
    /// re-enabling restores BGMVolume.
    /// </summary>
    public void EnableMusic(bool value) {
        if (value) {
            musicSource.volume = BGMVolume;
        } else {
            musicSource.volume = 0.0f;
        }
    }

    public static void PlayMusic(SFXData sfxData) {
        PersistentSingleton<AudioPlayer>.Instance._PlayMusic(sfxData);
    }

    /// <summary>
    /// StopAllCoroutines cancels a transition still in progress, so two fades never write the
    /// volume at once. The new fade starts from whatever volume the old one left.
    /// </summary>
    private void _ChangeMusic(MusicType musicType) {
        StopAllCoroutines();
        StartCoroutine(ChangeMusic(musicType, 3.0f));
    }

    private void PlayMusic(MusicType musicType) {
        PlayMusic(GetMusic(musicType));
    }

    private void PlayMusic(int index) {
        PlayMusic(GetMusic(index));
    }

    private void PlayMusic(AudioClip audioClip) {
        musicSource.spatialBlend = 0.0f;
        musicSource.spatialize = false;
        musicSource.loop = true;
        musicSource.clip = audioClip;
        musicSource.volume = BGMVolume;
        musicSource.dopplerLevel = 0;
        musicSource.Play();
    }

    /// <summary>
    /// Volume is BGMVolume scaled by the asset's own volume, e.g. 0.8 × 0.5 = 0.4.
    /// </summary>
    private void _PlayMusic(SFXData musicSFX) {
        musicSource.spatialBlend = 0.0f;
        musicSource.spatialize = false;
        musicSource.loop = true;
        musicSource.clip = musicSFX.AudioClip;
        musicSource.volume = BGMVolume * musicSFX.Volume;
        musicSource.dopplerLevel = 0;
        musicSource.Play();
    }

    private void _PlaySound(SoundType soundType) {
        _PlaySound(GetSound(soundType));
    }

    #endregion PUBLIC STATIC API METHODS

    #region PRIVATE METHODS

    /// <summary>
    /// Pitch is 1 plus a random offset in [-RandomizedPitch, RandomizedPitch], so 0.1 gives 0.9 to
    /// 1.1. Spatial assets get full 3D blending with 10 to 40 unit distances; others play as 2D.
    /// </summary>
    private void ConfigureAudioSource(AudioSource source, SFXData data) {
        source.pitch = 1.0f;
        source.spatialBlend = data.Spatial ? 1 : 0;
        source.maxDistance = 40;
        source.minDistance = 10;
        source.pitch = 1.0f + UnityEngine.Random.Range(-data.RandomizedPitch, data.RandomizedPitch);
        source.dopplerLevel = 0;
        source.spatialize = data.Spatial;
    }

    /// <summary>
    /// A second request for the same asset in one frame is dropped, so simultaneous triggers don't
    /// stack volume. The one-shot volume is SFXVolume times the asset volume.
    /// </summary>
    private void _PlaySound(SFXData sfx) {
        if (soundsPlayedThisFrame.Contains(sfx)) {
            return;
        }

        ConfigureAudioSource(oneShotSource, sfx);
        oneShotSource.PlayOneShot(sfx.AudioClip, SFXVolume * sfx.Volume);
        soundsPlayedThisFrame.Add(sfx);
    }

    private AudioSource _PlayLooping(SFXData sfx) {
        var            source = GetFreeSource();
        ConfigureAudioSource(source, sfx);
        source.loop = true;
        source.clip = sfx.AudioClip;
        source.volume = SFXVolume * sfx.Volume;
        source.dopplerLevel = 0;
        source.Play();

        // Marks the asset as played, so a one-shot of the same SFXData later this frame is
        // skipped.
        soundsPlayedThisFrame.Add(sfx);
        return source;
    }

    /// <summary>
    /// Reuses the first pooled source that isn't playing. If all are busy it adds a new component,
    /// so the pool grows to the peak number of concurrent loops.
    /// </summary>
    private AudioSource GetFreeSource() {
        var source = audioSources.FirstOrDefault(s => !s.isPlaying);

        if (source == null) {
            audioSources.Add(source = gameObject.AddComponent<AudioSource>());
        }

        return source;
    }

    private SFXData GetSound(SoundType soundType) {
        switch (soundType) {
        case SoundType.ButtonPress: return sfxButtonPress;
        case SoundType.ButtonHover: return sfxButtonHover;
        default:                    return null;
        }
    }

    private AudioClip GetMusic(int index) {
        return inGameMusic[index];
    }

    /// <summary>
    /// InGame picks a random track. The int overload of Random.Range excludes its upper bound, so
    /// any index from 0 to Count-1 can come up, and an empty list throws.
    /// </summary>
    private AudioClip GetMusic(MusicType musicType) {
        switch (musicType) {
        case MusicType.MainMenu:
            return mainMenuMusic;

        case MusicType.InGame:
            return inGameMusic[UnityEngine.Random.Range(0, inGameMusic.Count)];

        default:
            return null;
        }
    }

    private IEnumerator FadeMusic(float targetVolume, float duration) {
        var time = 0.0f;
        var startVolume = musicSource.volume;

        while ((time += Time.deltaTime) <= duration) {
            musicSource.volume = Mathf.Lerp(startVolume, targetVolume * BGMVolume, time / duration);
            yield return null;
        }
    }

    /// <summary>
    /// The fade-out ends early once the source stops playing, so with no music running the new
    /// track starts at once. The new clip then fades in from 0 to BGMVolume; with a duration of 3,
    /// the volume is BGMVolume/2 after 1.5 s.
    /// </summary>
    private IEnumerator ChangeMusic(MusicType musicType, float transitionDuration) {
        var time = 0.0f;
        var startVolume = musicSource.volume;

        while ((time += Time.deltaTime) <= transitionDuration && musicSource.isPlaying) {
            musicSource.volume = Mathf.Lerp(startVolume, 0, time / transitionDuration);
            yield return null;
        }

        PlayMusic(musicType);
        time = 0.0f;

        while ((time += Time.deltaTime) <= transitionDuration) {
            musicSource.volume = Mathf.Lerp(0, BGMVolume, time / transitionDuration);
            yield return null;
        }
    }

    #endregion PRIVATE METHODS
}
