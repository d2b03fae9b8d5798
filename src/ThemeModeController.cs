/*
 * Loads and caches tile and background sprites for the current square and hex skins from
 * Resources, keeps day or night mode and the chosen skin indexes in PlayerPrefs, and paints tiles,
 * tile backgrounds and the camera background to match. Start must run first: it reads the shared
 * GameData, fills the extra palettes when skin changing is on, counts the skins present and builds
 * the sprite caches through InitCurrentSkin. The static setters then write PlayerPrefs and rebuild
 * the caches, and SetTileDesign and SetTileBgrDesign pick from whichever cache matches
 * gameData.isHex. All state is static, so one instance serves every scene.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThemeModeController : MonoBehaviour {

	static string keyIsDayMode = "key_is_day_mode";

	static string keySkinIndex = "key_skin_index";
    
    static string keySkinIndexHex = "key_skin_index_hex";

    const string folderNameHex = "Skin Shape/Hex/";
    const string folderName = "Skin Shape/1010/";
    /// <summary>
    /// These count consecutive skins found in Start, at most 10 each; a stored index beyond them
    /// falls back to 0.
    /// </summary>
    static int nSkinSquare = 0;
    static int nSkinHex = 0;

    public static SkinData currentSkin;

    /// <summary>
    /// Assigned in Start, so methods that read isHex without a null check need Start to have run.
    /// </summary>
    static GameData gameData;

	void Start () {
        gameData = GameData.GetSharedGamedata();

	    // Without CHANGE_SKIN, all three palettes keep their single white entry.
	    if (VersionConfig.CHANGE_SKIN) {
            tileColors = new Color[]
            {
                Utilities.hexToColor("29d5b1"),
                Utilities.hexToColor("48bee1"),
                Utilities.hexToColor("e36459"),
                Utilities.hexToColor("92dc61"),
                Utilities.hexToColor("ee6983"),
                Utilities.hexToColor("44cb89"),
                Utilities.hexToColor("f49554"),
                Utilities.hexToColor("ffc651"),
                Utilities.hexToColor("7b8ed2")
            };

		    tileColorsDCNight = new Color[]
		    {
		    	Utilities.hexToColor("94C5F1"),
		    	Utilities.hexToColor("2E6FAD"),
		    	Utilities.hexToColor("FFFFFF")
		    };
		    tileColorsDCDay = new Color[]
		    {
		    	Utilities.hexToColor("94C5F1"),
		    	Utilities.hexToColor("2E6FAD"),
		    	Utilities.hexToColor("244166")
		    };
        }

	    nSkinSquare = 0;
	    nSkinHex = 0;
	    // Probes 0_0, 1_0 and so on and stops at the first missing sprite, so a gap ends the
	    // count: with skins 0, 1 and 3 present, the count is 2.
	    for (int i = 0; i < 10; i++) {
	    	var path = folderName + i + "_0";
            if (Resources.Load<Sprite>(path) == null)
            {
                break;
            }
	    	nSkinSquare++;
	    }
	    
        for (int i = 0; i < 10; i++)
        {
            var path = folderNameHex + i + "_0";
            if (Resources.Load<Sprite>(path) == null)
            {
                break;
            }
            nSkinHex++;
        }

        InitCurrentSkin();
	}

    // cache sprite
    static Sprite[] listSpriteSquare;
	static Sprite[] listSpriteBgrSquare;

    static Sprite[] listSpriteHex;
	static Sprite[] listSpriteBgrHex;

	public static bool IsDayMode() {
        // ToggleIsDayMode still flips the stored value, but day mode is reported only when skins
        // can change.
        if (!VersionConfig.CHANGE_SKIN) return false;

        return PlayerPrefs.GetInt(keyIsDayMode) == 1;
	}

    public static void ToggleIsDayMode() {
        var iddayMode = PlayerPrefs.GetInt(keyIsDayMode) == 1;
        iddayMode = !iddayMode;

        PlayerPrefs.SetInt(keyIsDayMode, iddayMode ? 1 : 0);
	}

	public static int CurrentSkinIndex() {
        // Double Cross mode and builds without skin changing always use square skin 0. An index
        // past the counted skins, such as 4 when 3 exist, reads as 0, and with no skins counted
        // every index reads as 0.
        if (GameController.gameMode == GameController.GameMode.DoubleCross || !VersionConfig.CHANGE_SKIN)
        {
            return 0;
        }

		var skinIndex = PlayerPrefs.GetInt(keySkinIndex);
		if (skinIndex > nSkinSquare - 1) {
			skinIndex = 0;
		}
		return skinIndex;
	}
    public static int CurrentSkinIndexHex()
    {
        var skinIndex = PlayerPrefs.GetInt(keySkinIndexHex);
        if (skinIndex > nSkinHex - 1)
        {
            skinIndex = 0;
        }
        return skinIndex;
    }

    static int GetCurrentSkinIndex()
    {
        return gameData.isHex ? CurrentSkinIndexHex() : CurrentSkinIndex();
    }
    
	/// <summary>
	/// Wraps around: with 3 skins, index 2 + 1 = 3 is past 2, so 0 is saved.
	/// </summary>
	public static void ToNextSkin() {
		UpdateToSkinIndex(GetCurrentSkinIndex() + 1);
	}

    /// <summary>
    /// Writes the hex or square key depending on gameData.isHex, then rebuilds both caches so tiles
    /// drawn afterwards use the new skin.
    /// </summary>
    public static void UpdateToSkinIndex(int index)
    {
        if (gameData.isHex)
        {
            var val = index;
            if (index > nSkinHex - 1)
            {
                val = 0;
            }
            PlayerPrefs.SetInt(keySkinIndexHex, val);
        } else
        {

            var val = index;
            if (index > nSkinSquare - 1)
            {
                val = 0;
            }
            PlayerPrefs.SetInt(keySkinIndex, val);
        }

        InitCurrentSkin();
    }

    public static void InitCurrentSkin() {

        // Without CHANGE_SKIN the caches are built only once and later calls return early; with it
        // on, they are rebuilt on every call.
        if (listSpriteSquare != null || listSpriteHex != null)
        {
            if (!VersionConfig.CHANGE_SKIN)
                return;
        }
        
        string path = null;

		var skinFolderName = folderName + CurrentSkinIndex();
		var tempListSprite = new List<Sprite>();
		// Loads sprites _0 to _9 and stops at the first missing one, so the cache holds only that
		// leading run.
		for (int i = 0; i < 10; i++) {
			path = skinFolderName + "_" + i;
            var sprite = Resources.Load<Sprite>(path);
            if (sprite == null)
            {
                break;
            }
			tempListSprite.Add(sprite);
		}
		listSpriteSquare = tempListSprite.ToArray();

		// Theme slots may stay null; SetTileBgrDesign then falls back to tinting the first tile
		// sprite.
		listSpriteBgrSquare = new Sprite[2];
		for (int i = 0; i < listSpriteBgrSquare.Length; i++) {
			path = skinFolderName + "_theme_" + i;
			listSpriteBgrSquare[i] = Resources.Load<Sprite>(path);
		}

        skinFolderName = folderNameHex + CurrentSkinIndexHex();
        var tempListSpriteHex = new List<Sprite>();
        for (int i = 0; i < 10; i++)
        {
            path = skinFolderName + "_" + i;
            var sprite = Resources.Load<Sprite>(path);
            if (sprite == null)
            {
                break;
            }
            tempListSpriteHex.Add(sprite);
        }
        listSpriteHex = tempListSpriteHex.ToArray();

        listSpriteBgrHex = new Sprite[2];
        for (int i = 0; i < listSpriteBgrHex.Length; i++)
        {
            path = skinFolderName + "_theme_" + i;
            listSpriteBgrHex[i] = Resources.Load<Sprite>(path);
        }
    }

    /// <summary>
    /// Returns the mode as IsDayMode reports it, which stays false when CHANGE_SKIN is off, even
    /// though the stored value flipped.
    /// </summary>
    public static bool ToogleThemeMode() {
        
        ToggleIsDayMode();
        
		UpdateThemMode();

        return IsDayMode();
    }

	public static void UpdateThemMode() {
		UpdateThemMode(IsDayMode());
	}

	public static void UpdateThemMode(bool isDay) {
		if (isDay) {
			Camera.main.backgroundColor = Color.white;
		} else {
			Camera.main.backgroundColor = Utilities.getColorFromRGB (35, 35, 35);
		}
	}

	public static void SetTileBgrDesign(GameObject tileBgrObj) {
		SetTileBgrDesign(tileBgrObj, IsDayMode());
	}

    public static void SetTileBgrDesign(GameObject tileBgrObj, bool isDay)
    {
        // Selects the theme slot: 1 for day, 0 for night.
        var index = isDay ? 1 : 0;

		var spriteRenderer = tileBgrObj.GetComponent<SpriteRenderer>();

        var listSpriteBgr = listSpriteBgrSquare;
        var listSprite = listSpriteSquare;
        if (gameData.isHex)
        {
            listSpriteBgr = listSpriteBgrHex;
            listSprite = listSpriteHex;
        }
		if (listSpriteBgr[index] != null) {
			spriteRenderer.sprite = listSpriteBgr[index];
            spriteRenderer.color = Color.white;
		} else {
			spriteRenderer.sprite = listSprite[0];
			spriteRenderer.color = GetBgrColor(isDay);
		}   
	}

	public static void SetTileDesign(GameObject tileObj, int shapeIndex) {
		var spriteRenderer = tileObj.GetComponent<SpriteRenderer>();
        var listSprite = listSpriteSquare;
        // When gameData is unset, the square cache and the normal palette are used.
        if (gameData != null && gameData.isHex)
        {
            listSprite = listSpriteHex;
        }

        var tileColors = ThemeModeController.tileColors;
		// Square Double Cross swaps the normal palette for the three-color day or night one.
		if (gameData != null && !gameData.isHex && GameController.gameMode == GameController.GameMode.DoubleCross)
		{
			tileColors = IsDayMode() ? tileColorsDCDay : tileColorsDCNight;
		}
		// A skin sprite for this shape is shown untinted, except in a single-sprite skin at shape
		// 0, which is tinted with tileColors[0]. Otherwise sprite 0 is tinted per shape: a
		// one-sprite skin at shapeIndex 3 shows sprite 0 in tileColors[3].
		if (shapeIndex < listSprite.Length && listSprite[shapeIndex])
		{
			spriteRenderer.sprite = listSprite[shapeIndex];
			spriteRenderer.color = shapeIndex == 0 && listSprite.Length == 1 ? 
										tileColors[shapeIndex] : Color.white;
		} else {
			spriteRenderer.sprite = listSprite[0];
			spriteRenderer.color = tileColors[shapeIndex];
		}
	}

	/// <summary>
	/// This per-shape tint palette, indexed by shapeIndex, is used where a skin lacks a sprite for
	/// a shape; Start replaces it with nine entries when CHANGE_SKIN is on.
	/// </summary>
	public static Color[] tileColors = new Color[] {
			Color.white
	};

	public static Color[] tileColorsDCNight = new Color[] {
			Color.white
	};

	public static Color[] tileColorsDCDay = new Color[] {
			Color.white
	};

	/// <summary>
	/// Gives the tint for the fallback tile background used when a skin has no theme sprite.
	/// </summary>
	public static Color GetBgrColor(bool isDay) {
		if (isDay) {
			return Utilities.hexToColor("#DADADA");
		} else {
			return Utilities.hexToColor("#444444");
		}
	}
	
	void Update () {

	}

	/// <summary>
	/// Keeps this controller across scene loads.
	/// </summary>
	void Awake() {

		DontDestroyOnLoad(this);
	}
}
