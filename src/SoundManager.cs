/*
 * Forwards play requests to the static OnPlaySound and OnPlayMusic delegates only while the
 * matching BGM toggle is on, and does nothing when no handler is attached. IsPlaying reports
 * whether the first AudioSource found is playing.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class SoundManager : MonoBehaviour
{
	public delegate void PlayMusicDelegate(AudioDef _name);
    public static PlayMusicDelegate OnPlayMusic;
    public delegate void PlaySoundDelegate(AudioDef _name);
    public static PlaySoundDelegate OnPlaySound;

    public static void PlaySound(AudioDef _name){
        if(BGM.soundEffectsOn.Value)
		{
			OnPlaySound?.Invoke(_name);
		}
    }

    public static void PlayMusic(AudioDef _name){
        if(BGM.musicOn.Value)
			OnPlayMusic?.Invoke(_name);
    }

    public static bool IsPlaying()
    {
        // Looks only at the first active AudioSource Unity finds and returns false when there is
        // none.
        return FindObjectOfType<AudioSource>() != null && FindObjectOfType<AudioSource>().isPlaying;
    }
}
