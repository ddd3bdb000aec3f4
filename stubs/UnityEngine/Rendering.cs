// Stand-in for the Unity engine's art, sound and animation types, written for this project. Renderers,
// particle systems, audio sources and fonts keep state only; nothing is drawn or heard. Texture2D holds
// real pixels (PNG decoding through StbImageSharp). The Animator plays clips over time and calls their
// events on the components of its GameObject.
using System;
using System.Collections.Generic;
using System.Linq;
using StbImageSharp;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;
        public TextureFormat format { get; private set; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width; this.height = height; this.format = format;
            pixels = new Color32[width * height];
            var fill = new Color32(205, 205, 205, 205);
            for (int i = 0; i < pixels.Length; i++) pixels[i] = fill;
        }
        internal static Texture2D Blank(int w, int h)
        {
            var t = new Texture2D(w, h);
            for (int i = 0; i < t.pixels.Length; i++) t.pixels[i] = new Color32(255, 255, 255, 255);
            return t;
        }
        int Index(int x, int y)
        {
            x = Wrap(x, width); y = Wrap(y, height);
            return y * width + x;
        }
        // Pixels outside the texture are read and written as the texture repeats (Unity's default wrap mode).
        static int Wrap(int v, int n) => ((v % n) + n) % n;
        public Color GetPixel(int x, int y) => pixels[Index(x, y)];
        public void SetPixel(int x, int y, Color c) { if (width > 0 && height > 0) pixels[Index(x, y)] = c; }
        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
        public void SetPixels32(Color32[] p)
        {
            if (p.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            pixels = (Color32[])p.Clone();
        }
        /// <summary>
        /// Apply does nothing here; in Unity it uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public bool LoadImage(byte[] data)
        {
            try
            {
                var img = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
                width = img.Width; height = img.Height;
                pixels = new Color32[width * height];
                // PNG rows run top-down; texture rows run bottom-up.
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                    {
                        int s = ((height - 1 - y) * width + x) * 4;
                        pixels[y * width + x] = new Color32(img.Data[s], img.Data[s + 1], img.Data[s + 2], img.Data[s + 3]);
                    }
                return true;
            }
            catch (Exception) { return false; }
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100;
        public static Sprite Create(Texture2D tex, Rect rect, Vector2 pivot) => Create(tex, rect, pivot, 100);
        public static Sprite Create(Texture2D tex, Rect rect, Vector2 pivot, float ppu) =>
            new Sprite { texture = tex, rect = rect, pivot = pivot, pixelsPerUnit = ppu, name = tex?.name ?? "" };
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 c, Vector3 s) { center = c; size = s; }
        public Vector3 extents => size * 0.5f;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        /// <summary>
        /// Contains tests only x and y here; Unity's Bounds.Contains also checks z.
        /// </summary>
        public bool Contains(Vector3 p) => p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y;
    }


    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, mute, playOnAwake;
        public float volume = 1f;
        bool playing;
        float startedAt;
        // A clip that does not loop stops when its length has played.
        public bool isPlaying => playing && enabled && gameObject.activeInHierarchy && (loop || clip == null || Time.time - startedAt < clip.length);
        public void Play() { playing = true; startedAt = Time.time; }
        /// <summary>
        /// The delay is ignored and the clip starts at once, unlike Unity, which waits delay
        /// seconds.
        /// </summary>
        public void PlayDelayed(float delay) => Play();
        public void Stop() => playing = false;
    }

    public class Font : Object
    {
    }

    public class ParticleSystem : Component
    {
        bool playing;
        public bool isPlaying => playing;
        public void Play() => playing = true;
        public void Stop() => playing = false;
    }

    public sealed class AnimationEvent
    {
        public string functionName = "";
        public string stringParameter = "";
        public float time;
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
        public bool isLooping;
        internal readonly List<AnimationEvent> eventList = new List<AnimationEvent>();
        public AnimationEvent[] events { get => eventList.ToArray(); set { eventList.Clear(); eventList.AddRange(value); } }
        public void AddEvent(AnimationEvent e) => eventList.Add(e);
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
        /// <summary>States by name; a state with no clip (null) plays nothing.</summary>
        public readonly Dictionary<string, AnimationClip> states = new Dictionary<string, AnimationClip>();
        public RuntimeAnimatorController(params AnimationClip[] clips)
        {
            animationClips = clips;
            foreach (var c in clips) states[c.name] = c;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public bool loop { get; internal set; }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        [NonSerialized] string state;
        [NonSerialized] AnimationClip clip;
        [NonSerialized] float clipTime;

        static readonly List<Animator> all = new List<Animator>();
        static Animator() { Engine.animatorStep += StepAll; }
        internal override void OnAdded() => all.Add(this);
        internal override void OnRemoved() => all.Remove(this);
        public Animator() { }

        public string CurrentState => state;
        public void Play(string name) => Play(name, -1, 0);
        public void Play(string name, int layer) => Play(name, layer, 0);
        public void Play(string name, int layer, float normalizedTime)
        {
            // An unknown state name is recorded here and stops the current clip. Unity logs a
            // warning and keeps the current state.
            state = name;
            clip = null;
            runtimeAnimatorController?.states.TryGetValue(name, out clip);
            clipTime = clip == null ? 0 : normalizedTime * clip.length;
        }
        /// <summary>
        /// Cross-fades switch at once here, ignoring the fade time and layer, where Unity blends
        /// between the states over the given time.
        /// </summary>
        public void CrossFade(string name, float t) => Play(name);
        public void CrossFade(string name, float t, int layer) => Play(name);
        /// <summary>
        /// Parameters are not stored here, so nothing reacts to them as Unity's state transitions
        /// would.
        /// </summary>
        public void SetFloat(string n, float v) { }
        /// <summary>
        /// For a looping clip, Unity's normalizedTime grows by one per loop. Here Step wraps
        /// clipTime back after each loop, so the value falls back below 1.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo
        {
            stateName = state,
            length = clip?.length ?? 0,
            loop = clip?.isLooping ?? false,
            normalizedTime = clip == null || clip.length <= 0 ? 0 : clipTime / clip.length
        };

        static void StepAll()
        {
            all.RemoveAll(a => a.destroyed);
            foreach (var a in all.ToArray())
                if (!a.destroyed && a.enabled && a.gameObject.activeInHierarchy && a.clip != null) a.Step(Time.deltaTime * a.speed);
        }
        void Step(float dt)
        {
            var playing = clip;
            float from = clipTime, to = clipTime + dt;
            clipTime = to;
            foreach (var e in playing.eventList.ToArray())
            {
                bool hit = playing.isLooping && playing.length > 0
                    ? Passes(e.time % playing.length, from, to, playing.length)
                    : e.time > from - (from == 0 ? 1e-4f : 0) && e.time <= to;
                if (hit)
                {
                    Engine.Send(gameObject, e.functionName, e, true);
                    if (clip != playing || destroyed) return;
                }
            }
            if (playing.isLooping && playing.length > 0 && clipTime >= playing.length) clipTime -= playing.length;
        }
        static bool Passes(float t, float from, float to, float len)
        {
            if (to < len) return t > from - (from == 0 ? 1e-4f : 0) && t <= to;
            return t > from || t <= to - len;
        }
    }
}
