using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One promoted game; its data is "name,package id" and a click opens that game's store page.
/// </summary>
public class MoreGamesButton : MonoBehaviour
{
    public string gameData;
    public Text textName;
    string packageName;

    /// <summary>
    /// False, with nothing changed, when the data is empty or lacks a name or package id.
    /// </summary>
    public bool LoadData(string data)
    {
        if (string.IsNullOrEmpty(data))
        {
            return false;
        }
        string[] fields = data.Split(',');
        if (fields.Length < 2 || fields[0].Trim().Length == 0 || fields[1].Trim().Length == 0)
        {
            return false;
        }
        gameData = data;
        packageName = fields[1].Trim();
        if (textName)
        {
            textName.text = fields[0].Trim();
        }
        return true;
    }

    public void OnClick()
    {
        if (!string.IsNullOrEmpty(packageName))
        {
            Application.OpenURL("market://details?id=" + packageName);
        }
    }
}
