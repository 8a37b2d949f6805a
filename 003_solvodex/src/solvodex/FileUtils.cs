using UnityEngine;
using solvodex;

using System.IO;
using System.Net;

namespace solvodex
{
    public static class FileUtils
    {
        /// <summary>
        /// Builds the target name from the URI path with every slash removed, so a path of
        /// /a/b/c.png becomes userdata/abc.png under persistentDataPath. The folder is created if
        /// missing, and the target path is returned once downloadImage returns.
        /// </summary>
        public static string SaveFileToLocal(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;

            System.Uri uri = new System.Uri(path);

            string filePath = Path.Combine(Application.persistentDataPath, "userdata/" + uri.AbsolutePath.Replace("/", string.Empty));

            if (!Directory.Exists(Path.Combine(Application.persistentDataPath, "userdata/")))
            {
                Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "userdata/"));
            }

            ImageDownloader.Instance.downloadImage(path, filePath);

            return filePath;
        }

        public static string GetOldVer1Path()
        {

            return "/sdcard/Android/data/org.xbmc.almevel/files/.almevel/";
        }

        public static bool IsLocalFile(string filePath)
        {
            return filePath.StartsWith("file://") || filePath.StartsWith("/");
        }

        //return 0:normal;1:plain;2;encrypted
        public static int isEncryptedFile(string filePath)
        {
            // The path and both folder names are compared with forward slashes. A path under the
            // SolvodexPlayer\media folder inside ApplicationData returns 1, a path containing the
            // fixed folder name returns 2, and anything else returns 0; the first test wins when
            // both match.
            filePath = filePath.UnitSlash();
            string plainVideoFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\SolvodexPlayer\\media";
            plainVideoFolder = UnitSlash(plainVideoFolder);


            string encryptFolder = "newAlgorithmFold";
            encryptFolder = UnitSlash(encryptFolder);

            if(filePath.IndexOf(plainVideoFolder)!=-1)
            {
                return 1;
            }
            if (filePath.IndexOf(encryptFolder) != -1)
            {
                return 2;
            }
            return 0;
        }


        public static bool IsLANSharingFile(string filePath)
        {
            return filePath.StartsWith("http://127.0.0.1") || filePath.StartsWith("http://localhost");
        }

        /// <summary>
        /// Null or empty gives false. Local paths are checked on disk, loopback URLs with a live
        /// request, and any other path is assumed to exist.
        /// </summary>
        public static bool FileExists(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return false;
            }

            if (IsLocalFile(filePath))
            {
                return localVideoFileIsExist(filePath);
            }
            else if (IsLANSharingFile(filePath))
            {
                return RemoteVideoFileIsExist(filePath);
            }

            return true;
        }

        /// <summary>
        /// Returns the text between the last slash and the last dot, running to the end when no dot
        /// follows the last slash. For example, "a/b.c/d" gives "d" and "C:\x\clip.mp4" gives
        /// "clip"; with no slash the start index is 0.
        /// </summary>
        public static string GetFileName(string filePath)
        {
            filePath = UnitSlash(filePath);
            int iBeginIndex = filePath.LastIndexOf("/");
            int iEndIndex = filePath.LastIndexOf(".");
            if (iEndIndex <= iBeginIndex)
            {
                iEndIndex = filePath.Length;
            }
            string szFileName = filePath.Substring(iBeginIndex + 1, iEndIndex - iBeginIndex - 1);

            return szFileName;
        }

        static bool localVideoFileIsExist(string playPath)
        {
            string name = playPath.Replace("file://", string.Empty);
            return File.Exists(name);
        }

        /// <summary>
        /// Counts any response as existing. A thrown exception, such as a WebException for an error
        /// status, gives false, and the finally block closes the response in every case.
        /// </summary>
        static bool RemoteVideoFileIsExist(string playPath)
        {
            WebResponse response = null;
            try
            {
                Debug.Log("sss before WebRequest");
                WebRequest req = WebRequest.Create(playPath);
                response = req.GetResponse();
                Debug.Log("sss after WebRequest");

                return !(response == null);
            }
            catch (System.Exception ex)
            {
                Debug.Log("sss load Video fail " + ex.ToString());
                return false;
            }
            finally
            {
                if (response != null)
                {
                    response.Close();
                }
            }
        }

        /// <summary>
        /// As an extension method it allows filePath.UnitSlash(); null and empty strings are
        /// returned unchanged.
        /// </summary>
        public static string UnitSlash(this string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return filePath;
            }

            return filePath.Replace("\\", "/");
        }
    }
}
