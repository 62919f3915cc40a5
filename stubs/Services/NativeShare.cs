// Stand-in for the native share plugin: sharing prints the text and the file instead of opening
// the system share sheet.
using System;
using UnityEngine;

public class NativeShare : MonoBehaviour
{
    /// <summary>The text and file of the last share, for tests.</summary>
    public static string LastText { get; private set; }
    public static string LastPath { get; private set; }

    public void ShareScreenshotWithText(string text, string screenshotPath)
    {
        LastText = text;
        LastPath = screenshotPath;
        Console.WriteLine("[share] {0} {1}", text, screenshotPath);
    }
}
