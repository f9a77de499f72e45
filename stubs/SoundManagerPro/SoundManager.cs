// Stand-in for Sound Manager Pro's SoundManager (global namespace, static API): no audio is output;
// it keeps the state — the music playing, the sound effects played, music and SFX mute flags and
// volumes, the cross-fade duration — for the game, the example and tests to read
// (see Stubs.SoundManagerPro.SoundState for the record of what played).
using Stubs.SoundManagerPro;
using UnityEngine;

/// <summary>How a sound effect ducks the music while it plays.</summary>
public enum SoundDuckingSetting
{
    DoNotDuck,
    OnlyDuckVolume,
    OnlyDuckPitch,
    DuckVolumeAndPitch
}

public static class SoundManager
{
    private static bool _mutedMusic;
    private static bool _mutedSFX;
    private static float _volumeSFX = 1f;
    private static float _crossDuration = 2f;

    /// <summary>Plays the clip as music, replacing what played; the change cross-fades over the cross duration.</summary>
    public static void Play(AudioClip clip)
    {
        SoundState.SetMusic(clip, _crossDuration, _mutedMusic);
    }

    /// <summary>
    /// Plays a sound effect. A volume or pitch of float.MaxValue means the SFX volume and normal pitch.
    /// </summary>
    public static void PlaySFX(AudioClip clip, bool looping = false, float delay = 0f, float volume = float.MaxValue, float pitch = float.MaxValue,
        SoundDuckingSetting duckingSetting = SoundDuckingSetting.DoNotDuck, float duckVolume = 0f, float duckPitch = 1f)
    {
        if (clip == null)
        {
            return;
        }
        SoundState.AddSFX(clip, volume == float.MaxValue ? _volumeSFX : volume, pitch == float.MaxValue ? 1f : pitch, delay, looping, _mutedSFX, duckingSetting);
    }

    /// <summary>
    /// Plays a sound effect at the SFX volume. With <paramref name="doNotInterruptSameSFX"/> a clip
    /// already playing is not started again; <paramref name="maxAmounSimultaneousInPlayerClip"/> (0 = no
    /// limit) caps how many copies of the clip may play within <paramref name="playerClipLength"/> seconds.
    /// </summary>
    public static void PlaySFX(AudioClip clip, bool doNotInterruptSameSFX, int maxAmounSimultaneousInPlayerClip, float playerClipLength, float audioSourceMaxDistance)
    {
        if (clip == null)
        {
            return;
        }
        int playing = SoundState.CountPlayingWithin(clip, playerClipLength);
        if (doNotInterruptSameSFX && playing > 0)
        {
            return;
        }
        if (maxAmounSimultaneousInPlayerClip > 0 && playing >= maxAmounSimultaneousInPlayerClip)
        {
            return;
        }
        SoundState.AddSFX(clip, _volumeSFX, 1f, 0f, false, _mutedSFX, SoundDuckingSetting.DoNotDuck);
    }

    /// <summary>Mutes or unmutes both music and sound effects.</summary>
    public static void Mute(bool toggle)
    {
        MuteMusic(toggle);
        MuteSFX(toggle);
    }

    /// <summary>True when both music and sound effects are muted.</summary>
    public static bool IsMuted()
    {
        return _mutedMusic && _mutedSFX;
    }

    public static void MuteMusic(bool toggle)
    {
        _mutedMusic = toggle;
        SoundState.MusicMuted = toggle;
    }

    public static void MuteSFX(bool toggle)
    {
        _mutedSFX = toggle;
        SoundState.SFXMuted = toggle;
    }

    public static float GetVolumeSFX()
    {
        return _volumeSFX;
    }

    /// <summary>Nothing playing, nothing muted, full volume (a fresh start).</summary>
    internal static void Reset()
    {
        _mutedMusic = false;
        _mutedSFX = false;
        _volumeSFX = 1f;
        _crossDuration = 2f;
        SoundState.MusicMuted = false;
        SoundState.SFXMuted = false;
        SoundState.Clear();
    }

    /// <summary>Seconds over which a music change cross-fades.</summary>
    public static void SetCrossDuration(float duration)
    {
        _crossDuration = duration < 0f ? 0f : duration;
    }
}
