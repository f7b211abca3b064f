using System.IO;
using UnityEngine;

/// <summary>
/// Saves a picture of the screen (CastleBuildManager takes one of the castle when the player leaves
/// castle building) under the persistent data folder.
/// </summary>
public class Screenshot : MonoBehaviour
{
    [SerializeField] private string _fileName = "castle.png";

    public void TakeShot()
    {
        string path = Path.Combine(Application.persistentDataPath, _fileName);
        ScreenCapture.CaptureScreenshot(Application.isMobilePlatform ? _fileName : path);
        Debug.Log($"Screenshot saved to {path}");
    }
}
