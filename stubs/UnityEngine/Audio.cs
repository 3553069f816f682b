// Stand-in for the Unity engine: audio with no sound: clips hold samples, sources keep time with the game, the microphone records a 440 Hz tone.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        int m_Samples, m_Channels = 1, m_Frequency = 44100;
        float[] m_Data;                 // made when first read or written
        [NonSerialized] internal bool m_Microphone;

        /// <summary>
        /// _3D and stream are ignored in this stub, and the clip never sounds; Unity uses them for
        /// the clip's 3D setting and for streamed data.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            return new AudioClip { name = name, m_Samples = lengthSamples, m_Channels = Math.Max(1, channels), m_Frequency = Math.Max(1, frequency) };
        }

        internal static AudioClip Blank(string name, float seconds)
        {
            return Create(name, (int)Math.Round(seconds * 44100), 1, 44100, false, false);
        }

        public int samples { get { return m_Samples; } }
        public int channels { get { return m_Channels; } }
        public int frequency { get { return m_Frequency; } }
        public float length { get { return m_Samples / (float)m_Frequency; } }

        float[] Data
        {
            get
            {
                if (m_Data == null) m_Data = new float[m_Samples * m_Channels];
                if (m_Microphone) Microphone.Fill(this, m_Data);
                return m_Data;
            }
        }

        /// <summary>Copies data.Length floats (interleaved channels) from sample offsetSamples on.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            float[] src = Data;
            int start = offsetSamples * m_Channels;
            int n = Math.Max(0, Math.Min(data.Length, src.Length - start));
            Array.Copy(src, start, data, 0, n);
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            float[] dst = Data;
            int start = offsetSamples * m_Channels;
            int n = Math.Max(0, Math.Min(data.Length, dst.Length - start));
            Array.Copy(data, 0, dst, start, n);
            return true;
        }

        internal override Object CloneObject()
        {
            AudioClip c = (AudioClip)base.CloneObject();
            if (m_Data != null) c.m_Data = (float[])m_Data.Clone();
            c.m_Microphone = false;
            return c;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        internal static readonly List<AudioSource> s_All = new List<AudioSource>();

        public AudioClip clip;
        public bool mute;
        [NonSerialized] bool m_Playing;
        [NonSerialized] float m_Time;

        public bool isPlaying { get { return m_Playing; } }

        /// <summary>Playback position in seconds; runs with game time while playing and stops at the clip's end.</summary>
        public float time { get { return m_Time; } }

        /// <summary>Plays the clip from the current time (0 after Stop); a playing source restarts.</summary>
        public void Play()
        {
            if (clip == null) { Debug.LogWarning("AudioSource.Play: no clip on '" + name + "'"); return; }
            if (m_Playing) m_Time = 0;
            m_Playing = true;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Time = 0;
        }

        internal static void Advance(float dt)
        {
            foreach (AudioSource a in s_All.ToArray())
            {
                if (!a.m_Playing || !Alive(a)) continue;
                if (!Alive(a.clip)) { a.Stop(); continue; }
                a.m_Time += dt;
                if (a.m_Time >= a.clip.length) a.Stop();
            }
        }
    }

    /// <summary>
    /// Empty in this stub; Unity's AudioListener also has static members such as volume, pause and
    /// GetOutputData.
    /// </summary>
    public sealed class AudioListener : Behaviour
    {
    }

    /// <summary>One device, "Built-in Microphone"; the recording runs with game time and holds a 440 Hz tone.</summary>
    public static class Microphone
    {
        static AudioClip s_Clip;
        static double s_Start;
        static bool s_Loop, s_Recording;
        static int s_Final;      // samples recorded when ended

        public static string[] devices { get { return new[] { "Built-in Microphone" }; } }

        /// <summary>
        /// deviceName is ignored in this stub, so any name records from its one device; Unity
        /// records from the device named, with null for the default one.
        /// </summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            End(deviceName);
            s_Clip = AudioClip.Create("Microphone", Math.Max(1, lengthSec) * frequency, 1, frequency, false, false);
            s_Clip.m_Microphone = true;
            s_Start = PlayerLoop.s_Time;
            s_Loop = loop;
            s_Recording = true;
            return s_Clip;
        }

        static long Elapsed() { return (long)Math.Floor((PlayerLoop.s_Time - s_Start) * s_Clip.frequency + 1e-6); }

        static int Recorded()
        {
            if (s_Clip == null) return 0;
            if (!s_Recording) return s_Final;
            long n = Elapsed();
            if (s_Loop) return (int)Math.Min(n, s_Clip.samples);
            if (n >= s_Clip.samples) { s_Recording = false; s_Final = s_Clip.samples; }
            return (int)Math.Min(n, s_Clip.samples);
        }

        /// <summary>Samples recorded so far (a looping recording wraps); 0 when not recording.</summary>
        public static int GetPosition(string deviceName)
        {
            if (s_Clip == null) return 0;
            long n = Elapsed();
            Recorded();
            if (!s_Recording) return 0;
            return (int)(s_Loop ? n % s_Clip.samples : n);
        }

        public static bool IsRecording(string deviceName)
        {
            Recorded();
            return s_Recording;
        }

        public static void End(string deviceName)
        {
            if (s_Clip == null) return;
            s_Final = Recorded();
            s_Recording = false;
        }

        internal static void Fill(AudioClip clip, float[] data)
        {
            if (clip != s_Clip) return;
            int n = Recorded();
            for (int i = 0; i < n && i < data.Length; i++)
                data[i] = 0.5f * (float)Math.Sin(2 * Math.PI * 440 * i / clip.frequency);
        }
    }
}
