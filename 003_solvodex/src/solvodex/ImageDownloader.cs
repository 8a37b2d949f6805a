using UnityEngine;
using BestHTTP;

using System.IO;

namespace solvodex
{
    /// <summary>
    /// Downloads an image and saves it to a file. The download runs in the background and the file
    /// is written on the main loop when it arrives, so FileUtils can hand out the path at once.
    /// </summary>
    public class ImageDownloader
    {
        private static ImageDownloader _instance = new ImageDownloader();

        public static ImageDownloader Instance
        {
            get { return _instance; }
        }

        public void downloadImage(string url, string path)
        {
            new HTTPRequest(new System.Uri(url), (HTTPRequest request, HTTPResponse response) =>
            {
                if (request.State != HTTPRequestStates.Finished || !response.IsSuccess)
                {
                    Debug.LogWarning("ImageDownloader: failed to download " + url);
                    return;
                }

                File.WriteAllBytes(path, response.Data);
            }).Send();
        }
    }
}
