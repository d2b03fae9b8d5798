using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Helpers shared across the game: logging, the camera's view, colours and hex matrix access.
/// </summary>
public static class Utilities
{
    public static void Log(object message)
    {
        Debug.Log(message);
    }

    /// <summary>
    /// The main camera's view in world units, from the screen's corners.
    /// </summary>
    public static Bounds OrthographicBounds()
    {
        Camera camera = Camera.main;
        Vector3 min = camera.ScreenToWorldPoint(new Vector3(0, 0, 0));
        Vector3 max = camera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        Vector3 center = new Vector3((min.x + max.x) / 2, (min.y + max.y) / 2, 0);
        return new Bounds(center, new Vector3(max.x - min.x, max.y - min.y, 0));
    }

    /// <summary>
    /// Counts the label from "from" up to "to" over duration seconds, ending exactly on "to".
    /// </summary>
    public static IEnumerator CoroutineIncreasePoint(Text text, float duration, int from, int to)
    {
        float time = 0;
        while (time < duration)
        {
            time += Time.deltaTime;
            int value = (int)Mathf.Lerp(from, to, time / duration);
            text.text = value.ToString(VersionConfig.FORMAT_NUMBER);
            yield return null;
        }
        text.text = to.ToString(VersionConfig.FORMAT_NUMBER);
    }

    /// <summary>
    /// "29d5b1" or "#29D5B1"; a fourth byte, if any, is the alpha.
    /// </summary>
    public static Color hexToColor(string hex)
    {
        hex = hex.TrimStart('#');
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        byte a = hex.Length >= 8 ? byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber) : (byte)255;
        return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }

    public static Color getColorFromRGB(int r, int g, int b)
    {
        return new Color(r / 255f, g / 255f, b / 255f, 1f);
    }

    /// <summary>
    /// The drop preview: a third of the way to white and a little see-through.
    /// </summary>
    public static Color getLighterColor(Color color)
    {
        return new Color(color.r + (1 - color.r) / 3, color.g + (1 - color.g) / 3, color.b + (1 - color.b) / 3, color.a * 0.6f);
    }

    /// <summary>
    /// Cell h of a (2N+1)x(2N+1) array is [q + N, r + N]; saved hex games copy these arrays by
    /// index, so this mapping is part of the save.
    /// </summary>
    public static T GetHexMatrixValue<T>(T[,] matrix, int N, Hex h)
    {
        return matrix[h.q + N, h.r + N];
    }

    public static void SetHexMatrixValue<T>(T[,] matrix, int N, Hex h, T value)
    {
        matrix[h.q + N, h.r + N] = value;
    }

    /// <summary>
    /// Tablets have squarer screens than phones: under 1.6 long side to short side (4:3, 16:10).
    /// </summary>
    public static bool IsTablet()
    {
        float longSide = Mathf.Max(Screen.width, Screen.height);
        float shortSide = Mathf.Min(Screen.width, Screen.height);
        return shortSide > 0 && longSide / shortSide < 1.6f;
    }

    /// <summary>
    /// Asks the phone's package manager; a host that is no phone has no apps installed.
    /// </summary>
    public static bool IsAppInstalled(string packageName)
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return false;
        }
        try
        {
            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
            return packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", packageName) != null;
        }
        catch (System.Exception)
        {
            return false;
        }
    }
}
