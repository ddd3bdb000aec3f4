// Stand-in for the Unity engine's scene manager, Resources, PlayerPrefs, Application, Debug, Screen,
// Input and Camera, written for this project. The Host class at the end holds the few members that only
// the host program (the example and the tests) uses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string name) => Engine.pendingScene = name;
    }
}

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; }
        public byte[] bytes { get; }
        internal TextAsset(byte[] b) { bytes = b; text = System.Text.Encoding.UTF8.GetString(b); }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Action> prefabs = new Dictionary<string, Action>();
        internal static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        internal static readonly Dictionary<string, GameObject> builtPrefabs = new Dictionary<string, GameObject>();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            var go = LoadPrefab(path);
            if (go != null)
            {
                if (type == typeof(Object) || type == typeof(GameObject)) return go;
                return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
            }
            if (cache.TryGetValue((path, type), out var hit)) return hit;
            // An untyped load finds an asset already loaded under that path, whatever its type (e.g. a Font).
            if (type == typeof(Object) && cache.FirstOrDefault(p => p.Key.Item1 == path).Value is Object any) return any;
            // A path with no matching file still gives a blank Sprite, Texture2D, AudioClip or
            // Font here, unlike Unity, where Resources.Load returns null when nothing is found.
            Object result = null;
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (File.Exists(file + ".png") && (type == typeof(Texture2D) || type == typeof(Sprite) || type == typeof(Object)))
            {
                var tex = new Texture2D(2, 2);
                tex.LoadImage(File.ReadAllBytes(file + ".png"));
                tex.name = Path.GetFileName(path);
                result = type == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : (Object)tex;
            }
            else if ((type == typeof(TextAsset) || type == typeof(Object)) && new[] { ".json", ".txt", ".bytes", "" }.Any(e => File.Exists(file + e)))
                result = new TextAsset(File.ReadAllBytes(new[] { ".json", ".txt", ".bytes", "" }.Select(e => file + e).First(File.Exists)));
            else if (type == typeof(Sprite)) result = Sprite.Create(Texture2D.Blank(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
            else if (type == typeof(Texture2D)) result = Texture2D.Blank(100, 100);
            else if (type == typeof(AudioClip)) result = new AudioClip();
            else if (type == typeof(Font)) result = new Font();
            if (result != null)
            {
                result.name = path.Split('/').Last();
                cache[(path, type)] = result;
            }
            return result;
        }
        static GameObject LoadPrefab(string path)
        {
            if (builtPrefabs.TryGetValue(path, out var go) && !go.destroyed) return go;
            if (!prefabs.TryGetValue(path, out var build)) return null;
            var before = new HashSet<GameObject>(Host.AssetRoots);
            Engine.buildingAsset++;
            try { build(); }
            finally { Engine.buildingAsset--; }
            go = Host.AssetRoots.FirstOrDefault(g => !before.Contains(g) && g.transform.parentRef == null);
            builtPrefabs[path] = go;
            return go;
        }
    }

    public static class PlayerPrefs
    {
        static string loadedFrom;
        static Dictionary<string, string> values = new Dictionary<string, string>();
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");
        static Dictionary<string, string> Values
        {
            get
            {
                if (loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                        foreach (var line in File.ReadAllLines(FilePath))
                        {
                            int i = line.IndexOf('\t');
                            if (i > 0) values[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
                        }
                }
                return values;
            }
        }
        /// <summary>
        /// Every change is written to the file at once, whereas Unity keeps changes in memory until
        /// PlayerPrefs.Save is called or the application quits.
        /// </summary>
        static void Set(string key, string v)
        {
            Values[key] = v;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
        }
        public static void SetInt(string key, int v) => Set(key, "i" + v.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float v) => Set(key, "f" + v.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string v) => Set(key, "s" + v);
        public static int GetInt(string key, int def = 0) => Values.TryGetValue(key, out var v) && v[0] == 'i' ? int.Parse(v.Substring(1), CultureInfo.InvariantCulture) : def;
        public static string GetString(string key, string def = "") => Values.TryGetValue(key, out var v) && v[0] == 's' ? v.Substring(1) : def;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Set("", ""); Values.Remove(""); }
    }

    public enum SystemLanguage { Chinese, ChineseSimplified, ChineseTraditional, English }

    public static class Application
    {
        public const string PersistentDataPathVariable = "UNITY_PERSISTENT_DATA_PATH";
        public static string persistentDataPath =>
            Environment.GetEnvironmentVariable(PersistentDataPathVariable) ??
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "construction-trucks");
        /// <summary>
        /// This is a fixed value here, where Unity returns the bundle identifier from the player
        /// settings.
        /// </summary>
        public static string identifier => "com.example.constructiontrucks";
        public static SystemLanguage systemLanguage = Host.LanguageFromCulture(CultureInfo.CurrentUICulture);
        /// <summary>
        /// The address is only logged here, where Unity opens it in the system's browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
    }

    public static class Debug
    {
        public static readonly List<string> lines = new List<string>();
        public static void Log(object m) => Write(m?.ToString() ?? "Null");
        public static void LogFormat(string f, params object[] a) => Write(string.Format(f, a));
        public static void LogWarning(object m) => Write("warning: " + m);
        public static void LogError(object m) => Write("error: " + m);
        public static void LogException(Exception e) => Write("exception: " + e);
        static void Write(string s) { lines.Add(s); if (Host.Echo) Console.WriteLine(s); }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1920 by 1080 here, where Unity reports the current window or
        /// display size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    // One pointer, which is also the single touch.
    public static class Input
    {
        static Vector3 hostPos, pos;
        static bool hostDown, down, wasDown;
        internal static void BeginFrame() { wasDown = down; pos = hostPos; down = hostDown; }
        internal static void Set(Vector3 screen, bool pressed) { hostPos = screen; hostDown = pressed; }
        internal static void Release() { hostDown = down = wasDown = false; }
        public static Vector3 mousePosition => pos;
        /// <summary>
        /// Only button 0 is known here; Unity also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int b) => b == 0 && down;
        public static bool GetMouseButtonDown(int b) => b == 0 && down && !wasDown;
        public static bool GetMouseButtonUp(int b) => b == 0 && !down && wasDown;
        /// <summary>
        /// The pointer counts as a touch here, where Unity gives no touches for a mouse.
        /// </summary>
        public static int touchCount => down ? 1 : 0;
    }

    // An orthographic camera looking along +z; the screen spans 2 * orthographicSize world units high.
    public class Camera : Behaviour
    {
        /// <summary>
        /// It starts at 5.4 here, where a new Unity camera has orthographicSize 5.
        /// </summary>
        public float orthographicSize = 5.4f;
        /// <summary>
        /// It falls back to any camera here, where Unity gives null when no enabled camera is
        /// tagged MainCamera.
        /// </summary>
        public static Camera main =>
            Engine.liveObjects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled)
            ?? Object.FindObjectOfType<Camera>();
        float PixelsPerUnit => Screen.height / (2 * orthographicSize);
        /// <summary>
        /// Only the camera's position and orthographicSize are used; Unity also applies the
        /// camera's rotation.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            var c = transform.position;
            return new Vector3(c.x + (s.x - Screen.width / 2f) / PixelsPerUnit, c.y + (s.y - Screen.height / 2f) / PixelsPerUnit, c.z + s.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var c = transform.position;
            return new Vector3((w.x - c.x) * PixelsPerUnit + Screen.width / 2f, (w.y - c.y) * PixelsPerUnit + Screen.height / 2f, w.z - c.z);
        }
    }

    /// <summary>
    /// For the host program only (the example and the tests): registers scenes and prefabs, runs frames
    /// and moves the pointer. The game's scripts never call it.
    /// </summary>
    public static class Host
    {
        public static bool Echo = true;
        internal static IEnumerable<GameObject> AssetRoots => assets.Where(g => !g.destroyed && g.isAsset);
        static readonly List<GameObject> assets = new List<GameObject>();
        internal static void TrackAsset(GameObject g) { if (g.isAsset) assets.Add(g); }

        public static void RegisterScene(string name, Action build) => Engine.sceneBuilders[name] = build;
        /// <summary>The builder makes one root GameObject; it is built once, on first load, as an asset.</summary>
        public static void RegisterPrefab(string path, Action build) { Resources.prefabs[path] = build; Resources.builtPrefabs.Remove(path); }
        /// <summary>Clears every object, coroutine, tween and timer, and the clock.</summary>
        public static void Reset() { Engine.Reset(); assets.Clear(); Resources.builtPrefabs.Clear(); Debug.lines.Clear(); }
        public static void LoadScene(string name) { Engine.pendingScene = name; Engine.LoadNow(); }
        public static void Frame() => Engine.Frame();
        public static void Run(float seconds) { int n = Mathf.RoundToInt(seconds / Time.fixedDeltaTime); for (int i = 0; i < n; i++) Engine.Frame(); }
        public static string ActiveScene => Engine.activeScene;
        /// <summary>Moves the pointer to a world point as the main camera shows it.</summary>
        public static void Pointer(Vector2 world, bool pressed)
        {
            var cam = Camera.main;
            Input.Set(cam != null ? cam.WorldToScreenPoint(world) : (Vector3)world, pressed);
        }
        internal static SystemLanguage LanguageFromCulture(CultureInfo c) =>
            c.Name.StartsWith("zh") ? (c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified) : SystemLanguage.English;
    }
}

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screen, Camera cam, out Vector2 local)
        {
            var world = cam != null ? cam.ScreenToWorldPoint(screen) : (Vector3)screen;
            local = rect.InverseTransformPoint(world);
            return true;
        }
    }

    /// <summary>A real HTTP GET through the proxy that HTTP_PROXY names, read at each request; with none set,
    /// nothing is sent and the request fails. A coroutine yielding it resumes once it is answered (the frame
    /// waits for the answer).</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        sealed class EnvProxy : System.Net.IWebProxy
        {
            internal static Uri Address => (Environment.GetEnvironmentVariable("HTTP_PROXY") ?? Environment.GetEnvironmentVariable("http_proxy")) is string p && p != ""
                ? new Uri(p.Contains("://") ? p : "http://" + p) : null;
            public System.Net.ICredentials Credentials { get; set; }
            public Uri GetProxy(Uri u) => Address;
            public bool IsBypassed(Uri u) => false;
        }
        static readonly System.Net.Http.HttpClient client = new System.Net.Http.HttpClient(new System.Net.Http.HttpClientHandler { Proxy = new EnvProxy() }) { Timeout = TimeSpan.FromSeconds(30) };
        readonly System.Threading.Tasks.Task task;
        public string url { get; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string error { get; private set; }
        public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        public bool isDone => task.IsCompleted;
        public override bool keepWaiting { get { task.Wait(); return false; } }
        public WWW(string url)
        {
            this.url = url;
            if (EnvProxy.Address == null) { error = "no HTTP_PROXY set: nothing is sent"; task = System.Threading.Tasks.Task.CompletedTask; return; }
            task = System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    using (var resp = await client.GetAsync(url))
                    {
                        bytes = await resp.Content.ReadAsByteArrayAsync();
                        foreach (var h in resp.Headers.Concat(resp.Content.Headers)) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                        if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    }
                }
                catch (Exception e) { error = e.Message; }
            });
        }
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
        /// <summary>
        /// It does nothing here, where Unity's Dispose aborts a request still in progress.
        /// </summary>
        public void Dispose() { }
    }
}
