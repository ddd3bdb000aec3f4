using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's clips from Resources: background music from "Music/", voices from "Voice/",
/// everything else from "Sound/". Each clip name has its own AudioSource on a kept object, so a
/// named clip can be stopped, and asked about, from any scene.
/// </summary>
public class AudioPlayer : MonoBehaviour
{
    private static AudioPlayer instance;

    public static AudioPlayer Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("AudioPlayer");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<AudioPlayer>();
            }
            return instance;
        }
    }

    /// <summary>
    /// Every clip path started, in order, for asking what has been played.
    /// </summary>
    public readonly List<string> played = new List<string>();

    private readonly Dictionary<string, AudioSource> sources = new Dictionary<string, AudioSource>();
    private string bgMusicPath;

    /// <summary>
    /// Loops one background track; a new track replaces the one playing, the same track keeps on.
    /// </summary>
    public void PlayBgMusic(string name)
    {
        string path = "Music/" + name;
        if (path == bgMusicPath && IsPlayingPath(path))
        {
            return;
        }
        if (bgMusicPath != null)
        {
            Stop(bgMusicPath);
        }
        bgMusicPath = path;
        Play(path, 1f, true, 0f);
    }

    public void PlaySound(string name, float volume = 1f, float delay = 0f)
    {
        Play("Sound/" + name, volume, false, delay);
    }

    public void StopSound(string name)
    {
        Stop("Sound/" + name);
    }

    public void PlayUIButtonSound()
    {
        PlaySound("ui_button");
    }

    /// <summary>
    /// With restart false, a clip already playing goes on instead of starting again.
    /// </summary>
    public void PlayMusic(string name, float volume = 1f, bool loop = false, bool restart = true)
    {
        string path = "Sound/" + name;
        if (!restart && IsPlayingPath(path))
        {
            return;
        }
        Play(path, volume, loop, 0f);
    }

    public void StopMusicByPath(string name)
    {
        Stop("Sound/" + name);
    }

    public void PlayVoice(string name, string suffix, float volume, float delay)
    {
        Play("Voice/" + name + suffix, volume, false, delay);
    }

    public void StopVoice(string name, string suffix)
    {
        Stop("Voice/" + name + suffix);
    }

    /// <summary>
    /// Whether the sound or music of this name is playing.
    /// </summary>
    public bool IsPlaying(string name)
    {
        return IsPlayingPath("Sound/" + name);
    }

    /// <summary>
    /// The background track playing, or null.
    /// </summary>
    public string CurrentBgMusic
    {
        get { return bgMusicPath != null && IsPlayingPath(bgMusicPath) ? bgMusicPath.Substring("Music/".Length) : null; }
    }

    private bool IsPlayingPath(string path)
    {
        AudioSource source;
        return sources.TryGetValue(path, out source) && source.isPlaying;
    }

    private void Play(string path, float volume, bool loop, float delay)
    {
        AudioSource source;
        if (!sources.TryGetValue(path, out source))
        {
            source = gameObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.clip = Resources.Load<AudioClip>(path);
            sources[path] = source;
        }
        source.volume = volume;
        source.loop = loop;
        if (delay > 0f)
        {
            source.PlayDelayed(delay);
        }
        else
        {
            source.Play();
        }
        played.Add(path);
    }

    private void Stop(string path)
    {
        AudioSource source;
        if (sources.TryGetValue(path, out source))
        {
            source.Stop();
        }
    }
}
