/*
 * Wobbles an AudioSource's volume and pitch: over duration seconds it blends from the current
 * values toward randomly drawn targets, then holds for a random wait before drawing new targets.
 * The source is taken from go when set, else from this object, and one must be present.
 */
using UnityEngine;

public class SoundTremoloRandom : MonoBehaviour {


	public GameObject go;

	[SerializeField]
	float volumeMax = 0f, volumeMin = 0f;
	[SerializeField]
	float pitchMax = 0f, pitchMin = 0f;
	[SerializeField]
	float waitMin = 0f, waitMax = 0f;
	[SerializeField]
	float duration = 0f;
	AudioSource source;

	float counter = 0f;
	float randWaitingTime;
	float randVolumeValue;
    float randPitchValue;
    float startVolumeValue;
    float startPitchValue;

    float t = 0f;
	void Awake(){
		if (go != null) {
			source = go.GetComponent<AudioSource>();
		} else {
			source = gameObject.GetComponent<AudioSource>();
		}
		randWaitingTime = Random.Range(waitMin,waitMax);
        startVolumeValue = source.volume;
        startPitchValue  = source.pitch;
        randVolumeValue = Random.Range(volumeMin, volumeMax);
        randPitchValue  = Random.Range(pitchMin, pitchMax);

    }
	void Update () {
        if (t >= 1)
        {
            if (counter >= randWaitingTime)
            {
                // Start values are reread from the source because the last blended frame uses t
                // just below 1, so the source ends slightly short of its target.
                startVolumeValue = source.volume;
                startPitchValue  = source.pitch;
                randVolumeValue = Random.Range(volumeMin, volumeMax);
                randPitchValue  = Random.Range(pitchMin, pitchMax);
                randWaitingTime = Random.Range(waitMin, waitMax);
                counter = 0;
                t = 0;
            }
            else
            {
                counter += Time.deltaTime;
            }
        }
        else
        {
            source.volume = Mathf.Lerp(startVolumeValue, randVolumeValue, t);
            source.pitch  = Mathf.Lerp(startPitchValue, randPitchValue, t);
            if (t < 1)
            {
                // With duration 2 at 60 frames per second, t rises by about 0.0083 a frame and the
                // blend takes about 120 frames.
                t += Time.deltaTime / duration;
            }
        }

    }
}
