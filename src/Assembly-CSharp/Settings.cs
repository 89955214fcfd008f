/*
 * Holds per-player audio preferences alongside static, non-serialized build constants, and pushes
 * the preferences to the global audio manager. Apply calls ApplySound, which sets music and
 * effects volumes and on/off flags, but only when an audio manager exists. ApplyDefaults instead
 * writes fixed values (volume 0.5, sound on) when no current player is loaded, and sets the
 * frame-rate target to 60 in every case. Clone returns a shallow copy, and that is enough because
 * every instance field is a value type.
 */
using System;
using UnityEngine;

[Serializable]
public class Settings : ICloneable
{
    [DoNotSerialize] public static string companyName  = "Bluefen Studio";
    [DoNotSerialize] public static string productName  = "Vampires: Todd and Jessica's story";
    [DoNotSerialize] public static string productVersion = "1.0.0.0";
    [DoNotSerialize] public static DataPathProvider.PublisherType publisher = DataPathProvider.PublisherType.G5;
    [DoNotSerialize] public static bool freemium = false;

    [DoNotSerialize] public static string cheatName = "VTJScht";
    [DoNotSerialize] public static string transparentCheatName = "g5chtr1";
    
    /// <summary>
    /// Starts at 960x640. Because it is static, one value is shared process-wide and is not saved
    /// with the instance.
    /// </summary>
    [DoNotSerialize] public static Resolution curResolution = new Resolution() {width = 960, height = 640};

    public bool saveAspect = true;
    public bool musicEnabled = true;
    public bool soundEnabled = true;
    public float musicVolume = 0.5f;
    public float soundVolume = 0.5f;

    public bool wasRated = false;

    public virtual void ApplySound() {
        if(GlobalsBridge.Instance.AudioManager != null) {
            GlobalsBridge.Instance.AudioManager.SetVolume(AudioManager.SoundType.Music, musicVolume);
            GlobalsBridge.Instance.AudioManager.SetVolume(AudioManager.SoundType.SoundFX, soundVolume);
            GlobalsBridge.Instance.AudioManager.EnableSound(AudioManager.SoundType.Music, musicEnabled);
            GlobalsBridge.Instance.AudioManager.EnableSound(AudioManager.SoundType.SoundFX, soundEnabled);
        }
    }

    public virtual void Apply() {
        ApplySound();
    }

    public static void ApplyDefaults()
    {
        // Defaults are written only while no current player exists, so a loaded player's own
        // settings are not overwritten.
        if (GlobalsBridge.Instance.AudioManager != null && GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer == null)
        {
            GlobalsBridge.Instance.AudioManager.SetVolume(AudioManager.SoundType.Music, 0.5f);
            GlobalsBridge.Instance.AudioManager.SetVolume(AudioManager.SoundType.SoundFX, 0.5f);
            GlobalsBridge.Instance.AudioManager.EnableSound(AudioManager.SoundType.Music, true);
            GlobalsBridge.Instance.AudioManager.EnableSound(AudioManager.SoundType.SoundFX, true);
        }
        // Set even when there is no audio manager.
        Application.targetFrameRate = 60;
    }

    public virtual object Clone() {
        return this.MemberwiseClone(); // I don't think that we need to create a deep clone
    }
}
