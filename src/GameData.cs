/*
 * Keeps the player's persistent settings and per-mode best scores, with one shared instance built
 * lazily by GetSharedGamedata. That instance comes from SaveLoad.LoadGame, which reads PlayerPrefs
 * through Load or falls back to a save file, and Save writes it back. ToBytes and FromBytes give a
 * fixed binary layout for a subset of the fields. GetBestScore1010 and GetBestScoreHex pick the
 * score field for a game mode from the non-hex and hex fields.
 */
using UnityEngine;
using System.IO;
using System;

[System.Serializable]
public class GameData
{
    //defines the array format
    const int Header = 600673;

	/// <summary>
	/// Loads only on the first call and returns the cached instance afterwards. A default instance
	/// is used only when LoadGame returns null. A corrupt save file makes LoadGame return a fresh
	/// GameData instead, so needLoadFromCloud is not raised in that case.
	/// </summary>
	public static GameData GetSharedGamedata() {
		if (sharedGameData == null) {
			Utilities.Log("GetSharedGamedata");
			sharedGameData = SaveLoad.LoadGame();
			if (sharedGameData == null) {
				Utilities.Log("GetSharedGamedata = null");
				sharedGameData = new GameData();
				if (VersionConfig.SAVE_GAME_DATA == true) {
					Utilities.Log("needLoadFromCloud true");
					GlobalServices.needLoadFromCloud = true;
				}
			}
		}
		return sharedGameData;
	}

	/// <summary>
	/// Replaces the cached instance with defaults without touching PlayerPrefs, so the old stored
	/// values stay until the next Save.
	/// </summary>
	public static void CreateNewGameData() {
		sharedGameData = new GameData();
	}

	/// <summary>
	/// Renaming a key orphans the old value, and Load then reads 0 under the new name.
	/// </summary>
	private static string KEY_BEST_SCORE = "bestScored";
	private static string KEY_BEST_SCORE_BOMB = "bestScoredBomb";
	private static string KEY_BEST_SCORE_HARD = "bestScoredHard";
	private static string KEY_BEST_SCORE_ROTATE = "bestScoredRotate";
	private static string KEY_BEST_SCORE_DOUBLE_CROSS = "bestScoredDoubleCross";
	private static string KEY_BEST_SCORE_HEX = "bestScoredHex";
	private static string KEY_BEST_SCORE_HEX_BOMB = "bestScoredBombHex";
	private static string KEY_BEST_SCORE_HEX_ROTATE = "bestScoredRotateHex";
	private static string KEY_BEST_SCORE_HEX_HARD = "bestScoredHardHex";
	private static string KEY_NUM_MAGIC_HATS = "numMagicHat";
	private static string KEY_IS_ADMOB_ENABLE = "isAdmobEnable";
	private static string KEY_IS_ADMOB_ENABLE_TEMP = "isAdmobEnableTemp";
	private static string KEY_IS_REMOVE_FOREVER = "isRemoveForever";
	private static string KEY_IS_SOUND_OFF = "isSoundOff";
	private static string KEY_IS_MUSIC_OFF = "isMusicOff";
	private static string KEY_IS_VIBRATION_OFF = "isVibrationOff";
	public class UnsupportedMatchFormatException : Exception {
        public UnsupportedMatchFormatException(string message) : base(message) { }
    }

	private static GameData sharedGameData;

	/// <summary>
	/// isHex, isRated, isDayMode and currentSkinIndex are written by neither Save nor ToBytes, so a
	/// Load from PlayerPrefs always leaves them at their defaults.
	/// </summary>
	public bool isHex;
	public bool isAdmobEnable = true;
	public bool isAdmobEnableTemp = true;
	public bool isRated;
	public int bestScored;
	public int bestScoredBomb;
	public int bestScoredHard;
	public int bestScoredRotate;
	public int bestScoredDoubleCross;
	

	public int bestScoredHex;
	public int bestScoredBombHex;
	public int bestScoredRotateHex;
	public int bestScoredHardHex;
	public int numMagicHat;
	public bool isDayMode;
	public int currentSkinIndex;
	public bool isSoundOff;
	public bool isMusicOff;
	public bool isVibrationOff;

	/// <summary>
	/// A new player starts with three magic hats, ads enabled, sound on and every score at 0.
	/// </summary>
	public GameData(){
		this.isHex = false;
		this.isRated = false;
		this.isAdmobEnable = true;
		this.isAdmobEnableTemp = true;
		this.numMagicHat = 3;
		this.isSoundOff = false;
	}

	public GameData(byte[] b) : this() {
		if (b != null){
			FromBytes(b);
		}
	}

