// Stand-in for Unity's web requests: reads the file that a file:// URL names and decodes it as WAV with NAudio.
using System;
using NAudio.Wave;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { Success, ConnectionError, ProtocolError }

        public Result result;
        public string error;
        internal string path;
        internal AudioClip clip;

        /// <summary>
        /// Finishes at once and returns null, unlike Unity, which returns an async operation to
        /// yield on.
        /// </summary>
        public object SendWebRequest()
        {
            try
            {
                using var reader = new WaveFileReader(path);
                clip = new AudioClip { name = System.IO.Path.GetFileName(path), length = (float)reader.TotalTime.TotalSeconds };
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = e.Message;
            }
            return null;
        }

        public void Dispose() { }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string url, AudioType type) => new UnityWebRequest { path = url.Substring("file://".Length) };
    }

    public static class DownloadHandlerAudioClip
    {
        public static AudioClip GetContent(UnityWebRequest www) => www.clip;
    }
}
