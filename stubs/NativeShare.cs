// Stand-in for a native share sheet plugin (NativeShare): plain replacement that logs the share
// instead of opening the system's share dialog.
using System.Collections.Generic;
using UnityEngine;

public class NativeShare
{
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
        Debug.Log("Share: " + text + " [" + string.Join(", ", files) + "]");
    }
}
