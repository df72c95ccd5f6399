using UnityEngine;

public class Music : MonoBehaviour
{
    public enum Type { MainMusic }

    public static Music instance;

    public AudioSource audioSource;
    /// <summary>
    /// Looping clips indexed by Type.
    /// </summary>
    public AudioClip[] musicClips;

    private Type type;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Remembers the type even when music is off, so turning it on starts the right clip.
    /// </summary>
    public void Play(Type type)
    {
        this.type = type;
        AudioClip clip = musicClips[(int)type];
        if (!IsEnabled() || (audioSource.isPlaying && audioSource.clip == clip)) return;

        audioSource.clip = clip;
        audioSource.loop = true;
        audioSource.Play();
    }

    public bool IsEnabled()
    {
        return PlayerPrefs.GetInt("music_enabled", 1) == 1;
    }

    public void SetEnabled(bool enabled, bool updateMusic)
    {
        PlayerPrefs.SetInt("music_enabled", enabled ? 1 : 0);
        if (!updateMusic) return;

        if (enabled)
            Play(type);
        else
            audioSource.Stop();
    }
}
