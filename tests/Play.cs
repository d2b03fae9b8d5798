// Starts the player in-process and sends it the player's own commands, as a person would type them.
using System;
using System.IO;
using Player;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public sealed class Play : IDisposable
    {
        public readonly string DataDir = Path.Combine(Path.GetTempPath(), "wbp-tests-" + Guid.NewGuid().ToString("N"));
        private StringWriter output;
        public Session Session;

        /// <summary>Starts the player on the data folder (kept between starts of the same Play).</summary>
        public Play Start()
        {
            output = new StringWriter();
            Session = new Session(DataDir, output);
            return this;
        }

        /// <summary>Runs the commands and returns what they printed.</summary>
        public string Run(params string[] commands)
        {
            output.GetStringBuilder().Clear();
            foreach (string command in commands)
            {
                Session.Run(command);
            }
            return output.ToString();
        }

        /// <summary>Starts past the tutorial, on the main menu.</summary>
        public static Play AtMainMenu()
        {
            Play play = new Play();
            Directory.CreateDirectory(play.DataDir);
            play.Start();
            UnityEngine.PlayerPrefs.SetInt("ShowTutorial", 1);
            UnityEngine.PlayerPrefs.Save();
            return play.Start();
        }

        public void Dispose()
        {
            UnityEngine.EngineHost.Reset();
            try
            {
                Directory.Delete(DataDir, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
