/*
 * Plays looping menu music outside the game scene and shuffled battle tracks inside it, plus
 * button clicks. The music and effects options are checked on every frame.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    public AudioClip MainMenu;
    public AudioClip Buttons;

    public AudioClip[] Battle;

    bool alreadyGame;
    public static MusicManager Instance;

    AudioSource MusicSource;
    AudioSource EffectSource;

    void Awake()
    {
        // The last instance to wake becomes Instance, and its object survives scene loads.
        Instance = this;
        DontDestroyOnLoad(gameObject);
        MusicSource = gameObject.AddComponent<AudioSource>();
        MusicSource.clip = MainMenu;
        MusicSource.loop = true;
        MusicSource.Play();

        EffectSource = gameObject.AddComponent<AudioSource>();
        EffectSource.loop = false;
        EffectSource.playOnAwake = false;
    }

    public void PlayClick()
    {
        if (Options.Instance.Effects)
        {
            EffectSource.PlayOneShot(Buttons);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // While music is off, it is stopped on every frame. Once music is turned back on, the
        // branches below restart it because nothing is playing.
        if (!Options.Instance.Music)
        {
            MusicSource.Stop();
            return;
        }

        if (Application.loadedLevelName == "game" )
        {
            if (!alreadyGame)
            {
                MusicSource.Stop();
                MusicSource.loop = false;
                MusicSource.clip = GetRandomClip();
                MusicSource.Play();
                alreadyGame = true;
            }
            if (!MusicSource.isPlaying)
            {
                MusicSource.clip = GetRandomClip();
                MusicSource.Play();
            }
        }
        else
        {
            // alreadyGame marks a battle track as current, so leaving the game scene swaps back to
            // the menu loop even while a track is still playing.
            if (!MusicSource.isPlaying || alreadyGame)
            {
                MusicSource.Stop();
                MusicSource.loop = true;
                MusicSource.clip = MainMenu;
                MusicSource.Play();
                alreadyGame = false;
            }
        }
    }

    AudioClip GetRandomClip()
    {
        // The int overload of Random.Range excludes the max, so the index falls between 0 and
        // Length-1.
        return Battle[Random.Range(0, Battle.Length)];
    }
}
