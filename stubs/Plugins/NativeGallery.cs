// Stand-in for the NativeGallery plug-in. GetImageProperties reads the image's real width and height (ImageSharp);
// plain stand-in for the rest: no real gallery. The pickers call back at once with the path the host set beforehand
// (HostPickImage / HostPickVideo, used once) or null, as when the user cancels; SaveVideoToGallery copies the file to
// persistentDataPath/Gallery/<album>/<name>. Host-facing: HostPickImage, HostPickVideo, Saved (the copies made).
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class NativeGallery
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }
    public delegate void MediaPickCallback(string path);
    public delegate void MediaSaveCallback(bool success, string path);

    public struct ImageProperties
    {
        public readonly int width, height;
        public readonly string mimeType;
        public ImageProperties(int width, int height, string mimeType) { this.width = width; this.height = height; this.mimeType = mimeType; }
    }

    public static string HostPickImage, HostPickVideo;
    public static readonly List<string> Saved = new List<string>();

    public static Permission GetImageFromGallery(MediaPickCallback callback, string title = "", string mime = "image/*", int maxSize = -1)
    {
        string p = HostPickImage; HostPickImage = null;
        callback?.Invoke(p);
        return Permission.Granted;
    }

    public static Permission GetVideoFromGallery(MediaPickCallback callback, string title = "", string mime = "video/*")
    {
        string p = HostPickVideo; HostPickVideo = null;
        callback?.Invoke(p);
        return Permission.Granted;
    }

    public static Permission SaveVideoToGallery(string existingMediaPath, string album, string filename, MediaSaveCallback callback = null)
    {
        string dest = Path.Combine(Application.persistentDataPath, "Gallery", album, filename);
        bool ok = File.Exists(existingMediaPath);
        if (ok)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(dest));
            File.Copy(existingMediaPath, dest, true);
            Saved.Add(dest);
        }
        callback?.Invoke(ok, ok ? dest : null);
        return Permission.Granted;
    }

    // Width and height are 0 when the file is missing or not an image.
    public static ImageProperties GetImageProperties(string imagePath)
    {
        try
        {
            var info = SixLabors.ImageSharp.Image.Identify(imagePath, out var format);
            if (info != null) return new ImageProperties(info.Width, info.Height, format?.DefaultMimeType);
        }
        catch (System.Exception) { }
        return new ImageProperties(0, 0, null);
    }
}
