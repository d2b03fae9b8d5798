// Stand-in for Google Play Games saved games (GooglePlayGames.BasicApi.SavedGame): each save is a file
// saves/<name>.bin under Application.persistentDataPath; callbacks come on the next frame.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum DataSource
    {
        ReadCacheOrNetwork
    }

    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime
    }

    public enum SavedGameRequestStatus
    {
        Success,
        AuthenticationError
    }

    public enum SelectUIStatus
    {
        SavedGameSelected,
        UserClosedUI
    }

    public interface ISavedGameMetadata
    {
        string Filename { get; }
        string Description { get; }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI,
            Action<SelectUIStatus, ISavedGameMetadata> callback);
    }

    public struct SavedGameMetadataUpdate
    {
        public class Builder
        {
            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate();
            }
        }
    }

    class FileSavedGameClient : ISavedGameClient
    {
        class Metadata : ISavedGameMetadata
        {
            public string Filename { get; set; }
            public string Description { get; set; }
        }

        static string Folder
        {
            get { return Path.Combine(Application.persistentDataPath, "saves"); }
        }

        static string PathOf(ISavedGameMetadata metadata)
        {
            return Path.Combine(Folder, metadata.Filename + ".bin");
        }

        static void Later(Action action)
        {
            AllInOneMainThreadDispatcher.Later(action);
        }

        /// <summary>
        /// Ignores source and resolutionStrategy and creates no file; the real client opens the
        /// snapshot on the server and resolves conflicts with the given strategy.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
            Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
        {
            if (!PlayGamesPlatform.Instance.localUser.authenticated)
            {
                Later(() => completedCallback(SavedGameRequestStatus.AuthenticationError, null));
                return;
            }
            PlayGamesPlatform.Note("open save " + filename);
            Later(() => completedCallback(SavedGameRequestStatus.Success, new Metadata { Filename = filename, Description = "" }));
        }

        /// <summary>
        /// Writes without checking sign-in or that the save was opened, and drops
        /// updateForMetadata, so no description, play time or cover image is kept.
        /// </summary>
        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllBytes(PathOf(metadata), updatedBinaryData);
            PlayGamesPlatform.Note("commit save " + metadata.Filename + " (" + updatedBinaryData.Length + " bytes)");
            Later(() => callback(SavedGameRequestStatus.Success, metadata));
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            // A save that was never committed reads as an empty array with Success status.
            byte[] data = File.Exists(PathOf(metadata)) ? File.ReadAllBytes(PathOf(metadata)) : new byte[0];
            Later(() => completedCallback(SavedGameRequestStatus.Success, data));
        }

        /// Lists the saves to the log and picks the first; with none, a new save when creating is allowed.
        public void ShowSelectSavedGameUI(string uiTitle, uint maxDisplayedSavedGames, bool showCreateSaveUI, bool showDeleteSaveUI,
            Action<SelectUIStatus, ISavedGameMetadata> callback)
        {
            List<string> names = new List<string>();
            if (Directory.Exists(Folder))
            {
                foreach (string file in Directory.GetFiles(Folder, "*.bin"))
                {
                    names.Add(Path.GetFileNameWithoutExtension(file));
                }
                names.Sort(StringComparer.Ordinal);
                names = names.GetRange(0, (int)Math.Min(names.Count, maxDisplayedSavedGames));
            }
            Debug.Log("[saves] " + uiTitle + ": " + (names.Count == 0 ? "none" : string.Join(", ", names)));
            if (names.Count == 0 && !showCreateSaveUI)
            {
                Later(() => callback(SelectUIStatus.UserClosedUI, null));
                return;
            }
            string name = names.Count > 0 ? names[0] : "save";
            Later(() => callback(SelectUIStatus.SavedGameSelected, new Metadata { Filename = name, Description = "" }));
        }
    }
}
