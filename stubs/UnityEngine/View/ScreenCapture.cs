// Stand-in for Unity's UnityEngine.ScreenCapture: a screenshot is written as a file at the given
// path; with nothing rendered headless, the image is a single transparent pixel (a valid PNG).
using System;
using System.IO;

namespace UnityEngine
{
    public static class ScreenCapture
    {
        private const string BlankPng =
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=";

        public static void CaptureScreenshot(string filename, int superSize)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(filename));
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(filename, Convert.FromBase64String(BlankPng));
        }
    }
}
