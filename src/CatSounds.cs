/*
 * Plays cat sounds through the AudioSource on its own object, taking a random clip from the meow,
 * satisfied or shocked arrays, or the single bounce clip.
 */
using UnityEngine;

public class CatSounds : MonoBehaviour
{
    [SerializeField] AudioClip[] MeowSounds;
    [SerializeField] AudioClip[] SatisfiedSounds;
    [SerializeField] AudioClip[] ShockedSounds;
    [SerializeField] AudioClip BounceSound;
    AudioSource AudioSource { get; set; }


    void Awake()
    {
        AudioSource = GetComponent<AudioSource>();
    }


    public void PlayBounceSound()
    {
        AudioSource.clip = BounceSound;
        AudioSource.Play();
    }

    public void PlayMeowSound()
    {
        // Needs a non-empty array; integer Random.Range excludes its upper bound, keeping the
        // index in range, and replacing the clip before Play cuts off a sound still playing.
        int index = Random.Range(0, MeowSounds.Length);
        AudioSource.clip = MeowSounds[index];
        AudioSource.Play();
    }

    public void PlaySatisfiedSound()
    {
        int index = Random.Range(0, SatisfiedSounds.Length);
        AudioSource.clip = SatisfiedSounds[index];
        AudioSource.Play();
    }

    public void PlayShockedSound()
    {
        int index = Random.Range(0, ShockedSounds.Length);
        AudioSource.clip = ShockedSounds[index];
        AudioSource.Play();
    }
}
