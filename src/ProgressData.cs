/*
 * Keeps all saved progress in one lazily loaded object that BinaryFormatter reads from and writes
 * to progress.gd in the persistent data folder. Each square-board and hex mode has its own
 * progress slot, and mode lookups fall back to the classic slot. Each store rewrites the whole
 * file through SaveGame. Loading restricts deserialized types through ProgressBinder and falls
 * back to a fresh object when the file is missing or unreadable.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

[System.Serializable]
public class ProgressData
{
    /// <summary>
    /// GetSharedProgressData loads this from disk on first use and then keeps it for the process,
    /// so every get and save below works on the same instance.
    /// </summary>
    private static ProgressData sharedProgressData;
    public GameProgress1010 progressClassic;
    public GameProgress1010 progressBomb;
    public GameProgress1010 progressHard;
    public GameProgress1010 progressRotate;
    public GameProgress1010 progressDoubleCross;

    public GameProgressHex progressClassicHex;
    public GameProgressHex progressBombHex;
    public GameProgressHex progressHardHex;
    public GameProgressHex progressRotateHex;

    public GameProgress1010 progressTimed;

    public static ProgressData GetSharedProgressData()
    {
        if (sharedProgressData == null)
        {
            sharedProgressData = SaveLoadProgress.LoadGame2();
        }
        return sharedProgressData;
    }
    /// <summary>
    /// DailyMode returns null before the file is touched. Bomb, Hard, CanRotate, DoubleCross and
    /// TimeMode have their own slots, and every other mode reads progressClassic. A slot that was
    /// never saved is null.
    /// </summary>
    public static GameProgress1010 GetGameProgress1010(GameController.GameMode gameMode)
    {
        if (gameMode == GameController.GameMode.DailyMode)
        {
            return null;
        }

        ProgressData progressData = GetSharedProgressData();
        if (gameMode == GameController.GameMode.Bomb)
        {
            return progressData.progressBomb;
        }

        if (gameMode == GameController.GameMode.Hard)
        {
            return progressData.progressHard;
        }

        if (gameMode == GameController.GameMode.CanRotate)
        {
            return progressData.progressRotate;
        }

        if (gameMode == GameController.GameMode.DoubleCross)
        {
            return progressData.progressDoubleCross;
        }

        if(gameMode == GameController.GameMode.TimeMode)
        {
            return progressData.progressTimed;
        }

        return progressData.progressClassic;
    }
    /// <summary>
    /// The slot is chosen from the static GameController.gameMode rather than from the progress
    /// object, so that value must match the mode being saved. DailyMode is never stored.
    /// </summary>
    public static void SaveGameProgress1010(GameProgress1010 savedProgress)
    {
        if (GameController.gameMode == GameController.GameMode.DailyMode)
        {
            return;
        }

        ProgressData progressData = GetSharedProgressData();
        switch (GameController.gameMode)
        {
            case GameController.GameMode.Bomb:
                progressData.progressBomb = savedProgress;
            break;
            case GameController.GameMode.Hard:
                progressData.progressHard = savedProgress;
            break;
            case GameController.GameMode.CanRotate:
                progressData.progressRotate = savedProgress;
            break;
            case GameController.GameMode.DoubleCross:
                progressData.progressDoubleCross = savedProgress;
            break;
        case GameController.GameMode.TimeMode:
            progressData.progressTimed = savedProgress;
            break;
            default:
                progressData.progressClassic = savedProgress;
            break;
        }
        // The full object, with every mode's slot, is rewritten on each store.
        SaveLoadProgress.SaveGame();
    }
    /// <summary>
    /// Only Bomb, Hard and CanRotate have separate hex slots; any other mode, DailyMode included,
    /// returns progressClassicHex.
    /// </summary>
    public static GameProgressHex GetGameProgressHex(GameController.GameMode gameMode)
    {
        ProgressData progressData = GetSharedProgressData();

        if (gameMode == GameController.GameMode.Bomb)
        {
            return progressData.progressBombHex;
        }

        if (gameMode == GameController.GameMode.Hard)
        {
            return progressData.progressHardHex;
        }

        if (gameMode == GameController.GameMode.CanRotate)
        {
            return progressData.progressRotateHex;
        }

        return progressData.progressClassicHex;
    }
}

public static class SaveLoadProgress
{
    // Only the game's own types and core library types may be read back from the save file.
    private sealed class ProgressBinder : SerializationBinder
    {
        /// <summary>
        /// Resolves the assembly-qualified name. A name that cannot be resolved gives null and hits
        /// the same throw, which the Load methods catch and turn into a fresh object.
        /// </summary>
        public override System.Type BindToType(string assemblyName, string typeName)
        {
            System.Type type = System.Type.GetType(System.Reflection.Assembly.CreateQualifiedName(assemblyName, typeName));
            if (type != null && (type.Assembly == typeof(ProgressData).Assembly || type.Assembly == typeof(object).Assembly))
            {
                return type;
            }
            throw new SerializationException("Type not allowed in save file: " + typeName);
        }
    }

    public static void SaveGame()
    {
        ProgressData progressData = ProgressData.GetSharedProgressData();
        BinaryFormatter formatter = new BinaryFormatter();
        // File.Create replaces any existing file.
        FileStream stream = File.Create(Application.persistentDataPath + "/progress.gd");

        formatter.Serialize(stream, progressData);
        stream.Close();
    }

    /// <summary>
    /// Reads the same file as the older ProgressDataOld type. Any exception from deserializing,
    /// binding or the cast yields an empty ProgressDataOld, and the finally closes the stream on
    /// both return paths.
    /// </summary>
    public static ProgressDataOld LoadGame()
    {
        string path = Application.persistentDataPath + "/progress.gd";
        if (File.Exists(path))
        {
            FileStream stream = File.Open(path, FileMode.Open);
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new ProgressBinder();

            try
            {
                return (ProgressDataOld)formatter.Deserialize(stream);
            }
            catch
            {
                return new ProgressDataOld();
            }
            finally
            {
                stream.Close();
            }
        }
        else
        {
            return new ProgressDataOld();
        }
    }

    /// <summary>
    /// Loader behind GetSharedProgressData. A missing file or any deserialization, binder or cast
    /// failure gives a new ProgressData, which is not written to disk until SaveGame runs.
    /// </summary>
    public static ProgressData LoadGame2()
    {
        ProgressData ret = null;
        string path = Application.persistentDataPath + "/progress.gd";
        if (File.Exists(path))
        {
            FileStream stream = File.Open(path, FileMode.Open);
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Binder = new ProgressBinder();

            try
            {
                ret = (ProgressData)formatter.Deserialize(stream);
            }
            catch
            {
                return new ProgressData();
            }
            finally
            {
                stream.Close();
            }
        }
        else
        {
            ret = new ProgressData();
        }
        return ret;
    }
}
