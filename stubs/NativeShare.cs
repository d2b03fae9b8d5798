// Stand-in for the native share plug-in (NativeShare): records what would be shared and writes it to the log.
using System.Collections.Generic;

public class NativeShare
{
    /// Host side: the last share (text, files, target), or null.
    public static NativeShare LastShared;

    public string Text;
    public string Target;
    public readonly List<string> Files = new List<string>();

    /// The stand-in's share sheet takes any target app.
    public static bool FindTarget(out string androidPackageName, out string androidClassName, string packageNameRegex)
    {
        androidPackageName = packageNameRegex;
        androidClassName = null;
        return true;
    }

    public NativeShare AddFile(string filePath)
    {
        Files.Add(filePath);
        return this;
    }

    public NativeShare SetText(string text)
    {
        Text = text;
        return this;
    }

    public NativeShare SetTarget(string androidPackageName)
    {
        Target = androidPackageName;
        return this;
    }

    public void Share()
    {
        LastShared = this;
        UnityEngine.Debug.Log("[share] " + Target + ": " + Text + (Files.Count > 0 ? " files: " + string.Join(", ", Files) : ""));
    }
}
