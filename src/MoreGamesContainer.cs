using UnityEngine;

/// <summary>
/// A panel of buttons that promote other games. Each button loads its own game data on Start,
/// and a button whose data does not load is hidden.
/// </summary>
public class MoreGamesContainer : MonoBehaviour
{
    public MoreGamesButton[] buttons;

    protected virtual void Start()
    {
        foreach (MoreGamesButton button in buttons)
        {
            if (!button.LoadData(button.gameData))
            {
                button.gameObject.SetActive(false);
            }
        }
    }
}
