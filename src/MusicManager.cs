/*
 * Plays looping music through one AudioSource that it adds in Awake and routes to a mixer group.
 * SetSpeed only stores the pitch until the game-scene-activated event fires; after that it applies
 * the pitch at once. SetLerpSpeed glides the pitch instead. ChangeMusic cross-fades to a new clip
 * and first stops any fade still running, so two fades never fight over the volume.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;

public class MusicManager : MonoBehaviour
{
    /// <summary>
    /// Awake uses this as the start position. SetTime copies the current playback position into it.
    /// </summary>
    float time;

    private static MusicManager instance;
    public static MusicManager Instance
    {
        get { return instance; }
    }

    AudioSource aS;
    public AudioClip nextSong;

    [SerializeField]
    float fadeTime=2f;

    [SerializeField]
    AudioMixerGroup mixerGroup;

    Coroutine currentCorutine;
    float tempPitch;
    float vol=1f;
    /// <summary>
    /// This stays true until GameSceneActivated fires. While it is true, SetSpeed only records the
    /// pitch in tempPitch.
    /// </summary>
    bool firstRun=true;

    void Awake()
    {
        instance=this;
        aS=gameObject.AddComponent<AudioSource>();
        aS.volume=1;
        aS.outputAudioMixerGroup=mixerGroup;
        aS.bypassReverbZones=true;
        aS.loop=true;
        aS.time=time;
    }

    void Start()
    {
        aS.Play();
    }

    void OnEnable()
    {
        // The handler is removed in OnDisable, so the static event does not keep calling a
        // disabled manager.
        Loading.GameSceneActivated+=SetTempPitch;
    }

    void OnDisable()
    {
        Loading.GameSceneActivated-=SetTempPitch;
    }

    public void SetTime()
    {
        time=aS.time;
    }

    void SetTempPitch()
    {
        firstRun=false;
        aS.pitch=tempPitch;
    }

    public void SetSpeed(float f)
    {
        tempPitch=f;
        if (!firstRun)
        {
            aS.pitch=f;
        }
    }

    public void SetLerpSpeed(float targetPitch)
    {
        float delta=0;
        float startPitch=aS.pitch;
        // One step a frame, so the pitch glides to targetPitch over two seconds of game time and
        // waits while the game is paused.
        StartCoroutine(LerpPitch());
        IEnumerator LerpPitch()
        {
            while (delta<=1)
            {
                aS.pitch=Mathf.Lerp(startPitch, targetPitch, delta);
                delta+=Time.deltaTime*0.5f;
                yield return null;
            }
        }
    }

    public void ChangeMusic(AudioClip music, float pitch=1)
    {

        if (currentCorutine!=null)
        {
            StopCoroutine(currentCorutine);
        }
        currentCorutine=StartCoroutine(CrossFade(music, pitch));
    }

    /// <summary>
    /// Fades out for half of fadeTime, swaps in the new clip the first time the volume hits 0, then
    /// fades in for the other half.
    /// </summary>
    IEnumerator CrossFade(AudioClip song, float pitch)
    {
        float count=0;
        bool swapped=false;
        while (count<fadeTime)
        {
            if (aS.volume==0 && !swapped)
            {
                aS.clip=song;
                aS.pitch=pitch;
                aS.Play();
                swapped=true;
            }

            // With fadeTime 2, each half lasts one second and the volume moves by deltaTime each
            // frame. Starting from 1, it reaches 0 near the midpoint. AudioSource clamps volume to
            // the 0 to 1 range, so further decrements stay at 0.
            if (count<fadeTime/2)
            {
                //Fade out
                aS.volume-=Time.deltaTime/(fadeTime/2);
            }
            else
            {
                //Fade in
                aS.volume+=Time.deltaTime/(fadeTime/2);
            }

            count+=Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Fades out over fadeTime, but only if a clip is set. Then it restarts from volume 0 with the
    /// new clip and fades in to vol. With fadeTime 2 and vol 1, each second changes the volume by
    /// 0.5, so each leg takes about two seconds.
    /// </summary>
    IEnumerator NextMusicFade(AudioClip song, float pitch=1)
    {
        vol=1;
        if (aS.clip!=null)
        {
            while (aS.volume>0)
            {
                aS.volume-=vol*Time.deltaTime/fadeTime;
                yield return null;
            }
        }
        //reset
        aS.Stop();
        aS.volume=0;
        aS.clip=song;
        aS.Play();
        aS.pitch=pitch;

        while (aS.volume<vol)
        {
            aS.volume+=vol*Time.deltaTime/fadeTime;
            yield return null;
        }
    }
}
