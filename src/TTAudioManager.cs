/*
 * Plays background music and sound effects. Awake disables the other AudioListeners and gathers
 * the AudioSources under the two holder objects. StartBGMusic then runs an endless coroutine that
 * alternates clips between two background sources. Combo mode fades those sources down with a
 * LeanTween value tween and starts a separate combo source; turning combo off cross-fades back.
 * Effects play on the first idle effect source, looked up by id or name in soundsData. The pause
 * flag and user settings gate the volume writes, and a PSDKWrapper pause event drives PauseMusic
 * and UnPauseMusic.
 */
using cytatix.tt_supercasual.reporting;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ObroVik;
using UnityEngine;

namespace ObroVik
{
public class TTAudioManager : TTBehaviour
{	
	public List<AudioSource> bgAudioSources;
  	public List<AudioSource> sfxAudioSources;

	public AudioClip intro;
	public List<AudioClip> loops;
	public List<AudioClip> breaks;
	public AudioSource comboAudioSource;
	public AudioClip comboStartSfx;

	public GameObject bgAudioHolder;
  	public GameObject sfxAudioHolder;

  	private AudioSource currentPlayingAudioSource;
  	private AudioSource prevPlayingAudioSource;

	public ScriptableSounds soundsData;

  	private IEnumerator bgCoroutine;
  	private bool isFirstBGChannel;
	private float crossFadeTime = .25f;

	public float fadeInTime = 0.5f;
	public float fadeOutTime = 0.5f;
	private LTDescr fadeMusicTween;

	/// <summary>
	/// Last background volume written by a combo fade; SetComboOn starts its fade-out from here, so
	/// an interrupted fade-in resumes from its partial level.
	/// </summary>
	private float bgVolume = 1f;
	private bool musicIsPaused;

      
    public override void Awake ()
    {
		base.Awake();

		TurnOffOtherAudioListeners();

		bgAudioSources = bgAudioHolder.GetComponentsInChildren<AudioSource>().ToList();
		sfxAudioSources = sfxAudioHolder.GetComponentsInChildren<AudioSource>().ToList();
        AddListeners();
    }

	public void StartBGMusic()
	{
		StartCoroutine(PlayBGMusicCoro());
	}

	public IEnumerator PlayBGMusicCoro()
	{
		// Waits one frame before starting.
		yield return 0;

		if (!TTUserSettings.MusicOn)
		{
			PauseMusic();
		}

		// One cycle is the intro for 24 s, then six picked clips of 16 s each, 24 + 6 × 16 = 120
		// s, after which the intro restarts.
		while (true)
		{
			PlaySelectedBG(intro);
			AudioClip currentClip = intro;

			List<AudioClip> nextClips = new List<AudioClip>();

			yield return new WaitForSeconds(24);

			for (int i = 0; i < 6; i++)
			{
				nextClips.Clear();
				nextClips.AddRange(loops);
				// Breaks are candidates only when the current clip's name does not start with
				// "brake", so two such clips never play back to back.
				if (!currentClip.name.StartsWith("brake"))
				{
					nextClips.AddRange(breaks);
				}
				// Dropping the current clip prevents an immediate repeat; on the first pass the
				// current clip is the intro.
				nextClips.Remove(currentClip);
				currentClip = nextClips.SelectRandom(1).First();

				PlaySelectedBG(currentClip);
				yield return new WaitForSeconds(16);
			}
		}
	} 

	private void PlaySelectedBG(AudioClip clip)
	{
		// isFirstBGChannel starts false, so the first clip goes to source 1, the next to source 0,
		// and so on. PlayOneShot lets a clip's tail overlap the next one on the other source.
		if (isFirstBGChannel)
        {
	        bgAudioSources.ElementAt(0).PlayOneShot(clip);
        }
        else
        {
	        bgAudioSources.ElementAt(1).PlayOneShot(clip);
        }

        isFirstBGChannel = !isFirstBGChannel;
	}

	private void StopTweenAndCallEnd()
	{
		if (fadeMusicTween != null)
		{
			LeanTween.cancel(fadeMusicTween.id, true);
			fadeMusicTween = null;
		}
	}

