/*
 * Plays music by cross-fading a list of music audio sources, picks front-end music for each pushed
 * screen, and plays effects through a SpawnPool that despawns them after their clip length.
 * Choosing music sets the current source, fade time and fade mode; Update then raises that source
 * toward volume 1 and lowers every other toward 0. Mixer snapshots select front-end, battle or a
 * temporary mix, and 0-to-1 slider values map onto decibel ranges on the master mixer. Prefab
 * music loops and background SFX loops continue through delayed coroutines only while their
 * loop-info object is still current. Initialize must run first, since it fetches the pool.
 */
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

/// <summary>
/// The object that will handle music and one shot sounds.
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
    //Music path inside Resources folder    
    private const string resourcesMusicPath = "Music/";

    /// <summary>
    /// Prefix put in front of a music or prefab name for the first lookup; LoadMusic retries with
    /// the bare name when this path gives no AudioClip, while PlayPrefabLoopMusic tries only the
    /// prefixed path.
    /// </summary>
    private const string assetBundlePerFileMusicPath = "Music_PerFile_AssetBundle/";

    //for slider volume
    private const float minVolume = -80.0f; //APProx Decibels
    /// <summary>
    /// minVolume and maxVolume are the hard bounds that AdjustVolumeLimits clamps the configured
    /// ranges into; minVolume is also written to the mixer whenever a slider value is 0 or below.
    /// </summary>
    private const float maxVolume = 20.0f; //APProx Decibels

    [SerializeField]
    private UnityEngine.Audio.AudioMixer masterMixer;

    [SerializeField]
    private UnityEngine.Audio.AudioMixerSnapshot frontEndMusicSnap;

    [SerializeField]
    private UnityEngine.Audio.AudioMixerGroup frontEndMusicGroup;

    [SerializeField]
    private float frontEndMusicTransitionTime;

    [SerializeField]
    private UnityEngine.Audio.AudioMixerSnapshot battleMusicSnap;

    [SerializeField]
    private UnityEngine.Audio.AudioMixerGroup battleMusicGroup;

    [SerializeField]
    private float battleMusicTransitionTime;

    [SerializeField]
    private UnityEngine.Audio.AudioMixerSnapshot specialAttackSnap;

    [SerializeField]
    private float specialAttackSnapTransitionTime;

    [SerializeField]
    private UnityEngine.Audio.AudioMixerSnapshot pauseMusicSnap;

    [SerializeField]
    private float pauseMusicTransitionTime;

    [SerializeField]
    private UnityEngine.Audio.AudioMixerSnapshot deathMusicSnap;

    [SerializeField]
    private float deathMusicTransitionTime;

    /// <summary>
    /// Snapshot last applied by SetTemporarySnap; RestoreSnapAfterTemporary acts only while
    /// currentMusicSnap still equals it, and sets it back to null after restoring.
    /// </summary>
    private UnityEngine.Audio.AudioMixerSnapshot temporaryMusicSnap;

    private float timeStep; //how much time does it take the loop to do its thing?

    /// <summary>
    /// Music source that Update raises toward full volume while every other entry of
    /// musicAudioSourceList is lowered toward 0; it stays null until music is first chosen, and
    /// Update does nothing until then.
    /// </summary>
    private AudioSource currentMusicAudioSource;

    /// <summary>
    /// Last snapshot passed to TransitionTo, kept so ConfigureMusic can skip a transition to the
    /// snapshot already active.
    /// </summary>
    private UnityEngine.Audio.AudioMixerSnapshot currentMusicSnap;
    /// <summary>
    /// Seconds for a full fade-out from 1 to 0; a value of 0 makes Update set volumes to 0 or 1 at
    /// once.
    /// </summary>
    private float currentFadeTime;
    /// <summary>
    /// When true, Update waits until every other music source reaches 0 before raising the current
    /// one; when false, both happen at the same time.
    /// </summary>
    private bool currentWaitForFadeOut;

    /// <summary>
    /// Name of the screen clip most recently requested; OnScreenMusicLoaded plays a loaded clip
    /// only if its name still equals this, so a newer request or StopMusic, which empties it, makes
    /// an earlier load be ignored.
    /// </summary>
    private string waitingForScreenMusic = string.Empty;

    /// <summary>
    /// Inspector entry that maps a screen name to the music clip name to load, the fade settings to
    /// use and an optional sound played on the change; the first entry marked initial is started by
    /// Initialize.
    /// </summary>
    [System.Serializable]
    private class ScreenMusicInfo
    {
        [SerializeField]
        public string screenName;
        [SerializeField]
        public string musicClip;
        [SerializeField]
        public bool initial;
        [SerializeField]
        public bool waitForFadeOut;
        [SerializeField]
        public float fadeTime;
        [SerializeField]
        public GameObject transitionSound;
    }

    /// <summary>
    /// Searched in list order by screen name; when several entries share a name, only the first is
    /// used.
    /// </summary>
    [SerializeField]
    private List<ScreenMusicInfo> screenMusic;

    /// <summary>
    /// Sources that music switches between; GetNewAudioSourceForMusicClip returns the first entry
    /// that isn't the current one, so the first two entries take turns as current while any further
    /// entries are only faded down.
    /// </summary>
    [SerializeField]
    private List<AudioSource> musicAudioSourceList = new List<AudioSource>();

    /// <summary>
    /// Fade time used by prefab music loops and by StopMusic(true).
    /// </summary>
    [SerializeField]
    private float defaultFadeTime = 1.0f;

    [SerializeField]
    private UnityEngine.Audio.AudioMixerSnapshot musicFadedOut;

    /// <summary>
    /// SpawnPool on this GameObject, fetched in Initialize; every one-shot sound, modifiable loop
    /// and background SFX loop is spawned from it, so none can play before Initialize.
    /// </summary>
    private SpawnPool pool;

    /// <summary>
    /// Template spawned by PlaySound(AudioClip); the pitch and volume of its AudioSource are the
    /// base values applied to each spawned copy.
    /// </summary>
    [SerializeField]
    private GameObject sfxOneShotPrefab;

    /// <summary>
    /// The one spawned looping source at a time; StartModifiableAudioLoop stops any existing loop
    /// before replacing it.
    /// </summary>
    private AudioSource modifiableLoop;
    public AudioSource ModifiableLoop { get { return modifiableLoop; } }
    /// <summary>
    /// Direction of the latest modifiable-loop fade; a running FadeModifiableLoop exits as soon as
    /// this no longer matches the direction it started with.
    /// </summary>
    private bool fadingInLoop;

    /// <summary>
    /// When false, AdjustPitch ignores the requested adjustment and puts the source back to its
    /// template pitch.
    /// </summary>
    [SerializeField]
    private bool allowRandomPitch;
    /// <summary>
    /// When true, AdjustPitch multiplies pitch by Time.timeScale unless the source's
    /// AudioSourceSettings sets ignoreTimeScale.
    /// </summary>
    [SerializeField]
    private bool pitchWithTimeScale;

    /// <summary>
    /// The maximum volume that the Music can have.  This maps to the 100% for the slider.
    /// </summary>
    [SerializeField]
    private float maximumMusicVolumeDB;
    /// <summary>
    /// The maximum volume that the SFX can have.  This maps to the 100% for the slider.
    /// </summary>
    [SerializeField]
    private float maximumSFXVolumeDB;

    /// <summary>
    /// Both minimums start at minVolume; AdjustVolumeLimits resets a whole range to
    /// minVolume..maxVolume if its minimum is not below its maximum.
    /// </summary>
    [SerializeField]
    private float minimumMusicVolumeDB = minVolume;
    [SerializeField]
    private float minimumSFXVolumeDB = minVolume;

    public static void ResetStaticVariables()
    {
        Singleton<AudioManager>.SingletonResetStaticVariables();
    }

    private float sfxVolume;
    /// <summary>
    /// Slider value where 1 maps to maximumSFXVolumeDB and 0 or below maps to minVolume; setting it
    /// rewrites both mixer parameters through OnVolumeChanged, so masterMixer must be assigned.
    /// </summary>
    public float SFXVolume
    {
        get
        {
            return this.sfxVolume;
        }
        set
        {
            this.sfxVolume = value;

            //ensure the masterMixer channel is updated
            OnVolumeChanged();
        }
    }

    private float musicVolume;
    /// <summary>
    /// Same mapping as SFXVolume, using the music range; setting it also rewrites the SFX
    /// parameter.
    /// </summary>
    public float MusicVolume
    {
        get
        {
            return this.musicVolume;
        }
        set
        {
            this.musicVolume = value;

            //ensure the masterMixer channel is updated
            OnVolumeChanged();
        }
    }

    /// <summary>
    /// Treats any active pooled object as a playing sound, whether or not its AudioSource is
    /// actually producing output; the loop keeps running after a match, but the result stays true.
    /// </summary>
    public bool IsPlayingAnyAudioSource
    {
        get
        {
            bool isPlaying = false;
            for (int i = 0; i < pool.Count; i++)
            {
                isPlaying = isPlaying || pool[i].gameObject.activeSelf;
            }

            return isPlaying;
        }
    }

    /// <summary>
    /// A music source counts as playing when it has a clip and a volume above 0, whatever its
    /// isPlaying flag says, so a source that is still fading out counts until it reaches 0.
    /// </summary>
    public bool IsPlayingMusic
    {
        get
        {
            bool isPlaying = false;
            for (int i = 0; i < musicAudioSourceList.Count; i++)
            {
                AudioSource audioSource = musicAudioSourceList[i];
                if (audioSource != null && audioSource.clip != null && audioSource.volume > 0)
                {
                    isPlaying = true;
                }
            }

            return isPlaying;
        }
    }

    /// <summary>
    /// Initialize any variables for the AudioManager.
    /// </summary>
    public void Initialize()
    {
        // Runs before any slider value is applied, so OnVolumeChanged always maps onto the clamped
        // ranges.
        AdjustVolumeLimits();

        //turn off all the audio sources
        for (int i = 0; i < musicAudioSourceList.Count; i++)
        {
            // Every music source starts silent, so the first music chosen fades in from 0 instead
            // of jumping.
            musicAudioSourceList[i].volume = 0;
        }

        DordaLia.NFDontDestroyOnLoadObjects.AddObject(this.gameObject);

        //reset the list of spawned objects to clear out any destroyed objects
        pool = GetComponent<SpawnPool>();

        //determine the initial screen music
        for (int i = 0; i < screenMusic.Count; i++)
        {
            // Only the first entry marked initial starts; its music waits for the resource loader
            // before loading.
            if (screenMusic[i].initial)
            {
                StartCoroutine(WaitForScreenMusic(screenMusic[i]));
                break;
            }
        }

        // ScreenManager.Instance may not exist yet, so subscribing to ScreenPushed is deferred to
        // a coroutine.
        StartCoroutine(WaitForScreenManager());
    }

    private System.Collections.IEnumerator WaitForScreenManager()
    {
        // Polls once per frame until the screen manager exists, then subscribes exactly once.
        while (ScreenManager.Instance == null)
        {
            yield return null;
        }

        ScreenManager.Instance.ScreenPushed += HandleScreenPushed;
    }

    private System.Collections.IEnumerator WaitForScreenMusic(AudioManager.ScreenMusicInfo scrMusic)
    {
        // Polls each frame until Singleton<JalleMex.ResourceLoader>.Exists is true, then starts
        // the initial screen's music.
        while (Singleton<JalleMex.ResourceLoader>.Exists == false)
        {
            yield return null;
        }

        PlayFrontEndMusic(scrMusic);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // The screen manager may already be gone when this is destroyed; removing a handler that
        // was never added to a C# event does nothing.
        if (ScreenManager.Instance != null)
        {
            ScreenManager.Instance.ScreenPushed -= HandleScreenPushed;
        }
    }

    /// <summary>
    /// Cleanup all the audio
    /// </summary>
    public void Cleanup()
    {
        pool.Cleanup();
    }

    private void HandleScreenPushed()
    {
        // The top screen's name is the key matched against ScreenMusicInfo.screenName.
        UIScreen topScreen = ScreenManager.Instance.GetTopScreen();
        PlayScreenMusic(topScreen.name);
    }

    // The music of the screen on top.
    public void PlayScreenMusic()
    {
        HandleScreenPushed();
    }

    /// <summary>
    /// When no entry matches the name, nothing changes and the current music keeps playing.
    /// </summary>
    public void PlayScreenMusic(string screenName)
    {
        //find the screen name
        for (int i = 0; i < screenMusic.Count; i++)
        {
            if (screenName == screenMusic[i].screenName)
            {
                //play this front end music
                PlayFrontEndMusic(screenMusic[i]);
                break;
            }
        }
    }

    /// <summary>
    /// Sets the current music_audio source to the next source that can be used with this clip.
    /// </summary>
    /// <param name="audioClip">The next clip to play.</param>
    private void SetCurrentAudioSource(AudioClip audioClip)
    {
        // A null result means the current source is already playing a clip of that name, so asking
        // for the same clip again neither restarts it nor changes sources. A null clip does
        // switch: the other source becomes current with no clip, so Update fades the old music
        // out, which StopMusic(true) relies on.
        AudioSource newMusicAudioSource = GetNewAudioSourceForMusicClip(audioClip);
        if (newMusicAudioSource != null)
        {
            currentMusicAudioSource = newMusicAudioSource;
            currentMusicAudioSource.clip = audioClip;
            currentMusicAudioSource.Play();
        }
    }

    private AudioSource GetNewAudioSourceForMusicClip(AudioClip audioClip)
    {
        // A fresh source is needed unless the current source is playing a clip with the same name;
        // names are compared, not clip references. Returns the first list entry that isn't the
        // current source, or null when there is no other entry.
        if (currentMusicAudioSource == null || currentMusicAudioSource.isPlaying == false
            || currentMusicAudioSource.clip == null || audioClip == null
            || currentMusicAudioSource.clip.name != audioClip.name)
        {
            for (int i = 0; i < musicAudioSourceList.Count; i++)
            {
                if (currentMusicAudioSource != musicAudioSourceList[i])
                {
                    return musicAudioSourceList[i];
                }
            }
        }

        return null;
    }

    private AudioSource GetNewAudioSourceForMusicClip(string audioClipName)
    {
        // Unlike the clip overload, this one doesn't check isPlaying, so a stopped current source
        // whose clip has the same name still yields null.
        if (currentMusicAudioSource == null
            || currentMusicAudioSource.clip == null
            || currentMusicAudioSource.clip.name != audioClipName)
        {
            for (int i = 0; i < musicAudioSourceList.Count; i++)
            {
                if (currentMusicAudioSource != musicAudioSourceList[i])
                {
                    return musicAudioSourceList[i];
                }
            }
        }

        return null;
    }

    public void PlayBattleMusic(AudioClip audioClip)
    {
        // A fade time of 0 makes Update put the battle source at full volume and all others at 0
        // on the next frame; the fade-out mode is left as it was.
        currentFadeTime = 0;
        SetCurrentAudioSource(audioClip);
        ConfigureMusic(battleMusicGroup, battleMusicSnap, battleMusicTransitionTime);
    }

    public void PlayPrefabLoopMusic(string prefabLoopName)
    {
        if (string.IsNullOrEmpty(prefabLoopName) == false)
        {
            // Looks only under the per-file prefix path; the found object must carry a MusicPrefab
            // component for anything to play.
            GameObject progressPinPrefab = Lornetro.BlackLoadingAirLocks.Instance.GetAssetIntoMainActiveAirlock(assetBundlePerFileMusicPath + prefabLoopName) as GameObject;

            MusicPrefab musicPrefab = progressPinPrefab.GetComponent<MusicPrefab>();
            if (musicPrefab != null)
            {
                PlayPrefabLoopMusic(musicPrefab);
            }
        }
    }

    public void PlayPrefabLoopMusic(MusicPrefab musicPrefab)
    {
        // The new loop info replaces the old one first, so any coroutine still scheduled for the
        // previous loop finds it no longer current and stops.
        currentLoopInfo = new MusicLoopInfo(musicPrefab);

        currentFadeTime = defaultFadeTime;
        currentWaitForFadeOut = false;

        // This clip name only decides whether a new source is needed; a null result means the
        // current source already has a clip of that name, and nothing more happens.
        AudioSource newMusicAudioSource = GetNewAudioSourceForMusicClip(currentLoopInfo.NextClip());
        if (newMusicAudioSource != null)
        {
            currentMusicAudioSource = newMusicAudioSource;
            // Clearing the clip keeps the new source silent while the old music fades out, and
            // makes the loaded clip differ from it so the load callback assigns and plays it.
            currentMusicAudioSource.clip = null;

            ConfigureMusic(frontEndMusicGroup, frontEndMusicSnap, frontEndMusicTransitionTime);
            
            PlayMusicLoopClip(currentLoopInfo);
        }
    }

    /// <summary>
    /// Plays a specific front end sound.
    /// </summary>
    /// <param name="musicName">Name of the music to load.</param>
    /// <param name="fadeTime">Fade time.</param>
    /// <param name="fadeOutFirst">If true, the other music fades out before this one fades in.</param>
    public void PlayFrontEndMusic(string musicName, float fadeTime, bool fadeOutFirst)
    {
        // The fade settings take effect in Update at once, even before the clip loads; with an
        // empty name only these settings change and nothing loads.
        currentFadeTime = fadeTime;
        currentWaitForFadeOut = fadeOutFirst;

        if (string.IsNullOrEmpty(musicName) == false)
        {
            // The awaited name must be set before LoadMusic, because LoadMusic calls the callback
            // before it returns.
            waitingForScreenMusic = musicName;
            LoadMusic(musicName, OnScreenMusicLoaded);
        }
        
    }

    /// <summary>
    /// Plays a specific front end sound for screen change.
    /// </summary>
    /// <param name="audioClip">AudioClip.</param>
    public void PlayFrontEndMusic(AudioClip audioClip)
    {
        // The snapshot is switched to the front-end one even when the clip is unchanged;
        // ConfigureMusic skips TransitionTo if that snapshot is already current.
        SetCurrentAudioSource(audioClip);

        ConfigureMusic(frontEndMusicGroup, frontEndMusicSnap, frontEndMusicTransitionTime);
    }

    /// <summary>
    /// Stop the music.
    /// </summary>
    public void StopMusic()
    {
        StopMusic(false);
    }

    /// <summary>
    /// Stop the music.
    /// </summary>
    public void StopMusic(bool withFade)
    {
        // Clearing both awaited names makes any screen or prefab-loop clip that is delivered
        // afterwards be ignored by its callback.
        waitingForScreenMusic = string.Empty;
        waitingForPrefabLoopMusic = string.Empty;
        if (withFade)
        {
            // With a fade, a null clip moves playback to another source that has no clip, and
            // Update lowers all other sources over defaultFadeTime; with a fade time of 1, a
            // source at full volume reaches 0 after about one second.
            AudioClip audioClip = null;

            currentFadeTime = defaultFadeTime;

            PlayFrontEndMusic(audioClip);
        }
        else if (currentMusicAudioSource != null)
        {
            // Without a fade only the current source is stopped; other music sources keep their
            // volumes.
            currentMusicAudioSource.Stop();
        }
    }

    private void PlayFrontEndMusic(ScreenMusicInfo screenMusicInfo)
    {
        if (screenMusicInfo == null)
        {
            return;
        }

        // If the current source already holds a clip with this name, pushing the screen again
        // neither reloads the music nor plays the transition sound.
        if (currentMusicAudioSource != null && currentMusicAudioSource.clip != null && currentMusicAudioSource.clip.name == screenMusicInfo.musicClip)
        {
            return;
        }

        currentFadeTime = screenMusicInfo.fadeTime;
        currentWaitForFadeOut = screenMusicInfo.waitForFadeOut;

        if (screenMusicInfo.transitionSound != null)
        {
            // The transition sound is played before the music load begins.
            PlaySound(screenMusicInfo.transitionSound);
        }

        this.waitingForScreenMusic = screenMusicInfo.musicClip;
        LoadMusic(screenMusicInfo.musicClip, OnScreenMusicLoaded);
    }

    private void OnScreenMusicLoaded(string path, UnityEngine.Object obj)
    {
        // Unity's overloaded equality makes this true once the component has been destroyed, so a
        // callback arriving after destruction does nothing.
        if (this == null)
        {
            return;
        }

        if (obj == null)
        {
            return;
        }

        AudioClip audioClip = obj as AudioClip;
        // Only the clip still awaited is played; a clip whose name differs from
        // waitingForScreenMusic, including one delivered after a newer request or after StopMusic,
        // is dropped.
        if (audioClip != null && audioClip.name == waitingForScreenMusic)
        {
            waitingForScreenMusic = string.Empty;
            this.PlayFrontEndMusic(audioClip);
        }
    }

    /// <summary>
    /// Configures music sound on the selected mixer.
    /// </summary>
    /// <param name="mixerGroup">Mixer group.</param>
    /// <param name="mixerSnapshot">Mixer snapshot.</param>
    public void ConfigureMusic(UnityEngine.Audio.AudioMixerGroup mixerGroup, UnityEngine.Audio.AudioMixerSnapshot mixerSnapshot, float transitionTime)
    {
        //swap the music audio source music over to the desired mixer group
        //this is only used if we are using the same music audio source with two different mixer groups/snapshots
        //but I'm leaving it here just in case
        if (currentMusicAudioSource.outputAudioMixerGroup != mixerGroup)
        {
            currentMusicAudioSource.outputAudioMixerGroup = mixerGroup;
        }

        // TransitionTo runs only when the snapshot changes, so repeated calls with the same
        // snapshot don't restart a transition; transitionTime is in seconds.
        if (currentMusicSnap != mixerSnapshot)
        {
            currentMusicSnap = mixerSnapshot;
            currentMusicSnap.TransitionTo(transitionTime);
        }
    }

    /// <summary>
    /// Plays a sound, has the capability of assigning it a pitch and volume.  Pass -1 to volumeAdjustment to not adjust the volume.
    /// </summary>
    /// <param name="audioClip"></param>
    /// <param name="pitchAdjustment"></param>
    public void PlaySound(AudioClip audioClip, Transform sourceTransform = null, float pitchAdjustment = 0, float volumeAdjustment = -1)
    {
        //See if the source transform is null, if it is then its the audio manager
        if (sourceTransform == null)
        {
            // With no source transform, the spawned sound is placed under the manager itself.
            sourceTransform = this.transform;
        }

        // The one-shot prefab is spawned from the pool under sourceTransform and its AudioSource
        // is reused for this clip.
        AudioSource spawnAudio = pool.Spawn(sfxOneShotPrefab, sourceTransform).GetComponent<AudioSource>();

        VerifyMixer(spawnAudio);

        if (pitchAdjustment != 0)
        {
            // The base pitch is read from the prefab, not from the spawned copy, so pitch
            // adjustments left on a reused copy don't add up.
            AdjustPitch(spawnAudio, sfxOneShotPrefab.GetComponent<AudioSource>().pitch, pitchAdjustment);
        }

        // Any value of 0 or more replaces the volume; the default -1 restores the prefab's volume
        // on the reused copy.
        if (volumeAdjustment >= 0)
        {
            spawnAudio.volume = volumeAdjustment;
        }
        else
        {
            spawnAudio.volume = sfxOneShotPrefab.GetComponent<AudioSource>().volume;
        }

        spawnAudio.clip = audioClip;
        spawnAudio.Play();
        // The copy goes back to the pool under the manager after the clip's length in seconds.
        pool.Despawn(spawnAudio.transform, audioClip.length, transform);
    }

    /// <summary>
    /// Spawns a copy of the given source under the manager, moves it to sourceTransform's position
    /// and returns it, or returns null when the source or its clip is missing.
    /// </summary>
    public AudioSource PlaySound(AudioSource audioSource, Transform sourceTransform = null, float pitchAdjustment = 0, float volumeAdjustment = -1)
    {
        if (audioSource != null && audioSource.clip != null)
        {
            // playOnAwake is set on the template so the spawned copy starts playing by itself; no
            // Play call follows.
            audioSource.playOnAwake = true;

            AudioSource spawnAudio = pool.Spawn(audioSource, transform);
            VerifyMixer(spawnAudio);
            // Unlike the clip overload, pitch is always recomputed here, so even a zero adjustment
            // resets the copy to the template pitch.
            AdjustPitch(spawnAudio, audioSource.pitch, pitchAdjustment);

            if (volumeAdjustment >= 0)
            {
                spawnAudio.volume = volumeAdjustment;
            }
            else
            {
                spawnAudio.volume = audioSource.volume;
            }

            // Only the position is copied, once, so the sound stays where it started even if the
            // source object moves.
            if (sourceTransform != null && spawnAudio != null)
            {
                spawnAudio.transform.position = sourceTransform.position;
            }

            pool.Despawn(spawnAudio.transform, audioSource.clip.length, transform);

            return spawnAudio;
        }
        return null;
    }

    private void VerifyMixer(AudioSource audioSourceToVerify)
    {
        // A source routed to a group of another mixer is moved to the first group of masterMixer
        // that FindMatchingGroups returns for that group's name; sources with no group, or with no
        // match, are left unchanged.
        if (audioSourceToVerify != null && audioSourceToVerify.outputAudioMixerGroup != null && audioSourceToVerify.outputAudioMixerGroup.audioMixer != masterMixer)
        {
            UnityEngine.Audio.AudioMixerGroup[] mixerGroupArray = masterMixer.FindMatchingGroups(audioSourceToVerify.outputAudioMixerGroup.name);
            if (mixerGroupArray.Length > 0)
            {
                audioSourceToVerify.outputAudioMixerGroup = mixerGroupArray[0];
            }
        }
    }

    private System.Collections.IEnumerator PlaySoundWithTimer(AudioSource audioInput, Transform sourceTransform, float delayTime, float pitchAdjustment = 0, float volumeAdjustment = -1)
    {
        // WaitForSeconds uses scaled time, so the delay stretches when Time.timeScale is below 1.
        yield return new WaitForSeconds(delayTime);

        PlaySound(audioInput, sourceTransform, pitchAdjustment, volumeAdjustment);
    }

    public void PlaySound(GameObject audioGo, Transform sourceTransform = null)
    {
        // Each component type is checked on its own, so an object with both an AudioSource and a
        // MultipleAudioSource plays both.
        if (audioGo.GetComponent<AudioSource>() != null)
        {
            PlaySound(audioGo.GetComponent<AudioSource>(), sourceTransform, 0, -1);
        }

        if (audioGo.GetComponent<AudioClip>() != null)
        {
            PlaySound(audioGo.GetComponent<AudioClip>(), sourceTransform, 0, -1);
        }

        MultipleAudioSource multiAudio = audioGo.GetComponent<MultipleAudioSource>();
        if (multiAudio != null)
        {
            PlaySound(multiAudio, sourceTransform);
        }
    }

    public void PlaySound(MultipleAudioSource mas, Transform sourceTransform = null)
    {
        // A single null entry or missing clip anywhere in the list cancels the whole group.
        if (CheckMultiAudioSourceIntegrity(mas) == false)
            return;

        // The limit counts spawned instances across the pools of all the group's sources; with a
        // limit of 2 and two instances already spawned, nothing plays.
        if (mas.audioPlayLimit > 0 && NumberOfPlayingInstances(mas) >= mas.audioPlayLimit)
            return;

        List<AudioSource> audioSourceList = mas.GetAudioSources();

        // One random pitch and one random volume are drawn per call and shared by every source
        // played below.
        float randPitch = mas.GetRandomPitch();
        float randVolume = mas.GetRandomVolume();

        //play the sounds in the audio source in the MultipleSoundLayers script
        switch (mas.ClipFormat)
        {
            case MultipleAudioSource.MultipleAudioFormat.AllTogether:
                for (int i = 0; i < audioSourceList.Count; i++)
                {
                    // Without random pitch the adjustment is 0; without random volume each source
                    // keeps its own volume.
                    randPitch = mas.useRandomPitch ? randPitch : 0;
                    randVolume = mas.useRandomVolume ? randVolume : audioSourceList[i].volume;

                    this.PlaySound(audioSourceList[i], sourceTransform, randPitch, randVolume);
                }
                break;

            case MultipleAudioSource.MultipleAudioFormat.RandomSingle:
                if (audioSourceList.Count > 0)
                {
                    // The integer Random.Range excludes its upper bound, so any index from 0 to
                    // Count - 1 can be picked.
                    int randomIndex = Random.Range(0, audioSourceList.Count);

                    randPitch = mas.useRandomPitch ? randPitch : 0;
                    randVolume = mas.useRandomVolume ? randVolume : audioSourceList[randomIndex].volume;

                    this.PlaySound(audioSourceList[randomIndex], sourceTransform, randPitch, randVolume);
                }
                break;
            case MultipleAudioSource.MultipleAudioFormat.Sequential:
                // Each sound waits for the clips before it plus the gap; with clips of 1.5 s and 2
                // s and a gap of 0.5 s, the delays are 0, 2 and 4.5 seconds.
                float delay = 0;
                for (int j = 0; j < audioSourceList.Count; j++)
                {
                    randPitch = mas.useRandomPitch ? randPitch : 0;
                    randVolume = mas.useRandomVolume ? randVolume : audioSourceList[j].volume;

                    this.StartCoroutine(PlaySoundWithTimer(audioSourceList[j], sourceTransform, delay, randPitch, randVolume));

                    delay += audioSourceList[j].clip.length;
                    delay += mas.delayBetweenSequence;
                }
                break;
            case MultipleAudioSource.MultipleAudioFormat.OnePerTrigger:
                // When none of the sources has a pool yet, the sequence restarts from the first
                // source.
                if (HasPool(mas) == false)
                {
                    mas.CurrentTriggerIndex = 0;
                }

                // The index advances once per trigger and wraps after the last source; with three
                // sources the order is 0, 1, 2, 0.
                if (mas.CurrentTriggerIndex < audioSourceList.Count)
                {
                    randPitch = mas.useRandomPitch ? randPitch : 0;
                    randVolume = mas.useRandomVolume ? randVolume : audioSourceList[mas.CurrentTriggerIndex].volume;

                    this.PlaySound(audioSourceList[mas.CurrentTriggerIndex], sourceTransform, randPitch, randVolume);
                    mas.CurrentTriggerIndex++;

                    if (mas.CurrentTriggerIndex >= audioSourceList.Count)
                    {
                        mas.CurrentTriggerIndex = 0;
                    }
                }
                break;
            case MultipleAudioSource.MultipleAudioFormat.ModifiableLoop:
                // Only the first source of the group becomes the modifiable loop.
                randPitch = mas.useRandomPitch ? randPitch : 0;
                randVolume = mas.useRandomVolume ? randVolume : audioSourceList[0].volume;

                StartModifiableAudioLoop(mas.AudioSourceList[0], sourceTransform, mas.fadeIn, randPitch, randVolume);

                // StopModifiableAudioLoop without arguments stops whichever modifiable loop is
                // current when the delay ends.
                if (mas.modifiableLoopDuration > 0)
                {
                    StartCoroutine(Coroutines.Delay(mas.modifiableLoopDuration, () =>
                    {
                        StopModifiableAudioLoop();
                    }));
                }
                break;
        }
    }

    /// <summary>
    /// Number of spawned instances in the pool for that source object, or 0 when it has no pool.
    /// </summary>
    private int NumberOfPlayingInstances(GameObject audioSource)
    {
        int count = 0;

        PrefabPool voicePool = pool.GetPrefabPool(audioSource);
        if (voicePool != null)
        {
            count = voicePool.spawned.Count;
        }

        return count;
    }

    /// <summary>
    /// Sum of spawned instances over every source in the group, compared against audioPlayLimit.
    /// </summary>
    private int NumberOfPlayingInstances(MultipleAudioSource multiAudio)
    {
        int count = 0;
        List<AudioSource> sourceList = multiAudio.GetAudioSources();
        for (int i = 0; i < sourceList.Count; i++)
        {
            count += NumberOfPlayingInstances(sourceList[i].gameObject);
        }

        return count;
    }

    /// <summary>
    /// True once any source of the group has a pool.
    /// </summary>
    private bool HasPool(MultipleAudioSource multiAudio)
    {
        bool hasPool = false;
        List<AudioSource> sourceList = multiAudio.GetAudioSources();
        for (int i = 0; i < sourceList.Count; i++)
        {
            hasPool = hasPool || (pool.GetPrefabPool(sourceList[i].gameObject) != null);
        }

        return hasPool;
    }

    /// <summary>
    /// One fade mode runs each frame, chosen by currentWaitForFadeOut; nothing fades until a music
    /// source has been chosen.
    /// </summary>
    void Update()
    {
        //get the current audio source
        if (currentMusicAudioSource != null)
        {
            if (currentWaitForFadeOut)
            {
                FadeInAfterFadeOut();
            }
            else
            {
                FadeAtTheSameTime();
            }
        }
    }

    /// <summary>
    /// MoveTowards steps volume by deltaTime divided by the fade time; with a fade time of 2, other
    /// sources drop 0.5 per second and reach 0 from 1 in 2 s, while the current one rises by 1/1.6
    /// per second and reaches 1 after 1.6 s.
    /// </summary>
    private void FadeAtTheSameTime()
    {
        for (int i = 0; i < musicAudioSourceList.Count; i++)
        {
            if (currentMusicAudioSource != musicAudioSourceList[i])
            {
                if (currentFadeTime != 0)
                {
                    musicAudioSourceList[i].volume = Mathf.MoveTowards(musicAudioSourceList[i].volume, 0, Time.deltaTime / currentFadeTime);
                }
                else
                {
                    musicAudioSourceList[i].volume = 0;
                }
            }
            else if (currentFadeTime != 0)
            {
                musicAudioSourceList[i].volume = Mathf.MoveTowards(musicAudioSourceList[i].volume, 1, Time.deltaTime / (currentFadeTime * 0.8f));
            }
            else
            {
                musicAudioSourceList[i].volume = 1;
            }
        }
    }

    private void FadeInAfterFadeOut()
    {

        bool otherSourceFadeFinished = true;
        for (int i = 0; i < musicAudioSourceList.Count; i++)
        {
            // Finished means already at 0 before this frame's step, so the current source starts
            // rising on the frame after the last other source reaches 0.
            bool tempSourceFinished = (musicAudioSourceList[i].volume == 0);
            if (currentMusicAudioSource != musicAudioSourceList[i] && !tempSourceFinished)
            {
                if (currentFadeTime != 0)
                {
                    musicAudioSourceList[i].volume = Mathf.MoveTowards(musicAudioSourceList[i].volume, 0, Time.deltaTime / currentFadeTime);
                }
                else
                {
                    musicAudioSourceList[i].volume = 0;
                }
                otherSourceFadeFinished = otherSourceFadeFinished && tempSourceFinished;
            }
        }

        if (otherSourceFadeFinished)
        {
            if (currentFadeTime != 0)
            {
                currentMusicAudioSource.volume = Mathf.MoveTowards(currentMusicAudioSource.volume, 1, Time.deltaTime / (currentFadeTime * 0.8f));
            }
            else
            {
                currentMusicAudioSource.volume = 1;
            }
        }
    }

    /// <summary>
    /// Volumes the change handler.
    /// </summary>
    private void OnVolumeChanged()
    {
        //calculate out the volume
        float newSFXVolume;
        // A slider value of 0.5 with a range of -80 to 0 dB gives 0.5 × 80 − 80 = −40 dB; a value
        // of 0 or below always gives minVolume, whatever the configured minimum is. The mixer must
        // expose SFXVolume and MusicVolume parameters.
        if (sfxVolume > 0)
        {
            newSFXVolume = sfxVolume * (maximumSFXVolumeDB - minimumSFXVolumeDB) + minimumSFXVolumeDB;
        }
        else
        {
            newSFXVolume = minVolume;
        }
        float newMusicVolume;
        if (musicVolume > 0)
        {
            newMusicVolume = musicVolume * (maximumMusicVolumeDB - minimumMusicVolumeDB) + minimumMusicVolumeDB;
        }
        else
        {
            newMusicVolume = minVolume;
        }
        masterMixer.SetFloat("SFXVolume", newSFXVolume);
        masterMixer.SetFloat("MusicVolume", newMusicVolume);
    }

    /// <summary>
    /// Adjusts and ensures the maximums are larger than the minimums for the volume
    /// </summary>
    private void AdjustVolumeLimits()
    {
        //adjust for music
        if (minimumMusicVolumeDB < maximumMusicVolumeDB)
        {
            // A valid range is clamped into minVolume..maxVolume: −90 and 10 become −80 and 10,
            // while a range of 0 and −10, where the minimum isn't below the maximum, becomes −80
            // and 20.
            if (minimumMusicVolumeDB < minVolume)
            {
                minimumMusicVolumeDB = minVolume;
            }

            if (maximumMusicVolumeDB > maxVolume)
            {
                maximumMusicVolumeDB = maxVolume;
            }
        }
        else
        {
            minimumMusicVolumeDB = minVolume;
            maximumMusicVolumeDB = maxVolume;
        }


        //adjust for sfx
        if (minimumSFXVolumeDB < maximumSFXVolumeDB)
        {
            if (minimumSFXVolumeDB < minVolume)
            {
                minimumSFXVolumeDB = minVolume;
            }

            if (maximumSFXVolumeDB > maxVolume)
            {
                maximumSFXVolumeDB = maxVolume;
            }
        }
        else
        {
            minimumSFXVolumeDB = minVolume;
            maximumSFXVolumeDB = maxVolume;
        }
    }

    private System.Collections.IEnumerator UpdateMusicLoopAfter(float timeForUpdate)
    {
        // The loop info is captured before waiting, so PlayMusicLoopClip can tell whether the loop
        // was replaced or stopped meanwhile.
        MusicLoopInfo localMusicLoopInfo = currentLoopInfo;

        yield return new WaitForSeconds(timeForUpdate);

        PlayMusicLoopClip(localMusicLoopInfo);
    }

    private void PlayMusicLoopClip(MusicLoopInfo loopInfo)
    {
        if (this == null)
        {
            return;
        }

        // The chain continues only while this loop is still current; StopMusicPrefabLoop or a new
        // prefab loop ends it.
        if (loopInfo == currentLoopInfo)
        {
            waitingForPrefabLoopMusic = currentLoopInfo.NextClip();
            LoadMusic(waitingForPrefabLoopMusic, OnPlayPrefabLoopMusicClipLoaded);
        }
    }

    private void OnPlayPrefabLoopMusicClipLoaded(string path, UnityEngine.Object obj)
    {
        if (currentLoopInfo == null)
        {
            return;
        }

        if (obj == null)
        {
            return;
        }

        AudioClip audioClip = obj as AudioClip;
        if (audioClip != null)
        {
            // The clip is assigned and played only if it differs from the source's clip and is
            // still the one awaited; otherwise the current clip keeps playing.
            if (currentMusicAudioSource.clip != audioClip && audioClip.name == waitingForPrefabLoopMusic)
            {
                currentMusicAudioSource.clip = audioClip;
                currentMusicAudioSource.Play();
                waitingForPrefabLoopMusic = string.Empty;
            }

            // The next step is scheduled after the current clip's length plus the loop's delay,
            // whether or not the clip changed; a 30 s clip with a 2 s delay schedules the next
            // load 32 seconds later.
            StartCoroutine(UpdateMusicLoopAfter(currentMusicAudioSource.clip.length + currentLoopInfo.GetDelayBetweenTracks()));
        }
    }

    //prefab loop music
    private string waitingForPrefabLoopMusic = string.Empty;

    /// <summary>
    /// Identity of the running prefab loop; null means no loop continues.
    /// </summary>
    private MusicLoopInfo currentLoopInfo;

    /// <summary>
    /// Only the loop info is cleared: the clip that is playing runs to its end, and no further clip
    /// is loaded.
    /// </summary>
    public void StopMusicPrefabLoop()
    {
        currentLoopInfo = null;
    }

    /// <summary>
    /// Cursor over either a MusicPrefab's clip names or a MultipleAudioSource's sources, whichever
    /// constructor set it; both share currentIndex.
    /// </summary>
    [System.Serializable]
    private class MusicLoopInfo
    {
        private MusicPrefab musicPrefab;
        private MultipleAudioSource sfxMultipleAudioSource;

        public int currentIndex;

        public MusicLoopInfo(MusicPrefab mPrefab)
        {
            this.musicPrefab = mPrefab;
            this.currentIndex = 0;
        }

        public MusicLoopInfo(MultipleAudioSource mas)
        {
            this.sfxMultipleAudioSource = mas;
            this.currentIndex = 0;
        }

        /// <summary>
        /// Returns the name at the index, then advances and wraps; with three names the sequence is
        /// 0, 1, 2, 0. It returns null with no prefab or no names, and a null entry returns null
        /// without advancing, so it keeps returning null.
        /// </summary>
        public string NextClip()
        {
            string musicName = null;
            if (this.musicPrefab != null && this.musicPrefab.musicClips.Count > 0)
            {
                musicName = this.musicPrefab.musicClips[currentIndex];
                if (musicName == null)
                {
                    return null;
                }

                //move the index
                this.currentIndex++;

                if (this.currentIndex >= this.musicPrefab.musicClips.Count)
                {
                    this.currentIndex = 0;
                }
            }

            return musicName;
        }

        /// <summary>
        /// Returns the source at the index, then advances and wraps; a null entry or a source
        /// without a clip returns null without advancing.
        /// </summary>
        public UnityEngine.AudioSource NextAudioSource()
        {
            AudioSource nextAudioSource = null;
            if (this.sfxMultipleAudioSource != null && this.sfxMultipleAudioSource.AudioSourceList.Count > 0)
            {
                nextAudioSource = this.sfxMultipleAudioSource.AudioSourceList[currentIndex];

                if (nextAudioSource == null)
                {
                    return null;
                }
                else if (nextAudioSource.clip == null)
                {
                    nextAudioSource = null;
                }
                else
                {
                    //move the index
                    this.currentIndex++;

                    if (this.currentIndex >= this.sfxMultipleAudioSource.AudioSourceList.Count)
                    {
                        this.currentIndex = 0;
                    }
                }
            }

            return nextAudioSource;
        }

        /// <summary>
        /// The prefab's delay takes precedence; otherwise the group's delayBetweenSequence is used.
        /// </summary>
        public float GetDelayBetweenTracks()
        {
            if (this.musicPrefab != null)
            {
                return this.musicPrefab.delayBetweenTracks;
            }
            else
            {
                return this.sfxMultipleAudioSource.delayBetweenSequence;
            }
        }
    }

    //sfx loop
    private MusicLoopInfo currentSfxLoopInfo;
    /// <summary>
    /// Spawned instance of the background SFX loop that played most recently;
    /// StopPlayingBackgroundAudioSFXLoop stops it.
    /// </summary>
    private AudioSource currentSfxLoopAudioSource;

    public void StartPlayingBackgroundAudioSFXLoop(MultipleAudioSource mas)
    {
        // Any running background loop is stopped first; passing null only stops it.
        if (currentSfxLoopInfo != null)
        {
            StopPlayingBackgroundAudioSFXLoop();
        }

        if (mas != null)
        {
            currentSfxLoopInfo = new MusicLoopInfo(mas);
        }
        else
        {
            currentSfxLoopInfo = null;
        }

        PlaySfxLoopAudio();
    }

    public void StopPlayingBackgroundAudioSFXLoop()
    {
        currentSfxLoopInfo = null;
        if (currentSfxLoopAudioSource != null)
        {
            currentSfxLoopAudioSource.Stop();
            currentSfxLoopAudioSource = null;
        }
    }

    public bool IsPlayingBackgroundAudioSFX()
    {
        // Reports whether loop info is set, not whether a sound is audible.
        return (currentSfxLoopInfo != null);
    }

    private void PlaySfxLoopAudio()
    {
        if (currentSfxLoopInfo != null)
        {
            AudioSource audioSource = currentSfxLoopInfo.NextAudioSource();

            if (audioSource != null)
            {
                currentSfxLoopAudioSource = PlaySound(audioSource);
                // A 4 s clip at pitch 2 with a 1 s delay schedules the next sound 4 / 2 + 1 = 3
                // seconds later; when NextAudioSource returns null, no further sound is scheduled.
                float timeToPlayNext = currentSfxLoopAudioSource.clip.length;

                // Skipping a pitch of 0 keeps the division defined; the absolute value covers
                // negative pitch.
                if (currentSfxLoopAudioSource.pitch != 0)
                {
                    timeToPlayNext /= Mathf.Abs(currentSfxLoopAudioSource.pitch);
                }

                StartCoroutine(PlayNextSfxLoopAfter(timeToPlayNext + currentSfxLoopInfo.GetDelayBetweenTracks(), currentSfxLoopInfo));
            }
        }
    }

    private System.Collections.IEnumerator PlayNextSfxLoopAfter(float timeToPlayNext, MusicLoopInfo sfxLoopInfo)
    {
        yield return new WaitForSeconds(timeToPlayNext);

        // A stopped or replaced loop leaves this scheduled step without effect.
        if (sfxLoopInfo == currentSfxLoopInfo)
        {
            PlaySfxLoopAudio();
        }
    }

        /// <summary>
        /// Starts the modifiable audio loop.
        /// </summary>
        /// <param name="audioSource">Sound to play in the modifiable audio loop</param>
        /// <param name="withFade">If true, the audio fades in</param>
    public void StartModifiableAudioLoop(AudioSource audioSource, Transform sourceTransform, bool withFade, float pitchAdjustment = 0, float volumeAdjustment = -1)
    {
        //make sure we are not currently in a modifiable loop
        if (modifiableLoop != null)
        {
            StopModifiableAudioLoop();
        }

        if (audioSource != null && audioSource.clip != null)
        {
            // playOnAwake on the template makes the spawned copy start by itself; looping is
            // switched on after spawning.
            audioSource.playOnAwake = true;

            AudioSource spawnAudio = pool.Spawn(audioSource, transform);
            VerifyMixer(spawnAudio);

            AdjustPitch(spawnAudio, audioSource.pitch, pitchAdjustment);

            if (volumeAdjustment >= 0)
            {
                spawnAudio.volume = volumeAdjustment;
            }
            else
            {
                spawnAudio.volume = audioSource.volume;
            }

            if (sourceTransform != null && spawnAudio != null)
            {
                spawnAudio.transform.position = sourceTransform.position;
            }

            modifiableLoop = spawnAudio;
            modifiableLoop.loop = true;

            // With a fade the volume starts at 0 and the coroutine raises it; without one, setting
            // fadingInLoop to true makes any fade-out still running stop without ending the loop.
            if (withFade)
            {
                modifiableLoop.volume = 0;
                StartCoroutine(FadeModifiableLoop(true));
            }
            else
            {
                fadingInLoop = true;
            }
        }
    }

    public void StopModifiableAudioLoop(bool withFade = false, MultipleAudioSource masLoop = null)
    {
        // When masLoop is given with a usable first clip, the loop stops only if that clip's name
        // matches the playing clip's name; a mismatch leaves the current loop playing.
        if (masLoop != null && modifiableLoop != null && modifiableLoop.clip != null 
            && masLoop.AudioSourceList.Count > 0 && masLoop.AudioSourceList[0] != null && masLoop.AudioSourceList[0].clip != null
            && (masLoop.AudioSourceList[0].clip.name != modifiableLoop.clip.name))
        {
            return;
        }

        if (withFade)
        {
            StartCoroutine(FadeModifiableLoop(false));
        }
        else
        {
            FinishLoop();
        }
    }

    private System.Collections.IEnumerator FadeModifiableLoop(bool doFadeIn)
    {
        // Volume changes by one per second of frame time, so a full fade takes about one second;
        // the loop also exits when the loop is cleared or a newer fade reverses the direction.
        fadingInLoop = doFadeIn;

        bool currentlyFadingIn = fadingInLoop;

        while (modifiableLoop != null && currentlyFadingIn == fadingInLoop &&
            ((!currentlyFadingIn && modifiableLoop.volume > 0) || (currentlyFadingIn && modifiableLoop.volume < 1)))
        {
            if (currentlyFadingIn)
            {
                modifiableLoop.volume += Time.deltaTime;
            }
            else
            {
                modifiableLoop.volume -= Time.deltaTime;
            }
            yield return null;
        }

        // Only a fade-out that is still the latest direction ends the loop; a newer fade-in
        // prevents it.
        if (fadingInLoop == false)
        {
            FinishLoop();
        }
    }

    private void FinishLoop()
    {
        // The stopped instance is left with volume 1 and looping off before the reference is
        // dropped.
        if (modifiableLoop != null)
        {
            modifiableLoop.Stop();
            modifiableLoop.volume = 1;
            modifiableLoop.loop = false;
            modifiableLoop = null;
        }
    }

    public bool CheckMultiAudioSourceIntegrity(MultipleAudioSource mas)
    {
        // Any null entry or entry without a clip gives false; an empty list gives true.
        bool audioSourcesHaveClips = true;

        for (int i = 0; i < mas.AudioSourceList.Count; i++)
        {
            if (mas.AudioSourceList[i] == null || mas.AudioSourceList[i].clip == null)
            {
                audioSourcesHaveClips = false;
            }
        }

        return audioSourcesHaveClips;
    }

    public void ConfigurePauseMusic()
    {
        SetTemporarySnap(pauseMusicSnap, pauseMusicTransitionTime);
    }

    public void ConfigureDeathSnap()
    {
        SetTemporarySnap(deathMusicSnap, deathMusicTransitionTime);
    }

    public void RestoreSnapAfterTemporary(float transitionTime = -1)
    {
        // Acts only while the temporary snapshot is still current, and picks front-end or battle
        // from the current source's mixer group; a negative time means that group's default. A
        // source in any other group leaves the temporary snapshot in place.
        if (currentMusicSnap == temporaryMusicSnap)
        {
            if (currentMusicAudioSource.outputAudioMixerGroup == frontEndMusicGroup)
            {
                if (transitionTime < 0)
                {
                    transitionTime = frontEndMusicTransitionTime;
                }

                ConfigureMusic(frontEndMusicGroup, frontEndMusicSnap, transitionTime);
                temporaryMusicSnap = null;
            }
            else if (currentMusicAudioSource.outputAudioMixerGroup == battleMusicGroup)
            {
                if (transitionTime < 0)
                {
                    transitionTime = battleMusicTransitionTime;
                }

                ConfigureMusic(battleMusicGroup, battleMusicSnap, transitionTime);
                temporaryMusicSnap = null;
            }
        }
    }

    public void SetSpecialAttackSnap()
    {
        SetTemporarySnap(specialAttackSnap, specialAttackSnapTransitionTime);
    }

    public void SetTemporarySnap(UnityEngine.Audio.AudioMixerSnapshot tempSnap, float transitionTime)
    {
        // A null snapshot is ignored; the current mixer group is kept and only the snapshot
        // changes.
        if (tempSnap != null)
        {
            ConfigureMusic(currentMusicAudioSource.outputAudioMixerGroup, tempSnap, transitionTime);
            temporaryMusicSnap = tempSnap;
        }
    }

    private void AdjustPitch(AudioSource audioSource, float sourcePitch, float pitchAdjustment)
    {
        //check if random pitch is permitted
        if (allowRandomPitch)
        {
            // A template pitch of 1 with an adjustment of −0.2 gives 0.8; an adjustment of −1.5
            // would give −0.5, which isn't applied, so the source keeps its existing pitch.
            float newPitch = sourcePitch + pitchAdjustment;

            if (newPitch > 0)
            {
                audioSource.pitch = newPitch;
            }
        }
        else if (audioSource.pitch != sourcePitch)
        {
            audioSource.pitch = sourcePitch;
        }

        // At a time scale of 0.5, a pitch of 0.8 becomes 0.4; a time scale of 0 is skipped so
        // pitch never becomes 0 here.
        if (pitchWithTimeScale && Time.timeScale != 0)
        {
            AudioSourceSettings audioSettings = audioSource.GetComponent<AudioSourceSettings>();
            if (audioSettings == null || audioSettings.ignoreTimeScale == false)
            {
                audioSource.pitch *= Time.timeScale;
            }
        }
    }

    private void LoadMusic(string fileName, System.Action<string, UnityEngine.Object> onLoad)
    {
        // Loading is synchronous: the per-file prefixed path is tried first, then the bare name,
        // and the callback always runs before returning, possibly with null, and its path argument
        // shows which lookup supplied the result.
        AudioClip musicFile = Lornetro.BlackLoadingAirLocks.Instance.GetAssetIntoMainActiveAirlock(assetBundlePerFileMusicPath + fileName) as AudioClip;
        if (musicFile != null)
        {
            onLoad(assetBundlePerFileMusicPath + fileName, musicFile);
        }
        else
        {
            //could not find it, now try res folder music path
            musicFile = Lornetro.BlackLoadingAirLocks.Instance.GetAssetIntoMainActiveAirlock(fileName) as AudioClip;

            onLoad(fileName, musicFile);
        }
    }

    public void CleanupUnloaded()
    {
        // Inactive children are included, so idle pooled sources without a clip are destroyed too,
        // while music sources are kept.
        AudioSource[] allSources = GetComponentsInChildren<AudioSource>(true);

        foreach (AudioSource tempAudio in allSources)
        {
            if (tempAudio.clip == null)
            {
                bool isMusicSource = false;
                for (int i = 0; i < musicAudioSourceList.Count; i++)
                {
                    //don't delete the source if its a music source
                    if (tempAudio == musicAudioSourceList[i])
                    {
                        isMusicSource = true;
                        break;
                    }
                }

                if (isMusicSource == false)
                {
                    Object.Destroy(tempAudio.gameObject);
                }
            }
        }
    }

    // A bank of sound labels, each naming an audio clip.
    [System.Serializable]
    public class AudioLabel
    {
        public string clipName;
    }

    [System.Serializable]
    public class AudioPool
    {
        public List<AudioLabel> labels = new List<AudioLabel>();
    }

    public List<AudioPool> AssetPools = new List<AudioPool>();

    // Whether a music loop is playing, given as a prefab's loop or as a clip.
    public bool CheckMusicPrefabLoopPlaying()
    {
        // True while prefab loop info exists, even between clips, or while the current source is
        // playing with its loop flag set.
        return currentLoopInfo != null || (currentMusicAudioSource != null && currentMusicAudioSource.isPlaying && currentMusicAudioSource.loop);
    }

    // Plays clip as the looping music.
    public void PlayMusicPrefabLoop(AudioClip clip)
    {
        PlayFrontEndMusic(clip);
        // The loop flag goes on whichever source is current after the switch, which is the
        // existing source when that clip was already playing.
        if (currentMusicAudioSource != null)
        {
            currentMusicAudioSource.loop = true;
        }
    }
}
