/*
 * Holds an array of audio clips set in the inspector and does nothing else.
 */
using UnityEngine;

public class SoundHolder : MonoBehaviour
{
    public AudioClip[] AudioClips;
}
