// Stand-in for the engine's audio and Resources: nothing is heard; a source plays for its clip's
// length in real time, and clips are the files under Resources/ beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; internal set; }

        /// <summary>
        /// The length of a PCM wave file from its header; 0 for anything else.
        /// </summary>
        internal static AudioClip FromFile(string path)
        {
            float length = 0;
            var bytes = File.ReadAllBytes(path);
            if (bytes.Length >= 44 && bytes[0] == 'R' && bytes[8] == 'W')
            {
                int byteRate = BitConverter.ToInt32(bytes, 28);
                if (byteRate > 0) length = (bytes.Length - 44) / (float)byteRate;
            }
            return new AudioClip { name = Path.GetFileNameWithoutExtension(path), length = length };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool mute;
        public bool loop;
        public bool playOnAwake = true;
        bool playing;
        float startedAt;

        public bool isPlaying => playing && (loop || clip == null || Time.unscaledTime - startedAt < clip.length);

        public void Play()
        {
            playing = true;
            startedAt = Time.unscaledTime;
        }

        public void Stop() => playing = false;
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public static class Resources
    {
        static string Folder(string path) => Path.Combine(AppContext.BaseDirectory, "Resources", path);

        /// <summary>
        /// One clip per file in the folder, named by the file name.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var folder = Folder(path);
            if (typeof(T) != typeof(AudioClip) || !Directory.Exists(folder)) return new T[0];
            return Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal).Select(f => (T)(Object)AudioClip.FromFile(f)).ToArray();
        }

        public static T Load<T>(string path) where T : Object
        {
            var folder = Path.GetDirectoryName(Folder(path));
            var name = Path.GetFileName(path);
            if (typeof(T) != typeof(AudioClip) || !Directory.Exists(folder)) return null;
            var file = Directory.GetFiles(folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
            return file == null ? null : (T)(Object)AudioClip.FromFile(file);
        }
    }
}