	/// <summary>
	/// BinaryWriter writes little-endian: the Int32 header, a one-byte ad flag, eight Int32 scores
	/// (five non-hex, then hex normal, bomb and rotate), the Int32 hat count, the sound and music
	/// bytes, then the hex hard score, making 4+1+32+4+2+4 = 47 bytes. isAdmobEnableTemp and
	/// isVibrationOff are not included, and FromBytes must read the fields in exactly this order.
	/// </summary>
	public byte[] ToBytes(){
		MemoryStream m = new MemoryStream();
		BinaryWriter w = new BinaryWriter(m);
		//Write out Header onto data stream.
		w.Write(Header);

		//Write remove ad flag bit onto data stream;
		w.Write(isAdmobEnable);

		//Write best score onto data stream.
		w.Write(bestScored);
		w.Write(bestScoredBomb);
		w.Write(bestScoredHard);
		w.Write(bestScoredRotate);
		w.Write(bestScoredDoubleCross);

		w.Write(bestScoredHex);
		w.Write(bestScoredBombHex);
		w.Write(bestScoredRotateHex);

		//Write out magic hat quantity
		w.Write(numMagicHat);
		w.Write(isSoundOff);
		w.Write(isMusicOff);
		w.Write(bestScoredHardHex);
		w.Close();
		byte[] returnVal = m.GetBuffer();
		m.Close();
		return returnVal;
	}

	/// <summary>
	/// Failures are only logged, never rethrown. A wrong header leaves every field untouched. An
	/// array that ends early keeps the fields read so far and leaves the rest as they were. A null
	/// array is caught the same way.
	/// </summary>
	public void FromBytes(byte[] b){
		try {
		BinaryReader r = new BinaryReader(new MemoryStream(b));
		int i = r.ReadInt32();
		if (i != Header){
			throw new UnsupportedMatchFormatException("Board data header " + i + " not recognized.");
		} else { 
			//Read Remove Ad bit
			isAdmobEnable = r.ReadBoolean();
			//Read Best Scores
			bestScored = r.ReadInt32();
			bestScoredBomb = r.ReadInt32();
			bestScoredHard = r.ReadInt32();
			bestScoredRotate = r.ReadInt32();
			bestScoredDoubleCross = r.ReadInt32();

			bestScoredHex = r.ReadInt32();
			bestScoredBombHex = r.ReadInt32();
			bestScoredRotateHex = r.ReadInt32();

			//Read Magic Hat quantity
			numMagicHat = r.ReadInt32();
			//Read Sound Opt
			isSoundOff = r.ReadBoolean();
			//Read Music Opt
			isMusicOff = r.ReadBoolean();
			bestScoredHardHex = r.ReadInt32();
		}
		r.Close();
		} catch (Exception e){
			Utilities.Log(e.Message);
		}
	}

	/// <summary>
	/// Stores each bool as 1 or 0, matching the == 1 test in Load.
	/// </summary>
	public void Save(){
		PlayerPrefs.SetInt(KEY_BEST_SCORE, this.bestScored);
		PlayerPrefs.SetInt(KEY_BEST_SCORE_BOMB, this.bestScoredBomb);
		PlayerPrefs.SetInt(KEY_BEST_SCORE_HARD, this.bestScoredHard);
		PlayerPrefs.SetInt(KEY_BEST_SCORE_ROTATE, this.bestScoredRotate);
		PlayerPrefs.SetInt(KEY_BEST_SCORE_DOUBLE_CROSS, this.bestScoredDoubleCross);
		PlayerPrefs.SetInt(KEY_BEST_SCORE_HEX, this.bestScoredHex);
		PlayerPrefs.SetInt(KEY_BEST_SCORE_HEX_BOMB, this.bestScoredBombHex);
		PlayerPrefs.SetInt(KEY_BEST_SCORE_HEX_ROTATE, this.bestScoredRotateHex);
		PlayerPrefs.SetInt(KEY_BEST_SCORE_HEX_HARD, this.bestScoredHardHex);
		PlayerPrefs.SetInt(KEY_NUM_MAGIC_HATS, this.numMagicHat);
		PlayerPrefs.SetInt(KEY_IS_ADMOB_ENABLE, this.isAdmobEnable ? 1 : 0);
		PlayerPrefs.SetInt(KEY_IS_ADMOB_ENABLE_TEMP, this.isAdmobEnableTemp ? 1 : 0);
		PlayerPrefs.SetInt(KEY_IS_MUSIC_OFF, this.isMusicOff ? 1 : 0);
		PlayerPrefs.SetInt(KEY_IS_SOUND_OFF, this.isSoundOff ? 1 : 0);
		PlayerPrefs.SetInt(KEY_IS_VIBRATION_OFF, this.isVibrationOff ? 1 : 0);

	}

