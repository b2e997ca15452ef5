using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public static class AudioSystem
{
    /// <summary>
    /// Bgm FadeIn, FadeOut용
    /// 0 : 처음상태 (bgm1Source에 아무 Clip이 없는 상태)
    /// 1 : Bgm1Source에 Clip이 있는 상태 (=>Bgm2Source로 바꿔줘야 할 때)
    /// 2 : Bgm2Source에 Clip이 있는 상태 (=>Bgm1Source로 바꿔줘야 할 때)
    /// 초기 상태 값은 0입니다.
    /// </summary>
    private static int               m_bgmSource    = 0;

    /// <summary>
    /// Bgm FadeIn, FadeOut Time (단위 : 초) 
    /// </summary>
    private static float             m_bgmFadeTime  = 2f;
    
    private static AudioSource       m_bgm1AudioSource;
    private static AudioSource       m_bgm2AudioSource;
    private static AudioSource       m_sfxAudioSource;
    private static float             m_bgmVolume;
    private static float             m_sfxVolume;
    private static bool              m_bgmOnOff;
    private static bool              m_sfxOnOff;
    private static Dictionary<AUDIO_NAME, AudioClip> m_bgmClipDict = new Dictionary<AUDIO_NAME, AudioClip>();
    private static Dictionary<AUDIO_NAME, AudioClip> m_sfxClipDict = new Dictionary<AUDIO_NAME, AudioClip>();
    
    /// <summary>
    /// The order matters. The clip dictionaries are filled first, and the settings must load before
    /// the sources are created, because the sources copy the volumes once when they are made.
    /// </summary>
    public static void Init()
    {
        LoadAudio();
        LoadSettings();
        CreateListenerAndSource();
    }

    /// <summary>
    /// Listener와 AudioSource들을 초기화해주는 메소드
    /// </summary>
    private static void CreateListenerAndSource()
    {
        GameObject Audio = new GameObject("Audio");
        GameObject bgm1Source = new GameObject("BgmSource1");
        GameObject bgm2Source = new GameObject("BgmSource2");
        GameObject sfxSource = new GameObject("SfxSource");
        
        bgm1Source.transform.parent = Audio.transform;
        bgm2Source.transform.parent = Audio.transform;
        sfxSource.transform.parent = Audio.transform;

        Audio.AddComponent<AudioListener>();
        m_bgm1AudioSource = bgm1Source.AddComponent<AudioSource>();
        m_bgm2AudioSource = bgm2Source.AddComponent<AudioSource>();
        m_sfxAudioSource = sfxSource.AddComponent<AudioSource>();
        
        // No source plays on its own. Sound starts only through PlayBgm and PlaySfx.
        m_bgm1AudioSource.playOnAwake = false;
        m_bgm2AudioSource.playOnAwake = false;
        m_sfxAudioSource.playOnAwake = false;

        // A spatial blend of 0 makes the sources fully 2D, so the listener's position has no
        // effect.
        m_bgm1AudioSource.spatialBlend = 0f;
        m_bgm2AudioSource.spatialBlend = 0f;
        m_sfxAudioSource.spatialBlend = 0f;

        m_bgm1AudioSource.volume = m_bgmVolume;
        m_bgm2AudioSource.volume = m_bgmVolume;
        m_sfxAudioSource.volume = m_sfxVolume;

        // Only BGM loops. SFX goes through PlayOneShot, which ignores loop.
        m_bgm1AudioSource.loop = true;
        m_bgm2AudioSource.loop = true;
        
        // This keeps the listener and sources alive across scene loads. Each call creates a new
        // "Audio" object.
        Object.DontDestroyOnLoad(Audio);
    }

    /// <summary>
    /// 처음 실행했을 때 기본값을 초기화해주는 메소드
    /// </summary>
    public static void InitDefaultSettings()
    {
        m_bgmOnOff = true;
        m_sfxOnOff = true;
        m_bgmVolume = 0.5f;
        m_sfxVolume = 1f;
        // This writes the defaults so that the next LoadSettings reads them. The sources that
        // already exist are not touched.
        SaveSettings();
    }
    
    /// <summary>
    /// PlayerPref에 현재 Audio 수치를 저장해줍니다.
    /// </summary>
    private static void SaveSettings()
    {
        PlayerPrefs.SetInt("BGM_A", m_bgmOnOff == true ? 1 : 0);
        PlayerPrefs.SetInt("SFX_A", m_sfxOnOff == true ? 1 : 0);
        PlayerPrefs.SetFloat("BGM_V", m_bgmVolume);
        PlayerPrefs.SetFloat("SFX_V", m_sfxVolume);
    }

    /// <summary>
    /// PlayerPref에 있는 정보를 불러와 현재 Audio 수치에 대입해줍니다.
    /// </summary>
    private static void LoadSettings()
    {
        // With nothing saved, GetInt and GetFloat return 0. That means both channels are off and
        // both volumes are 0 until InitDefaultSettings has run.
        m_bgmOnOff = System.Convert.ToBoolean(PlayerPrefs.GetInt("BGM_A"));
        m_sfxOnOff = System.Convert.ToBoolean(PlayerPrefs.GetInt("SFX_A"));
        m_bgmVolume = PlayerPrefs.GetFloat("BGM_V");
        m_sfxVolume = PlayerPrefs.GetFloat("SFX_V");
    }
    
    /// <summary>
    /// Json에 있는 Audio 데이터를 시작할 때 불러오는 메소드입니다.
    ///
    /// 실제 Audio 파일은 Bgm은 Audios/Bgm에있고 SFX는 Audios/SFX에 있습니다. 
    /// </summary>
    private static void LoadAudio()
    {
        TextAsset jsonDataFile = Resources.Load("GameDatas/AudioData") as TextAsset;
        if (jsonDataFile == null)
        {
            // If the data file is missing, both dictionaries stay empty, and every later PlayBgm
            // or PlaySfx lookup throws KeyNotFoundException.
            return;
        }
        
        List<AudioDataEditor> audioDataList = 
            JsonConvert.DeserializeObject<List<AudioDataEditor>>(jsonDataFile.text);
        
        for (int i = 0; i < audioDataList.Count; i++)
        {
            if (audioDataList[i].m_audioType == AUDIO_TYPE.Bgm)
            {
                AudioClip audioClip = Resources.Load("Audios/BGM/" + audioDataList[i].m_resourceName) as AudioClip;
                // Add throws on a duplicate m_audioName, so each name may appear only once per
                // type. A clip that fails to load is stored as null.
                m_bgmClipDict.Add(audioDataList[i].m_audioName, audioClip);
            }
            else if (audioDataList[i].m_audioType == AUDIO_TYPE.Sfx)
            {
                AudioClip audioClip = Resources.Load("Audios/SFX/" + audioDataList[i].m_resourceName) as AudioClip;
                m_sfxClipDict.Add(audioDataList[i].m_audioName, audioClip);
            }
        }
    }

    /// <summary>
    /// Bgm 활성화향부를 관리해주는 메소드
    /// flag == true : Bgm On
    /// flag == false : Bgm Off
    /// </summary>
    /// <param name="flag"></param>
    public static void IsBgmActive(bool flag)
    {
        m_bgmOnOff = flag;
        // Pause and UnPause keep the playback position of both sources.
        if (flag == false)
        {
            m_bgm1AudioSource.Pause();
            m_bgm2AudioSource.Pause();
        }
        else
        {
            m_bgm1AudioSource.UnPause();
            m_bgm2AudioSource.UnPause();
        }
        SaveSettings();
    }

    /// <summary>
    /// Sfx 활성화향부를 관리해주는 메소드
    /// flag == true : Sfx On
    /// flag == false : Sfx Off
    /// </summary>
    /// <param name="flag"></param>
    public static void IsSfxActive(bool flag)
    {
        m_sfxOnOff = flag;
        SaveSettings();
    }
    
    /// <summary>
    /// Bgm 재생 시 호출해주는 메소드
    /// Bgm Fade 교체효과도 함께 관리해줍니다.
    /// </summary>
    /// <param name="bgm">재생시킬 Bgm</param>
    /// <param name="fadeChange">Bgm 교체 시 천천히 교체해줄지에 대한 여부</param>
    public static void PlayBgm(AUDIO_NAME bgm, bool fadeChange = false)
    {
        // The request is dropped, not stored. Turning BGM back on resumes whatever clip was
        // already on the sources.
        if (m_bgmOnOff == false)
        {
            return;
        }

        if (fadeChange == true)
        {
            // A static class cannot start coroutines itself, so it goes through GameSystem.
            GameSystem.RunStaticClassCoroutine(FadeBgmRoutine(bgm));
        }
        else
        {
            AudioSource audioSource = null;
            // States 0 and 1 both use source 1. Playing without a fade never changes m_bgmSource,
            // so a later fade from state 0 still switches source 1 without fading.
            if (m_bgmSource == 0)
            {
                audioSource = m_bgm1AudioSource;
            }
            else if (m_bgmSource == 1)
            {
                audioSource = m_bgm1AudioSource;
            }
            else if (m_bgmSource == 2)
            {
                audioSource = m_bgm2AudioSource;
            }
            
            audioSource.clip = m_bgmClipDict[bgm];
            audioSource.Play();
        }
    }

    /// <summary>
    /// Sfx 재생 시 호출해주는 메소드
    /// pitch는 Sfx의 배속을 조정할 수 있습니다.
    /// Default 값은 1입니다.
    /// pitch 1보다 작으면 느려지고
    /// pitch 1보다 크면 빨라집니다.
    /// </summary>
    /// <param name="sfx">재생시킬 Sfx</param>
    /// <param name="pitch">Sfx의 재생속도(Default 값 : 1)</param>
    public static void PlaySfx(AUDIO_NAME sfx, float pitch = 1f)
    {
        if (m_sfxOnOff)
        {
            m_sfxAudioSource.pitch = pitch;
            // Pitch is set on the one shared SFX source, so it also applies to one-shots that are
            // still playing from it.
            m_sfxAudioSource.PlayOneShot(m_sfxClipDict[sfx], m_sfxVolume);
        }
    }

    /// <summary>
    /// Bgm Fade 효과를 실행해주는 코루틴
    /// </summary>
    /// <param name="bgm">재생시킬 Bgm</param>
    /// <returns></returns>
    private static IEnumerator FadeBgmRoutine(AUDIO_NAME bgm)
    {
        if (m_bgmSource == 0)
        {
            // The first fade has no previous track, so it plays on source 1 right away without
            // fading in.
            m_bgmSource = 1;
            m_bgm1AudioSource.clip = m_bgmClipDict[bgm];
            m_bgm1AudioSource.Play();
        }
        else
        {
            AudioSource previousSource = null;
            AudioSource targetSource = null;

            if (m_bgmSource == 1)
            {
                previousSource = m_bgm1AudioSource;
                targetSource = m_bgm2AudioSource;
                // The state flips before fading starts, so a call made during a fade picks the
                // other source as its target.
                m_bgmSource = 2;
            }
            else if (m_bgmSource == 2)
            {
                previousSource = m_bgm2AudioSource;
                targetSource = m_bgm1AudioSource;
                m_bgmSource = 1;
            }

            targetSource.clip = m_bgmClipDict[bgm];
            targetSource.volume = 0f;
            targetSource.Play();

            while (true)
            {
                // This is the per-frame step that makes the fade take m_bgmFadeTime seconds. For
                // example, volume 0.5 over 2 s at 60 fps gives about 0.0042 per frame, which is
                // about 120 frames.
                float amount = Time.deltaTime * m_bgmVolume / m_bgmFadeTime;
                previousSource.volume -= amount;
                targetSource.volume += amount;
                
                // If m_bgmVolume is 0, this is already true on the first frame and the loop ends
                // at once.
                if (targetSource.volume >= m_bgmVolume)
                {
                    // Clearing the clip silences the old source, so only the target keeps playing.
                    previousSource.clip = null;
                    targetSource.volume = m_bgmVolume;
                    break;
                }

                yield return null;
            }
        }
    }
}
