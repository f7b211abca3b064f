// Stand-in for UnityEngine.ScreenCapture: there is no renderer, so the screenshot is a blank placeholder file.
using System.IO;

namespace UnityEngine
{
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename)
        {
            string path = Path.IsPathRooted(filename) ? filename : Path.Combine(Application.persistentDataPath, filename);
            File.WriteAllBytes(path, new byte[0]);
        }
    }
}
