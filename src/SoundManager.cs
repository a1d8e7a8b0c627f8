/*
 * Plays the game's music and sound effects through three AudioSources on its own GameObject, kept
 * as a single instance across scenes. Awake takes the sources in component order as music, effects
 * and zombie voices, and mutes the latter two from GameManager's saved sound setting, so
 * GameManager's Awake must have run first. Music starts only when the saved bgm setting allows it,
 * and the two toggle methods flip those settings in gameData, which GameDataSave later writes.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public AudioClip bgmBoss;
    public AudioClip bgmPlay;
    public AudioClip bgmUI;
    public AudioClip bgmUIFail;

    public AudioClip dieSound;
    public AudioClip hitSound;
    public AudioClip bombSound;
    public AudioClip meatSound;
    public AudioClip heartSound;
    public AudioClip buttonSound;
    public AudioClip popupSound;
    public AudioClip buySound;
    public AudioClip itemSound;
    public AudioClip coinSound;

    public AudioClip[] zombieVoices;

    private AudioSource[] audioSources;
    public AudioSource bgmSource;
    public AudioSource effectSource;
    public AudioSource zombiefxSource;

    private GameManager gameManager;

    // 좀비 소리 재생 여부
    public bool zombieVoiceOn;

    private static SoundManager instance;
    public static SoundManager Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        this.gameManager = GameManager.Instance;

        this.zombieVoiceOn = false;

        // GetComponents returns the sources in their order on the object, and at least three are
        // needed.
        this.audioSources = GetComponents<AudioSource>();
        this.bgmSource = this.audioSources[0];
        this.effectSource = this.audioSources[1];
        this.zombiefxSource = this.audioSources[2];

        this.bgmSource.volume = 0.5f;
        this.effectSource.volume = 0.5f;
        this.zombiefxSource.volume = 0.3f;

        // Load 사운드 효과 On/Off
        if (gameManager.gameData.sound)
        {
            this.effectSource.mute = false;
            this.zombiefxSource.mute = false;
        }
        else
        {
            this.effectSource.mute = true;
            this.zombiefxSource.mute = true;
        }
    }

    /// <summary>
    /// Does nothing while music is off, so a clip set by the caller stays silent until Music_OnOff
    /// plays it.
    /// </summary>
    public void BgmPlay()
    {
        // Load 사운드 배경음 On
        if (this.gameManager.gameData.bgm)
        {
            this.bgmSource.Play();
        }
    }

    public void BgmPause()
    {
        this.bgmSource.Pause();
    }

    public void BgmStop()
    {
        this.bgmSource.Stop();
    }

    public void ButtonSound()
    {
        this.effectSource.PlayOneShot(this.buttonSound);
    }

    public void PopupSound()
    {
        this.effectSource.PlayOneShot(this.popupSound);
    }

    public void BuySound()
    {
        this.effectSource.PlayOneShot(this.buySound);
    }

    public void ItemSound()
    {
        this.effectSource.PlayOneShot(this.itemSound);
    }

    public void CoinSound()
    {
        this.effectSource.PlayOneShot(this.coinSound);
    }

    public void ZombieVoiceSound()
    {
        StartCoroutine(this.ZombieVoiceSoundDelay());
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so one of the first six clips plays, then
    /// the next after 1.5 to 3.3 seconds; the flag is read only between waits, and each
    /// ZombieVoiceSound call starts another loop.
    /// </summary>
    private System.Collections.IEnumerator ZombieVoiceSoundDelay()
    {
        while (zombieVoiceOn)
        {
            this.zombiefxSource.PlayOneShot(zombieVoices[Random.Range(0, 6)]);
            yield return new WaitForSeconds(Random.Range(1.5f, 3.3f));
        }
    }

    /// <summary>
    /// Flips the saved setting and mutes or unmutes both the effect and zombie sources; music is
    /// untouched.
    /// </summary>
    public void Sound_OnOff()
    {
        this.gameManager.gameData.sound = !this.gameManager.gameData.sound;

        if (this.gameManager.gameData.sound)
        {
            this.effectSource.mute = false;
            this.zombiefxSource.mute = false;
        }
        else
        {
            this.effectSource.mute = true;
            this.zombiefxSource.mute = true;
        }
    }

    /// <summary>
    /// Pause rather than Stop keeps the playback position, so turning music back on resumes where
    /// it left off.
    /// </summary>
    public void Music_OnOff()
    {
        this.gameManager.gameData.bgm = !this.gameManager.gameData.bgm;

        if (this.gameManager.gameData.bgm)
        {
            this.bgmSource.Play();
        }
        else
        {
            this.bgmSource.Pause();
        }
    }
}
