/*
 * Plays background music and sound effects from clips under Resources, loading each
 * AudioDefination once and caching it. Volumes come from PlayerPrefs in InitManager and are
 * written back only by SaveSetting. One-shot effects play on one AudioSource per SFX_PRIORITY.
 * Looping effects use a growing pool of LoopAudioSource objects, which are reused when inactive
 * and handed back through ReturnAudioObject. InitManager creates the sources that every play
 * method uses, so it must run before any of them.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : ManagerBase<AudioManager>
{
    private const string BGM_VOLUME_KEY = "BGM_VOLUME";
    private const string SFX_VOLUME_KEY = "SFX_VOLUME";
    private const string BGM_PATH = "Audios/BGM/";
    private const string SFX_PATH = "Audios/SFX/";

    public float m_masterBgmVolume = 1f;
    public float m_masterSfxVolume = 1f;

    private AudioSource m_bgmSource;
    private List<AudioSource> m_sfxSourceList = new List<AudioSource>();
    private List<LoopAudioSource> m_loopAudioPool = new List<LoopAudioSource>();
    private Dictionary<AudioDefination, AudioClip> m_clipList = new Dictionary<AudioDefination, AudioClip>();

    protected override void InitManager()
    {
        m_masterBgmVolume = PlayerPrefs.GetFloat(BGM_VOLUME_KEY, 1f);
        m_masterSfxVolume = PlayerPrefs.GetFloat(SFX_VOLUME_KEY, 1f);

        // One looping source carries all background music; PlayBGM swaps its clip.
        m_bgmSource = gameObject.AddComponent<AudioSource>();
        m_bgmSource.loop = true;
        m_bgmSource.volume = m_masterBgmVolume;

        // One one-shot source per priority, so that the engine drops low priority sounds first
        foreach (SFX_PRIORITY priority in System.Enum.GetValues(typeof(SFX_PRIORITY)))
        {
            AudioSource source = gameObject.AddComponent<AudioSource>();
            source.priority = GetSourcePriority(priority);
            source.volume = m_masterSfxVolume;
            m_sfxSourceList.Add(source);
        }
    }

    protected override void StartManager()
    {
        PlayBGM(AudioDefination.BGM);
    }

    public void PlayBGM(AudioDefination bgm)
    {
        AudioClip clip = GetClip(bgm, BGM_PATH);
        // The same clip that is already playing is left alone rather than restarted, so calling
        // PlayBGM again on a screen change doesn't restart the track.
        if (m_bgmSource.clip == clip && m_bgmSource.isPlaying)
        {
            return;
        }

        m_bgmSource.clip = clip;
        m_bgmSource.Play();
    }

    public void PlaySFX(AudioDefination sfx, SFX_PRIORITY priority = SFX_PRIORITY.LOW)
    {
        // PlayOneShot lets several clips overlap on the same source, and the source's current
        // volume applies to each of them.
        m_sfxSourceList[(int)priority].PlayOneShot(GetClip(sfx, SFX_PATH));
    }

    public LoopAudioSource PlayLoopSFX(AudioDefination sfx, SFX_PRIORITY priority = SFX_PRIORITY.LOW, bool recursive = true)
    {
        LoopAudioSource loopAudio = null;
        // A pooled object counts as free when its GameObject is inactive (see IsFree).
        for (int i = 0; i < m_loopAudioPool.Count; i++)
        {
            if (m_loopAudioPool[i].IsFree)
            {
                loopAudio = m_loopAudioPool[i];
                break;
            }
        }

        // When every pooled object is busy, a new child object is added. The pool only grows and
        // is never trimmed.
        if (loopAudio == null)
        {
            GameObject audioObject = new GameObject("LoopAudioSource");
            audioObject.transform.SetParent(transform);
            loopAudio = audioObject.AddComponent<LoopAudioSource>();
            loopAudio.m_audioSource = audioObject.AddComponent<AudioSource>();
            m_loopAudioPool.Add(loopAudio);
        }

        // recursive becomes the loop flag. With false the clip plays once, but the object stays
        // active and so stays taken until it is returned.
        loopAudio.Play(GetClip(sfx, SFX_PATH), m_masterSfxVolume, GetSourcePriority(priority), recursive);
        return loopAudio;
    }

    public void ReturnAudioObject(LoopAudioSource loopAudio, bool forceStop = true)
    {
        if (loopAudio == null)
        {
            // A null handle is ignored, so callers can return a loop they never started.
            return;
        }
        loopAudio.Return(forceStop);
    }

    public void SetBGMVolume(float volume)
    {
        // Changes the volume for this session only; SaveSetting has to be called for it to
        // persist.
        m_masterBgmVolume = volume;
        m_bgmSource.volume = volume;
    }

    public void SetSFXVolume(float volume)
    {
        m_masterSfxVolume = volume;
        for (int i = 0; i < m_sfxSourceList.Count; i++)
        {
            m_sfxSourceList[i].volume = volume;
        }
        // Pooled loop sources are updated too, so loops already playing follow the new volume.
        for (int i = 0; i < m_loopAudioPool.Count; i++)
        {
            m_loopAudioPool[i].m_audioSource.volume = volume;
        }
    }

    public void SaveSetting()
    {
        PlayerPrefs.SetFloat(BGM_VOLUME_KEY, m_masterBgmVolume);
        PlayerPrefs.SetFloat(SFX_VOLUME_KEY, m_masterSfxVolume);
        PlayerPrefs.Save();
    }

    private AudioClip GetClip(AudioDefination audio, string path)
    {
        AudioClip clip;
        if (!m_clipList.TryGetValue(audio, out clip))
        {
            // The path plus the enum name gives, for example, "Audios/SFX/ICON_OPEN". If the asset
            // is missing, Load returns null and that null is cached as well.
            clip = Resources.Load<AudioClip>(path + audio);
            m_clipList.Add(audio, clip);
        }
        return clip;
    }

    /// <summary>
    /// LOW (0) maps to 128 and MEDIUM (1) maps to 64, so MEDIUM effects are kept over LOW ones when
    /// voices run short.
    /// </summary>
    private int GetSourcePriority(SFX_PRIORITY priority)
    {
        // Unity's AudioSource priority: 0 is the most important, 128 the default
        return 128 - (int)priority * 64;
    }
}
