/*
 * Central sound hub that survives scene loads: clips are assigned in the inspector, and static
 * accessors find the object named "AudioManager" on first use, then cache it and its two
 * AudioSource components, telling the two apart by playOnAwake. PlaySound gives each clip its own
 * temporary child GameObject, which a coroutine plays and destroys once it stops, so clips can
 * overlap. The wow clip is the exception: a static flag lets only one play at a time. Start
 * applies the sound and music settings from GameData and picks which clip drop refers to.
 */
using System.Collections;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
	private static AudioManager sharedInstance;
	private static AudioSource sharedAudioSouce;
	private static AudioSource sharedAudioSouceBirdSing;
    private static AudioSource sharedAudioSouceBackground;

	public AudioSource audioSource;
    public AudioSource audioBirdSing;

	public AudioClip musicBackground;
	
	public AudioClip[] collapseLevel1_1;
	public AudioClip[] collapseLevel2_1;
	public AudioClip[] collapseLevel3_1;
	
	public AudioClip[] collapseLevel1_2;
    public AudioClip[] collapseLevel2_2;
    public AudioClip[] collapseLevel3_2;

	public AudioClip[] woodFallen;
	public AudioClip[] birdSings;

	public AudioClip wow;
	public AudioClip yay;
	public AudioClip bombExploded;
	public AudioClip outOfMove;
	public AudioClip outOfMove2;
	
	public AudioClip buttonClicked;
	public AudioClip fingerMove;
	public AudioClip drop;
	public AudioClip dropDefault;
	public AudioClip dropWood;
	public AudioClip returned;
	public AudioClip newBlocks;
	public AudioClip gameOver;
	public AudioClip bombOpen;
	public AudioClip newMagicHat;
	public AudioClip bombCancel;
	public AudioClip clockCountDown;
	
	public AudioClip iceAppear;
	public AudioClip iceBroken;
	public AudioClip iceClearedAll;
	
	public AudioClip useMagicHat;
	public AudioClip clearAllBoard;
	public AudioClip newBonus;
    
    public AudioClip happyWin;
    public AudioClip bigBonus;

    public AudioClip touch;
    public AudioClip decide;

    public AudioClip getCoins;
    public AudioClip aha;
    public AudioClip amazing;
    public AudioClip awesome;
    public AudioClip cool;
    public AudioClip excellent;
    public AudioClip fantastic;
    public AudioClip good;
    public AudioClip great;
    public AudioClip woww;
    public AudioClip yes;

    private static bool playingWow;

    public static AudioManager Instance()
	{
		if (sharedInstance == null)
		{
			sharedInstance = GameObject.Find("AudioManager").GetComponent<AudioManager>();
		}
		return sharedInstance;
	}
	/// <summary>
	/// Returns the first component on the object with playOnAwake off; if there is none, the cache
	/// stays null and the search repeats on the next call.
	/// </summary>
	public static AudioSource AudioSource()
	{
		if (sharedAudioSouce == null)
		{
			AudioSource[] sources = GameObject.Find("AudioManager").GetComponents<AudioSource>();
			foreach (AudioSource s in sources)
			{
				if (!s.playOnAwake)
				{
					sharedAudioSouce = s;
					break;
				}
			}
		}
		return sharedAudioSouce;
	}
	
	/// <summary>
	/// Mirrors AudioSource(): the first component with playOnAwake on is taken as the background
	/// music source.
	/// </summary>
	public static AudioSource AudioSourceBackground()
	{
		if (sharedAudioSouceBackground == null)
		{
			AudioSource[] sources = GameObject.Find("AudioManager").GetComponents<AudioSource>();
			foreach (AudioSource s in sources)
			{
				if (s.playOnAwake)
				{
					sharedAudioSouceBackground = s;
					break;
				}
			}
		}
		return sharedAudioSouceBackground;
	}

	public static void PlaySound(AudioClip clip)
	{
		// playingWow is raised while a wow clip plays, so wow is skipped then. sharedInstance must
		// already be set through Instance().
		if (clip == sharedInstance.wow && playingWow)
			return;
		if (!GameData.GetSharedGamedata().isSoundOff && clip != null)
		{
			sharedInstance.CallPlayAndDestroySource(clip);
		}
	}

	private void CallPlayAndDestroySource(AudioClip clip)
	{
		StartCoroutine(PlayAndDestroySource(clip));
	}

	/// <summary>
	/// The loop checks once per frame, so the source is destroyed within a frame of the clip ending
	/// or being stopped, and playingWow drops back so the next wow can play.
	/// </summary>
	private IEnumerator PlayAndDestroySource(AudioClip clip)
	{
		AudioSource ads = new GameObject().AddComponent<AudioSource>();
		ads.transform.SetParent(transform);
		ads.name = clip.name + "_AudioSource";
		ads.clip = clip;
        ads.Play();
		if (clip == wow) playingWow = true;
		while (ads.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
		if (clip == wow) playingWow = false;
		Destroy(ads.gameObject);
	}

	// Use this for initialization
	void Start()
	{
		// Instance() runs first because UpdateMusic and PlaySound read sharedInstance directly and
		// would fail while it is unset.
		Instance();
		UpdateSound();
		UpdateMusic();
		// The inspector value of drop is always replaced here: by dropDefault, or by dropWood when
		// the WOOD_FALL flag is set.
		drop = dropDefault;
		if (VersionConfig.WOOD_FALL)
		{
			drop = dropWood;
		}
	}

	void PlayBirdSings()
	{
		// Random.Range on ints excludes its upper bound, so 1..99 is drawn and 1 to 9 (about 9%)
		// play birdSings[0]; otherwise one of the other clips plays, index 1 up to Length-1.
		if (UnityEngine.Random.Range(1, 100) < 10)
		{
			audioBirdSing.PlayOneShot(birdSings[0]);
		} else
		{
			audioBirdSing.PlayOneShot(birdSings[UnityEngine.Random.Range(1, birdSings.Length)]);
		}
		
	}

	public static void UpdateSound()
	{
		GameData gameData = GameData.GetSharedGamedata();
		AudioSource().enabled = AudioSource().enabled = !gameData.isSoundOff;
	}
	public static void UpdateMusic()
	{
		GameData gameData = GameData.GetSharedGamedata();
      	// The music setting switches both the background source and the bird-song source, so both
      	// fall silent together when music is off.
      	AudioSourceBackground().enabled = sharedInstance.audioBirdSing.enabled = !gameData.isMusicOff;
	}

	void Awake()
	{
		DontDestroyOnLoad(this);
	}
	// Update is called once per frame
	void Update()
	{

	}
}
