using System;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// A named set of clips that SoundManager plays through one AudioSource, with a random pitch and
/// volume taken from the given ranges.
/// </summary>
[Serializable]
public class SoundGroup
{
    public string name;
    public AudioClip[] clips;
    public AudioMixerGroup mixerGroup;
    public Vector2 pitch = Vector2.one;
    public Vector2 vol = Vector2.one;

    /// <summary>Created by SoundManager on the first play.</summary>
    [HideInInspector]
    public AudioSource soundGroupSource;
}
