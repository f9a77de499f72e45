// Stand-in internals for Sound Manager Pro (not its API): what the stand-in SoundManager is playing,
// for the example's scene view and tests. Times are the engine's unscaled time.
using System.Collections.Generic;
using UnityEngine;

namespace Stubs.SoundManagerPro
{
    /// <summary>One sound effect started by SoundManager.PlaySFX.</summary>
    public sealed class PlayedSFX
    {
        public string Clip { get; internal set; }

        public float Volume { get; internal set; }

        public float Pitch { get; internal set; }

        public float StartTime { get; internal set; }

        public bool Looping { get; internal set; }

        /// <summary>Whether sound effects were muted when it started (it plays silently).</summary>
        public bool Muted { get; internal set; }

        public SoundDuckingSetting Ducking { get; internal set; }

        internal AudioClip Source { get; set; }

        public override string ToString()
        {
            return Clip + (Muted ? " (muted)" : " at volume " + Volume.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
        }
    }

    public static class SoundState
    {
        private const int MaxRecorded = 200;
        private static readonly List<PlayedSFX> _sfx = new List<PlayedSFX>();

        /// <summary>The clip playing as music, or null.</summary>
        public static AudioClip Music { get; private set; }

        /// <summary>The cross-fade duration the last music change used.</summary>
        public static float LastCrossDuration { get; private set; }

        public static bool MusicMuted { get; internal set; }

        public static bool SFXMuted { get; internal set; }

        /// <summary>The sound effects started so far, oldest first (the last 200).</summary>
        public static IList<PlayedSFX> PlayedSFX
        {
            get { return _sfx.AsReadOnly(); }
        }

        internal static void SetMusic(AudioClip clip, float crossDuration, bool muted)
        {
            Music = clip;
            LastCrossDuration = crossDuration;
            Debug.Log("[SoundManager] music: " + (clip == null ? "none" : clip.name) + (muted ? " (muted)" : ""));
        }

        internal static void AddSFX(AudioClip clip, float volume, float pitch, float delay, bool looping, bool muted, SoundDuckingSetting ducking)
        {
            if (_sfx.Count >= MaxRecorded)
            {
                _sfx.RemoveAt(0);
            }
            _sfx.Add(new PlayedSFX
            {
                Clip = clip.name,
                Source = clip,
                Volume = volume,
                Pitch = pitch,
                StartTime = Time.unscaledTime + delay,
                Looping = looping,
                Muted = muted,
                Ducking = ducking
            });
        }

        /// <summary>How many copies of the clip started within the last <paramref name="seconds"/>.</summary>
        internal static int CountPlayingWithin(AudioClip clip, float seconds)
        {
            float now = Time.unscaledTime;
            int count = 0;
            foreach (PlayedSFX played in _sfx)
            {
                if (played.Source == clip && (played.Looping || now - played.StartTime < seconds))
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>Forgets what played (a fresh start in tests).</summary>
        public static void Clear()
        {
            _sfx.Clear();
            Music = null;
        }
    }
}
