// Stand-in for the progress-bar asset (ProgressBar.ProgressBarBehaviour): keeps the fill and the high-score marker it is given.
using UnityEngine;

namespace ProgressBar
{
    public class ProgressBarBehaviour : MonoBehaviour
    {
        /// Fill in percent, 0 to 100.
        public float Value;
        /// High-score marker in percent, and whether it shows.
        public float HighScoreValue;
        public bool HighScoreVisible = true;

        public void SetFillerSizeAsPercentage(float percent)
        {
            Value = System.Math.Clamp(percent, 0f, 100f);
        }

        public void IncrementValue(float inc)
        {
            Value = System.Math.Clamp(Value + inc, 0f, 100f);
        }

        public void SetFillerSizeAsPercentageHighScore(float percent)
        {
            HighScoreValue = System.Math.Clamp(percent, 0f, 100f);
        }

        public void ShowHighScoreProgressbar()
        {
            HighScoreVisible = true;
        }

        public void HideHighScoreProgressbar()
        {
            HighScoreVisible = false;
        }
    }
}
