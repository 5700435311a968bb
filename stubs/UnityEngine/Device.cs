// Stand-in for Unity's device side (UnityEngine), which can't be had here: settings kept in a file beside
// the program, the screen, the app's end, sound printed as text, particles, sprites and UI widgets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly string file = Path.Combine(AppContext.BaseDirectory, "playerprefs.txt");
        static Dictionary<string, int> values;

        static Dictionary<string, int> Values => values ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(line => line.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Save();
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        static void Save() => File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        public static int sleepTimeout;
    }

    public static class Application
    {
        // The program that plays Unity's part ends itself here; a test run never does.
        public static event Action quitting;

        public static void Quit() => quitting?.Invoke();
    }

    public class AudioClip : Object
    {
    }

    // Stands in for the speaker: prints each clip that it plays while not muted.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;

        public void Play() => Sound(clip);

        public void Stop()
        {
        }

        public void PlayOneShot(AudioClip oneShot) => Sound(oneShot);

        void Sound(AudioClip played)
        {
            if (!mute)
                Console.WriteLine("sound: " + played.name);
        }
    }

    public class ParticleSystem : Component
    {
        public Color startColor;
    }

    public class Sprite : Object
    {
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
    }

    public class Button : MonoBehaviour
    {
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }
}