	/// <summary>
	/// The hat-count key marks that a save exists; without it, null is returned so LoadGame can try
	/// the file. A missing key reads as 0, so an absent bool key becomes false and overrides a
	/// constructor default such as isAdmobEnable = true.
	/// </summary>
	public static GameData Load() {
		if (!PlayerPrefs.HasKey(KEY_NUM_MAGIC_HATS)) {
			return null;
		}
		
		GameData saveData = new GameData();
		saveData.bestScored = PlayerPrefs.GetInt(KEY_BEST_SCORE);
		saveData.bestScoredBomb = PlayerPrefs.GetInt(KEY_BEST_SCORE_BOMB);
		saveData.bestScoredHard = PlayerPrefs.GetInt(KEY_BEST_SCORE_HARD);
		saveData.bestScoredRotate = PlayerPrefs.GetInt(KEY_BEST_SCORE_ROTATE);
		saveData.bestScoredDoubleCross = PlayerPrefs.GetInt(KEY_BEST_SCORE_DOUBLE_CROSS);
		saveData.bestScoredHex = PlayerPrefs.GetInt(KEY_BEST_SCORE_HEX);
		saveData.bestScoredBombHex = PlayerPrefs.GetInt(KEY_BEST_SCORE_HEX_BOMB);
		saveData.bestScoredRotateHex = PlayerPrefs.GetInt(KEY_BEST_SCORE_HEX_ROTATE);
		saveData.bestScoredHardHex = PlayerPrefs.GetInt(KEY_BEST_SCORE_HEX_HARD);
		saveData.numMagicHat = PlayerPrefs.GetInt(KEY_NUM_MAGIC_HATS);
		saveData.isAdmobEnable = PlayerPrefs.GetInt(KEY_IS_ADMOB_ENABLE) == 1 ? true : false;
		saveData.isAdmobEnableTemp = PlayerPrefs.GetInt(KEY_IS_ADMOB_ENABLE_TEMP) == 1 ? true : false;
		saveData.isMusicOff = PlayerPrefs.GetInt(KEY_IS_MUSIC_OFF) == 1 ? true : false;
		saveData.isSoundOff = PlayerPrefs.GetInt(KEY_IS_SOUND_OFF) == 1 ? true : false;
		saveData.isVibrationOff = PlayerPrefs.GetInt(KEY_IS_VIBRATION_OFF) == 1 ? true : false;

		return saveData;
	}

	/// <summary>
	/// Stores entries under the key plus the index, e.g. "bestScored" with three entries gives
	/// bestScored0 to bestScored2. A null array writes nothing.
	/// </summary>
	private void SaveArrayBestScore(int[] bestScores, string key){
		if (bestScores == null){
			return;
		}
		for (int i = 0; i < bestScores.Length; i++) {
			PlayerPrefs.SetInt(key + i, bestScores[i]);
		}
	}

	private static int[] GetArrayBestScore(string key){
		int[] bestScores = new int[3];
		for (int i = 0; i < bestScores.Length; i++) {
			bestScores[i] = PlayerPrefs.GetInt(key + i);
		}
		return bestScores;
	}

	/// <summary>
	/// Hard, CanRotate, Bomb and DoubleCross have their own fields; every other mode uses
	/// bestScored.
	/// </summary>
	public int GetBestScore1010(GameController.GameMode gameMode) {
		int bestScore = 0;
		if (gameMode == GameController.GameMode.Hard) {
			bestScore = bestScoredHard;
		} else if (gameMode == GameController.GameMode.CanRotate) {
			bestScore = bestScoredRotate;
		} else if (gameMode == GameController.GameMode.Bomb) {
			bestScore = bestScoredBomb;
		} else if (gameMode == GameController.GameMode.DoubleCross) {
			bestScore = bestScoredDoubleCross;
		}
		else {
			bestScore = bestScored;
		}
		return bestScore;
	}

	/// <summary>
	/// DoubleCross has no hex field, so it and any other unlisted mode return bestScoredHex.
	/// </summary>
	public int GetBestScoreHex(GameController.GameMode gameMode) {
		int bestScore = 0;
		if (gameMode == GameController.GameMode.Bomb) {
			bestScore = bestScoredBombHex;
		} else if (gameMode == GameController.GameMode.CanRotate) {
			bestScore = bestScoredRotateHex;
		} else if (gameMode == GameController.GameMode.Hard) {
			bestScore = bestScoredHardHex;
		}
		else {
			bestScore = bestScoredHex;
		}
		return bestScore;
	}
}
