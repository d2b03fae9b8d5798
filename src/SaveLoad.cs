/*
 * Restores the shared GameData from PlayerPrefs via GameData.Load. Only when that yields nothing
 * does it read savedGames.gd from persistentDataPath with BinaryFormatter. SaveGame writes back to
 * PlayerPrefs only.
 */
using System;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public static class SaveLoad
{
	/// <summary>
	/// Resolves only GameData's full type name, whatever the assembly. Any other name throws, and
	/// LoadGame turns that into a default GameData.
	/// </summary>
	private sealed class GameDataBinder : SerializationBinder {
		public override Type BindToType(string assemblyName, string typeName) {
			if (typeName == typeof(GameData).FullName) {
				return typeof(GameData);
			}
			throw new SerializationException("Unexpected type in save file: " + typeName);
		}
	}

	public static void SaveGame(){
		GameData.GetSharedGamedata().Save();
	}

	public static GameData LoadGame(){
		GameData saveData = GameData.Load();
		if(saveData == null && (File.Exists(Application.persistentDataPath + "/savedGames.gd"))) {
				FileStream file = File.Open(Application.persistentDataPath + "/savedGames.gd", FileMode.Open);
				BinaryFormatter bf = new BinaryFormatter();
				bf.Binder = new GameDataBinder();
				try {
					saveData = (GameData)bf.Deserialize(file);
				} catch {
					saveData = new GameData();
				} finally {
					file.Close();
				}
		}

		return saveData;
	}
}
