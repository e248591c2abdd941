/*
 * Sound effects play through the one AudioSource set on the singleton; PlaySingleEff defaults the
 * volume to 1 and hands on to playEff, which loads the clip again on every call.
 */
using UnityEngine;
using DesignPattern;

public class MGSound : Singleton<MGSound>
{
    public AudioSource _audioSource;

    public void PlaySingleEff(string name, float volume = 1f)
    {
        playEff(name, volume);
    }

    /// <summary>
    /// Plays the effect Resources "Sound/name" once.
    /// </summary>
    public void playEff(string name, float volume)
    {
        _audioSource.PlayOneShot(Resources.Load<AudioClip>("Sound/" + name), volume);
    }
}
