/*
 * Plays named groups of audio clips through one persistent instance reached by Instance. Each
 * ordinary group gets its own AudioSource on first use and plays a random clip at a random pitch
 * and volume. All groups whose name contains "driver_" share one source and obey a cooldown of
 * driverMute seconds from the last line's start unless forced. The chosen clip waits in a shared
 * field until PlayClip reads it, at once or after a delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

public class SoundManager : MonoBehaviour {

	[Header("AudioMixer")]
	public AudioMixer mixer;
	public AudioMixerSnapshot snapshotDefault;
	AudioMixerSnapshot snapshotPrev;

	[SerializeField]
	AudioSource driverSource;

	[SerializeField]
	[Header("SoundGroups")]
	SoundGroup[] SoundGroupsList;


	static SoundManager _instance;
	public static SoundManager Instance{
		get{ return _instance; }
	}

	Dictionary<string, SoundGroup> soundGroups = new Dictionary<string, SoundGroup>();


	AudioClip _clip;
	AudioClip _clipD;
	int nextClipCount = 0;

	void Awake(){
		// This is the singleton pattern
		if(_instance == null){
			_instance = this;
			initDictionary();
			DontDestroyOnLoad(gameObject);
		}else{
			// A later instance leaves Instance and the dictionary with the first one and skips
			// setting snapshotPrev.
			return;
		}
		snapshotPrev = snapshotDefault;
	}
	public float driverMute = 3f;
	public float driverCrossOver = 0.5f;
	void initDictionary(){
		if(SoundGroupsList!=null){
			foreach (SoundGroup sg in SoundGroupsList) {
				if(sg!=null){
					string id = sg.name;
					// When two groups share a name, the first in the list wins and later ones are
					// ignored.
					if(!soundGroups.ContainsKey(id)){
						soundGroups.Add(id,sg);
					}
				}
			}
		}
	}
	SoundGroup lookupGroup(string name){
		SoundGroup sg;
		// Returns null for a name that was never registered; PlaySoundGroup reads sg.name right
		// away, so callers must pass a registered name.
		soundGroups.TryGetValue(name,out sg);
		return sg;
	}

	bool driverForceSpeak = false;
	bool setEffect = false;

	public void PlaySoundGroup(string name , int track=-1, float delay=-1, bool _driverForceSpeak=false){
		SoundGroup sg = lookupGroup(name);
		if(sg.name.Contains("driver_")){
			if(driverSource==null){
				// The single driver source takes its mixer group from whichever driver group is
				// played first.
				driverSource = gameObject.AddComponent<AudioSource>();
				driverSource.dopplerLevel = 0;
				driverSource.rolloffMode = AudioRolloffMode.Linear;
				driverSource.minDistance = 20;
				driverSource.maxDistance = 150;
				driverSource.playOnAwake = false;
				driverSource.spatialBlend = 0;
				driverSource.outputAudioMixerGroup = sg.mixerGroup;
			}
			driverSource.pitch = 1.1f;
			driverSource.volume = Random.Range (0.85f, 1f);
			if(_driverForceSpeak){
				driverForceSpeak = true;	
			}
			// An explicit track is used as a direct index and must be below clips.Length;
			// otherwise Random.Range with int bounds excludes the upper one, so four clips give 0
			// to 3.
			if(track>-1){
				_clipD = sg.clips[track];
			}else{
				_clipD = sg.clips[Random.Range(0,sg.clips.Length)];
			}
		}else{
			if (sg.soundGroupSource == null) {
				sg.soundGroupSource = gameObject.AddComponent<AudioSource> ();
				sg.soundGroupSource.dopplerLevel = 0;
				sg.soundGroupSource.rolloffMode = AudioRolloffMode.Linear;
				sg.soundGroupSource.minDistance = 20;
				sg.soundGroupSource.maxDistance = 150;
				sg.soundGroupSource.playOnAwake = false;
				sg.soundGroupSource.spatialBlend = 0;
				sg.soundGroupSource.outputAudioMixerGroup = sg.mixerGroup;
			}
			sg.soundGroupSource.pitch = Random.Range (sg.pitch.x, sg.pitch.y);
			sg.soundGroupSource.volume = Random.Range (sg.vol.x, sg.vol.y);
			_clip = sg.clips [Random.Range (0, sg.clips.Length)];
		}
		// A delayed play puts back the clip drawn here when it fires, since later calls draw
		// their own in the meantime.
		if (delay > 0) {
			StartCoroutine(DelaySound(sg, delay));
		} else {
			PlayClip(sg);
		}
	}

	IEnumerator DelaySound(SoundGroup sg, float d) {
		AudioClip clip = _clip, clipD = _clipD;
		yield return new WaitForSeconds(d);
		_clip = clip;
		_clipD = clipD;
		PlayClip(sg);
	}
	IEnumerator NextClip (AudioClip c) {
		nextClipCount++;
		while(driverSource.isPlaying){
			yield return null;
		}
		driverSource.clip = c;
		driverSource.Play();
		nextClipCount--;
	}
	void PlayClip (SoundGroup sg) {
		if(sg.name.Contains("driver_")){
			// With driverMute 3 and the last line started at 10 s, a new line is dropped until
			// after 13 s unless forced; a dropped request is not queued.
			if(isDriverMuteOver() || driverForceSpeak){
				if(!driverSource.isPlaying){
					PlayDriverClip();
				}else{
					// A line that is still playing is faded out before the new one starts rather
					// than being cut; a fade already running is replaced, not doubled.
					if (driverFade != null) {
						StopCoroutine (driverFade);
					}
					driverFade = StartCoroutine (DelayPlayDriverClip());
				}
			}
		}else{
			sg.soundGroupSource.clip = _clip;
			sg.soundGroupSource.Play();
		}
	}
	float _timer;
	Coroutine driverFade;
	void PlayDriverClip () {
		driverSource.clip = _clipD;
		BusDriver3D.Instance.DriverSpeak(driverSource.clip.length);

		driverSource.Play();
		// The force flag is cleared only when a line actually starts, so a forced request survives
		// the fade-out.
		driverForceSpeak = false;
		// Stamping the start time begins the driverMute cooldown that isDriverMuteOver checks.
		_timer = Time.time;
	}
	IEnumerator DelayPlayDriverClip () {
		// Volume falls by one per second of frame time, so a line at 0.9 fades in about 0.9 s; the
		// next line then plays at volume 1 rather than a random level.
		while (driverSource.volume > 0) {
			driverSource.volume -= Time.deltaTime;
			yield return null;
		}
		driverSource.Stop();
		driverSource.volume = 1f;
		PlayDriverClip ();
	}

	public void SnapShotTrans(AudioMixerSnapshot snapshot, float transTime){
		snapshot.TransitionTo(transTime);
	}

	bool isDriverMuteOver(){
		if(_timer+driverMute < Time.time){
			Logger.Log (_timer.ToString()+"/"+Time.deltaTime.ToString());
			return true;
		}
		return false;
	}
}
