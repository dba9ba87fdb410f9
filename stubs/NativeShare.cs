// Stand-in for a native share sheet plugin (NativeShare): plain replacement that records the last
// share and logs it instead of opening the system's share dialog.
using System.Collections.Generic;
using UnityEngine;

public class NativeShare
{
    /// <summary>The last share handed to the system, null before any.</summary>
    public static NativeShare last;

    public readonly List<string> files = new List<string>();
    public string text;

    public NativeShare AddFile(string filePath)
    {
        files.Add(filePath);
        return this;
    }

    public NativeShare SetText(string value)
    {
        text = value;
        return this;
    }

    public void Share()
    {
        last = this;
        Debug.Log("Share: " + text + " [" + string.Join(", ", files) + "]");
    }
}