	/// <summary>
	/// Cancels without running the completion callback, so an interrupted fade neither starts nor
	/// stops the combo source.
	/// </summary>
	private void StopTween()
	{
		if (fadeMusicTween != null)
		{
			LeanTween.cancel(fadeMusicTween.id);
			fadeMusicTween = null;
		}
	}
	
	public void SetComboOn()
	{
		StopTween();
		DoPlaySpecialBGSFX(comboStartSfx);
		DoPlaySpecialBGSFX(SoundId.combo_on);
		// Fades from bgVolume to 0 over 0.5 s; for example, after a combo-off fade cut at 0.6 this
		// runs 0.6 → 0, and the combo loop starts only when it completes.
		fadeMusicTween = LeanTween.value(gameObject, FadeBGNormalToCombo, bgVolume, 0, .5f).setOnComplete(FadeBGNormalToComboEnded);
	}
	
	private void FadeBGNormalToCombo(float value)
	{
		// With music off the tween still runs but writes nothing, so bgVolume keeps its previous
		// value.
		if (!TTUserSettings.MusicOn)
		{
			return;
		}
		
		bgVolume = value;
		bgAudioSources.ElementAt(0).volume = musicIsPaused ? 0 : value;
		bgAudioSources.ElementAt(1).volume = musicIsPaused ? 0 : value;
	}
	
	private void FadeBGNormalToComboEnded()
	{
		// The combo loop starts silent when music is disabled or paused.
		comboAudioSource.volume = TTUserSettings.MusicOn && !musicIsPaused ? 1 : 0;
		comboAudioSource.Play();
		fadeMusicTween = null;
	}
	
	public void SetComboOff()
	{
		StopTween();
		// Always fades 0 → 1 over 1.1 s. At value 0.5 the background sources sit at 0.5 and the
		// combo source at 1 − 0.5 = 0.5.
		fadeMusicTween = LeanTween.value(gameObject, FadeBGComboToNormal, 0, 1, 1.1f).setOnComplete(FadeBGComboToNormalEnded);
	}
	
	private void FadeBGComboToNormal(float value)
	{
		if (!TTUserSettings.MusicOn)
		{
			return;
		}
		
		bgVolume = value;
		bgAudioSources.ElementAt(0).volume = musicIsPaused ? 0 : value;
		bgAudioSources.ElementAt(1).volume = musicIsPaused ? 0 : value;
		comboAudioSource.volume = musicIsPaused ? 0 : 1 - value;
	}
	
	private void FadeBGComboToNormalEnded()
	{
		comboAudioSource.Stop();
		fadeMusicTween = null;
	}

    private void TurnOffOtherAudioListeners()
    {
        var myListener = GetComponent<AudioListener>();
        var allAudioListeners = FindObjectsOfType<AudioListener>().ToList();
        // Leaves only this object's listener enabled.
        allAudioListeners.ForEach(x => { if (x != myListener) x.enabled = false;});
    }
	
    public void PauseMusic()
    {
        musicIsPaused = true;
		comboAudioSource.volume = 0;
         // Pausing also silences effect sources, not just music.
         bgAudioSources.ForEach(x=> x.volume = 0);
         sfxAudioSources.ForEach(x => x.volume = 0);
    }

    public void UnPauseMusic()
    {
        musicIsPaused = false;
        
         sfxAudioSources.ForEach(x => x.volume = 1);
         // While the combo loop plays, the background stays at 0, matching the faded-out combo
         // state.
         float music_target = comboAudioSource.isPlaying ? 0 : 1;
         bgAudioSources.ForEach(x => x.volume = music_target);
		 comboAudioSource.volume = 1;
    }

	/// <summary>
	/// Gated by the music setting rather than the effect setting, though it plays through the
	/// effect sources.
	/// </summary>
	public void DoPlaySpecialBGSFX(SoundId soundId)
    {
		Debug.Log("DoPlaySpecialBGSFX: " + soundId);

        if (!TTUserSettings.MusicOn)
        {
            return;
        }

        AudioClip clip = GetSound(soundId);

        PlaySFX(clip);
    }

	public void DoPlaySpecialBGSFX(AudioClip clip)
    {
		Debug.Log("DoPlaySpecialBGSFX: " + clip.name);

         if (!TTUserSettings.MusicOn)
         {
             return;
         }

         PlaySFX(clip);
    }
	
