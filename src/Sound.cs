/*
 * Plays one-shot effects through one AudioSource, picking each clip by casting an Others or Button
 * value to an array index, so each clip array must follow its enum's order. Awake publishes the
 * component as the static instance.
 */
using UnityEngine;

public class Sound : MonoBehaviour
{
    public enum Others { BoxCrash, IceCrash, StoneCrash, Unlock, Match3, Thunder, Bomb, CollectStar, NotSwap, Lightning, Complete, Fail }
    public enum Button { Default }

    public static Sound instance;

    public AudioSource audioSource;
    /// <summary>
    /// Clips indexed by Others and by Button.
    /// </summary>
    public AudioClip[] others;
    public AudioClip[] buttons;

    private void Awake()
    {
        instance = this;
    }

    public void Play(Others type)
    {
        PlayClip(others[(int)type]);
    }

    public void PlayButton(Button type = Button.Default)
    {
        PlayClip(buttons[(int)type]);
    }

    private void PlayClip(AudioClip clip)
    {
        if (IsEnabled())
            audioSource.PlayOneShot(clip);
    }

    public bool IsEnabled()
    {
        // A missing key reads as 1, so sound starts enabled.
        return PlayerPrefs.GetInt("sound_enabled", 1) == 1;
    }

    public void SetEnabled(bool enabled)
    {
        PlayerPrefs.SetInt("sound_enabled", enabled ? 1 : 0);
    }
}
