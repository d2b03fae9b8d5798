/*
 * Keeps the game's shared GameData in sync with a Google Play Games saved-game slot through one
 * lazily created instance. LoadFromCloud and SaveToCloud both open the same named slot with
 * automatic conflict resolution and pass the result to SavedGameOpened, which writes or reads
 * depending on the m_saving flag set by the most recent call. A successful read goes through
 * SavedGameLoaded into ProcessCloudData, which decodes the bytes or, if the slot is empty, uploads
 * local data instead. The loading canvas is removed and an update notification posted when a read
 * finishes or any open fails.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GPG_CloudSaveSystem
{
    /// <summary>
    /// Load and save both open this one slot, so after a rename the data in the old slot is neither
    /// read nor overwritten.
    /// </summary>
    private static string m_saveName = "game_data_2";
    // if you accidentally uploaded the wrong data in the first save file
    // change the save name, so it starts again on this save file

    private static GPG_CloudSaveSystem _instance;

    GameObject canvasLoading;
    /// <summary>
    /// SavedGameOpened reads this only when the asynchronous open returns, so whichever of
    /// LoadFromCloud or SaveToCloud ran last decides whether the opened slot is written or read.
    /// </summary>
    bool m_saving;

    public static GPG_CloudSaveSystem Instance
    {
        get
        {
            if (_instance == null)
                _instance = new GPG_CloudSaveSystem();

            return _instance;
        }
    }

    bool Authenticated
    {
        get
        {
            return Social.Active.localUser.authenticated;
        }
    }

    // cloud data processing
    void ProcessCloudData(byte[] cloudData)
    {
        GameData save = null;

        // A null or zero-length array means the slot has never been written, so local progress is
        // pushed up instead of being replaced by nothing.
        if (cloudData == null || (cloudData != null && cloudData.Length == 0))
        {
            Utilities.Log("No data saved to the cloud yet...");
            Utilities.Log("No data saved to the cloud yet...");
            Utilities.Log("Merging with existing game progress.");

            SaveToCloud();
            // The PlayerPrefs key makes each analytics event fire only the first time its path is
            // taken on a device.
            if (!PlayerPrefs.HasKey("gps_load_game_from_disk"))
            {
                PlayerPrefs.SetInt("gps_load_game_from_disk", 1);
                FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "gps_load_game_from_disk");
            }
        }
        else
        {
            Utilities.Log("Decoding cloud data from bytes.");
            Utilities.Log("Decoding cloud data from bytes.");
            save = new GameData(cloudData);
            Utilities.Log("Merging with existing game progress.");
            MergeWith(save);
            if (!PlayerPrefs.HasKey("gps_load_game_from_cloud"))
            {
                PlayerPrefs.SetInt("gps_load_game_from_cloud", 1);
                FirebaseTracker.LogEventOldFirebase("gps_load_game_from_cloud");
            }
        }
    }

    /// <summary>
    /// Only starts the open; the read itself happens later in SavedGameOpened and SavedGameLoaded.
    /// Any exception while starting it is caught below, including the cast failing when
    /// Social.Active is not a PlayGamesPlatform.
    /// </summary>
    public void LoadFromCloud()
    {
        if(!VersionConfig.SAVE_GAME_DATA)
        {
            return;
        }

        Utilities.Log("Loading game progress from the cloud.");

        // Perform the save
        m_saving = false;

        // The open uses cached data when available, otherwise the network, and on a conflict keeps
        // the version with the longest playtime before calling SavedGameOpened.
        try
        {
            ((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution(m_saveName,
                DataSource.ReadCacheOrNetwork,
                ConflictResolutionStrategy.UseLongestPlaytime,
                SavedGameOpened);
        }
        catch(System.Exception e)
        {
            string err = e.Message;
            // No callback will come to remove a loading screen, so none is shown.
            return;
        }

        // The canvas is created only once the open has started without throwing; SavedGameLoaded
        // or the failure branch of SavedGameOpened removes it.
        GameObject prefab = Resources.Load("Prefab/CanvasLoadingProgress") as GameObject;
        canvasLoading = GameObject.Instantiate(prefab);
    }

    public void SaveToCloud()
    {
        if(!VersionConfig.SAVE_GAME_DATA)
        {
            return;
        }

        if (Authenticated)
        {
            Utilities.Log("Saving progress to the cloud... filename: " + m_saveName);

            // Perform the save
            m_saving = true;
            ((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution(m_saveName,
                DataSource.ReadCacheOrNetwork,
                ConflictResolutionStrategy.UseLongestPlaytime,
                SavedGameOpened);
        }
        else
        {
            Utilities.Log("Not authenticated!");
        }
    }

    /// <summary>
    /// Completion handler for both kinds of open: on success it either commits the current ToBytes
    /// output or requests the slot's binary contents, as chosen by m_saving.
    /// </summary>
    void SavedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            if (m_saving)
            {
                byte[] bytes = ToBytes();
                SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();

                // Build is called without setting any fields, so the commit supplies no
                // description, image or playtime along with the bytes.
                SavedGameMetadataUpdate updatedMetadata = builder.Build();
                ((PlayGamesPlatform)Social.Active).SavedGame.CommitUpdate(game, updatedMetadata, bytes, SavedGameWritten);
            }
            else
            {
                ((PlayGamesPlatform)Social.Active).SavedGame.ReadBinaryData(game, SavedGameLoaded);
            }
        }
        else
        {
            Utilities.Log("Error opening game: " + status);
            // A failed load ends here, so its loading screen goes too.
            Object.Destroy(canvasLoading);
            NotificationCenter.DefaultCenter.PostNotification(GlobalServices.shareInstance, GlobalServices.UpdateNotificationID);
        }
    }

    /// <summary>
    /// Runs after ReadBinaryData; the data is processed only on success, but the canvas removal and
    /// notification below happen in both cases.
    /// </summary>
    void SavedGameLoaded(SavedGameRequestStatus status, byte[] data)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            Utilities.Log("SaveGameLoaded, success=" + status);
            // handle processing the byte array data
            ProcessCloudData(data);

        }
        else
        {
            Utilities.Log("Error reading game: " + status);
        }

        Object.Destroy(canvasLoading);

        NotificationCenter.DefaultCenter.PostNotification(GlobalServices.shareInstance, GlobalServices.UpdateNotificationID);
    }

    void SavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            Utilities.Log("Game " + game.Description + " written");

        }
        else
        {
            Utilities.Log("Error saving game: " + status);
        }
    }

    void MergeWith(GameData other)
    {
        if (other == null)
        {
            Utilities.Log("Loaded save string doesn't have any content");
            return;
        }
    }

    /// <summary>
    /// Returns a byte[] representation of the serialized data.
    /// </summary>
    byte[] ToBytes()
    {
        // Serializes whatever GetSharedGamedata returns at the moment the slot opens, not at the
        // moment SaveToCloud was called.
        return GameData.GetSharedGamedata().ToBytes();
    }

    public void showUI()
    {
        ShowSaveSystemUI(Social.localUser, (status, game) =>
        {});
    }

    /// <summary>
    /// Shows the Play Games saved-game picker with at most three entries and both create and delete
    /// enabled; any result other than a selected game reopens it through recursion.
    /// </summary>
    void ShowSaveSystemUI(ILocalUser user, System.Action<SelectUIStatus, ISavedGameMetadata> callback)
    {
        uint maxNumToDisplay = 3;
        bool showCreateSaveUI = true;
        bool showDeleteSaveUI = true;

        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        if (savedGameClient != null)
        {
            System.Action<SelectUIStatus, ISavedGameMetadata> cb =
                (SelectUIStatus status, ISavedGameMetadata saveGame) =>
                {
                    if (status != SelectUIStatus.SavedGameSelected)
                    {
                        ShowSaveSystemUI(user, callback); // loop around until a game is selected
                        return;
                    }

                    // continue
                    if (callback != null)
                        callback(status, saveGame);
                };

            savedGameClient.ShowSelectSavedGameUI(
                user.userName + "'s saves", //window title
                maxNumToDisplay,
                showCreateSaveUI,
                showDeleteSaveUI,
                cb);
        }
        else
        {
            Utilities.Log("Save Game client is null...");
        }
    }
}