    public void DoPlaySFX(SoundId soundId)
    {
        if (!TTUserSettings.SfxOn)
        {
            return;
        }

        AudioClip clip = GetSound(soundId);

        PlaySFX(clip);
    }

    public void DoPlaySFX(string soundName)
    {
        if (!TTUserSettings.SfxOn)
        {
            return;
        }

        AudioClip clip = GetSound(soundName);

        PlaySFX(clip);
    }

    public void DoStopSFX(SoundId soundId)
    {
        AudioClip clip = GetSound(soundId);
        // Only the first playing source with that clip is stopped. Clearing its clip keeps later
        // lookups from matching it.
        var source = sfxAudioSources.FirstOrDefault(x => x.clip == clip && x.isPlaying);
        if (source != null)
        {
            source.clip = null;
            source.Stop();
        }
    }

    public void DoStopSFX(string soundName)
    {
        AudioClip clip = GetSound(soundName);
        var source = sfxAudioSources.FirstOrDefault(x => x.clip == clip && x.isPlaying);
        if (source != null)
        {
            source.clip = null;
            source.Stop();
        }
    }

    private void AddListeners()
    {
        PSDKWrapper.PauseGameMusicEvent += PSDKWrapper_PauseGameMusicEvent;
    }

    private void PSDKWrapper_PauseGameMusicEvent(bool pause)
    {
        // Unpausing is skipped when the user has music off, so the pause event cannot re-enable
        // it.
        if (pause)
        {
            PauseMusic();
        }
        else if (TTUserSettings.MusicOn)
        {
            UnPauseMusic();
        }
    }

    private void RemoveListeners()
    {
        PSDKWrapper.PauseGameMusicEvent -= PSDKWrapper_PauseGameMusicEvent;
    }

    private void CrossFade(AudioSource fromSource, AudioSource toSource, AudioClip clip, bool loop = true, float volume = 1f)
    {
        FadeOut(fromSource, crossFadeTime);
        FadeIn(toSource, volume, crossFadeTime);
    }

    private void FadeOut(AudioSource source, float fadeTime = 0.25f)
    {
        // Eases the volume from its current level to 0, then stops the source.
        LeanTween.value(source.gameObject, f => {source.volume = f;} , source.volume, 0, fadeTime).setEaseInOutSine().setOnComplete(()=>{ source.Stop(); });
    }

    private void FadeIn(AudioSource source, float volume = 1, float fadeTime = 0.25f)
    {
        source.volume = 0;
        source.Play();
        LeanTween.value(source.gameObject, f => {source.volume = f;} , 0, volume, fadeTime).setEaseInOutSine();
    }

    private AudioClip GetSound(string soundName)
    {
        // Takes the first entry with that name; on a miss it returns null, and PlaySFX then logs
        // and plays nothing.
        var foundSound = soundsData.sounds.FirstOrDefault(x => x.soundName == soundName);
        if (foundSound == null)
        {
            Debug.LogError("no clip found with name: " + soundName);
            return null;
        }

        return foundSound.GetSound();
    }

    private AudioClip GetSound(SoundId soundId)
    {
        var foundSound = soundsData.sounds.FirstOrDefault(x => x.soundId == soundId);
        if (foundSound == null)
        {
            Debug.LogError("no clip found with id: " + soundId);
            return null;
        }

        return foundSound.GetSound();
    }

    private void PlaySFX(AudioClip clip, bool loop = false, float vol = 1f)
    {
		if (clip == null)
        {
            Debug.LogError("no clip found");
            return;
        }
        // Takes the first idle source; when all are busy the sound is dropped, not queued.
        var availableSource = sfxAudioSources.FirstOrDefault(x => !x.isPlaying);
        if (availableSource != null)
        {
            availableSource.loop = loop;
            availableSource.volume = vol;
            availableSource.clip = clip;
            availableSource.Play();
        }
        else
        {
            Debug.LogWarning("Blocked sound " + clip.name + ", all sound sources are playing");
        }
    }
    
    public void MusicTurnedOff()
    {
	    PauseMusic();
    }

    public void MusicTurnedOn()
    {
	    UnPauseMusic();
    }
}
}
