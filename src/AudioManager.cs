/*
 * Plays the game's sound effects through one shared singleton instance. Check, chips and deal
 * sounds go through PlayOneShot on the AudioSource attached to this GameObject, so they can
 * overlap. The other six sounds each get their own child AudioSource, created on first use, and
 * replaying one stops and restarts it. Every play request is gated by isSoundOn, which Start loads
 * from the "sound" preference. Start must run before the first check, chips or deal sound, because
 * that is when audioSource is fetched.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first AudioManager to wake; callers reach the manager through this field.
    /// </summary>
    public static AudioManager instance;
    private AudioSource audioSource;
    public AudioClip checkSound;
    public AudioClip chipsSound;
    public AudioClip dealSound;
    public AudioClip cardFlipSound;
    public AudioClip cardDealSound;
    public AudioClip timeCounterSound;
    public AudioClip clapSound;
    public AudioClip allinSound;
    public AudioClip cardShuffleSound;
    private AudioSource cardFlipSource;
    private AudioSource cardDealSource;
    private AudioSource timeCounterSource;
    private AudioSource clapSource;
    private AudioSource allinSource;
    private AudioSource cardShuffleSource;

    public bool isSoundOn = true;	

	private void Awake ()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // A later duplicate removes only this component and leaves its GameObject in place;
            // the first instance stays registered.
            Destroy(this);
        }
    }

	private void Start () 
	{
        audioSource     = GetComponent<AudioSource> ();
        // A missing key reads as 1, so sound is on by default; any stored value other than 1 turns
        // it off.
        int soundValue  = PlayerPrefs.GetInt("sound", 1);

        if (soundValue == 1)
        {
            isSoundOn = true;
        }
        else
        {
            isSoundOn = false;
        }
    }

    public void PlayCheckSound()
    {
        if (!isSoundOn)
        {
            return;
        }
        
        audioSource.PlayOneShot(checkSound);
    }

    public void PlayChipsSound()
    {
        if (!isSoundOn)
        {
            return;
        }

        audioSource.PlayOneShot(chipsSound);
    }

    public void PlayDealSound()
    {
        if (!isSoundOn)
        {
            return;
        }

        audioSource.PlayOneShot(dealSound);
    }

    public void PlayCardFlipSound()
    {
        // Created lazily, so a sound that is never played never gets a child object.
        if (cardFlipSource == null)
        {
            cardFlipSource = CreateAudioSource("CardFlip");
        }
        
        PlayAClip(cardFlipSound, cardFlipSource);
    }

    public void PlayCardDealSound()
    {
        if (cardDealSource == null)
        {
            cardDealSource = CreateAudioSource("CardDeal");
        }
        
        PlayAClip(cardDealSound, cardDealSource);
    }

    public void PlayTimeCountSound()
    {
        if (timeCounterSource == null)
        {
            timeCounterSource = CreateAudioSource("Time Count");
        }

        PlayAClip(timeCounterSound, timeCounterSource);
    }
    
    public void StopTimeCountSound()
    {
        // Precondition: PlayTimeCountSound must have run once, since only it creates
        // timeCounterSource. This stops the sound even when isSoundOn is false.
        timeCounterSource.Stop();
    }

    public void PlayClapSound()
    {
        if (clapSource == null)
        {
            clapSource = CreateAudioSource("Clap");
        }
        
        PlayAClip(clapSound, clapSource);
    }

    public void PlayAllinSound()
    {
        if (allinSource == null)
        {
            allinSource = CreateAudioSource("allin");
        }

        PlayAClip(allinSound, allinSource);
    }

    public void PlayCardShuffleSound()
    {
        if (cardShuffleSource == null)
        {
            cardShuffleSource = CreateAudioSource("CardShuffle");
        }

        PlayAClip(cardShuffleSound, cardShuffleSource);
    }

    /// <summary>
    /// Unlike PlayOneShot, loop is turned off and the source is stopped before the clip is set, so
    /// a repeated request restarts the clip from the beginning instead of layering copies. When
    /// sound is off the source is left untouched.
    /// </summary>
    private void PlayAClip(AudioClip clip, AudioSource source)
    {
        if (!isSoundOn)
        {
            return;
        }

        source.loop     = false;
        source.Stop();
        source.clip     = clip;
        source.Play();
    }

    /// <summary>
    /// The new GameObject is parented to the manager, so it is destroyed along with it. Its name
    /// only labels it in the hierarchy.
    /// </summary>
    private AudioSource CreateAudioSource(string iname)
    {
        GameObject obj      = new GameObject();
        obj.name            = iname;
        obj.transform.SetParent(transform);
        obj.AddComponent(typeof(AudioSource));
        return obj.GetComponent<AudioSource>();
    }
}
