// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest: reads jar:file://APK!/ENTRY from the
// zip file APK and file:// paths at once; a failure sets isNetworkError and error.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        readonly string url;
        public DownloadHandler downloadHandler { get; set; }
        public bool isNetworkError { get; private set; }
        public string error { get; private set; }

        public UnityWebRequest(string url) { this.url = url; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try
            {
                byte[] bytes;
                if (url.StartsWith("jar:file://"))
                {
                    var parts = url.Substring(11).Split("!/", 2);
                    using (var apk = ZipFile.OpenRead(parts[0]))
                    using (var entry = (apk.GetEntry(parts[1]) ?? throw new FileNotFoundException("HTTP/1.1 404 Not Found")).Open())
                    using (var memory = new MemoryStream())
                    {
                        entry.CopyTo(memory);
                        bytes = memory.ToArray();
                    }
                }
                else
                    bytes = File.ReadAllBytes(new Uri(url).LocalPath);
                if (downloadHandler != null)
                    downloadHandler.data = bytes;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is InvalidDataException || e is UriFormatException)
            {
                isNetworkError = true;
                error = e.Message;
            }
            return new UnityWebRequestAsyncOperation();
        }

        public void Dispose() { }
    }
}
