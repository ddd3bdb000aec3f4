using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the game's small views (gold counter, coin, level-up page, rating prompt, screen lock)
/// under the parent given, usually the scene's Canvas, and places particle prefabs. Positions are
/// in canvas pixels from the parent's centre.
/// </summary>
public class UIManager
{
    private static UIManager _instance;

    public static UIManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new UIManager();
            }
            return _instance;
        }
    }

    private GameObject screenLock;

    /// <summary>
    /// The gold counter `gold` under parent: its coin icon `pos`, where flying coins land, and the
    /// gold number. Where parent already holds one, only the number is refreshed.
    /// </summary>
    public void ShowGoldPage(Transform parent)
    {
        Transform gold = parent.Find("gold");
        if (gold == null)
        {
            GameObject page = NewUI("gold", parent, new Vector2(-800, 460), new Vector2(260, 100));
            AddImage(page, "Image/UI/gold_bg", false);
            AddImage(NewUI("pos", page.transform, new Vector2(-80, 0), new Vector2(80, 80)), "Image/UI/coin", false);
            AddText(NewUI("num", page.transform, new Vector2(40, 0), new Vector2(160, 80)), "", 50);
            gold = page.transform;
        }
        gold.GetComponentInChildren<Text>().text = GameData.Instance.GetGoldNum().ToString();
    }

    /// <summary>
    /// A big coin `coin` in the middle of parent, inside the returned page, which the caller flies
    /// and removes.
    /// </summary>
    public GameObject ShowCoin(Transform parent)
    {
        GameObject page = NewUI("coinPage", parent, Vector2.zero, new Vector2(300, 300));
        AddImage(NewUI("coin", page.transform, Vector2.zero, new Vector2(300, 300)), "Image/UI/coin", false);
        return page;
    }

    public GameObject ShowLevelUpInCanvas(Transform parent)
    {
        GameObject page = NewUI("levelUp", parent, Vector2.zero, new Vector2(800, 500));
        AddImage(page, "Image/UI/levelup", false);
        AddText(NewUI("txt_levelup", page.transform, Vector2.zero, new Vector2(700, 150)), LanguageManager.instance.GetTargetStr("Level Up"), 90);
        return page;
    }

    /// <summary>
    /// The rating prompt: over a backdrop that takes every touch, Rate Us asks the store to rate
    /// the game, Later closes the prompt.
    /// </summary>
    public GameObject ShowLorroFenEvalute(Transform parent)
    {
        GameObject page = NewFullScreen("evalute", parent, new Color(0, 0, 0, 0.5f));
        GameObject panel = NewUI("panel", page.transform, Vector2.zero, new Vector2(900, 600));
        AddImage(panel, "Image/UI/evalute_bg", true);
        AddText(NewUI("txt_info", panel.transform, new Vector2(0, 100), new Vector2(800, 200)), LanguageManager.instance.GetTargetStr("Do you like this game? Please rate it!"), 50);
        AddButton(panel.transform, "btn_rate", new Vector2(-200, -180), "Rate Us", () =>
        {
            Object.Destroy(page);
            AnalyAdapter.getInstance().rateus();
        });
        AddButton(panel.transform, "btn_later", new Vector2(200, -180), "Later", () =>
        {
            Object.Destroy(page);
        });
        return page;
    }

    /// <summary>
    /// Covers the Canvas with a clear image that takes every touch, so no button under it can be
    /// pressed; it lifts after time seconds, or, for a negative time, at UnlockScreen.
    /// </summary>
    public void LockScreen(float time)
    {
        if (screenLock == null)
        {
            screenLock = NewFullScreen("LockScreen", GameObject.Find("Canvas").transform, new Color(0, 0, 0, 0));
        }
        screenLock.transform.SetAsLastSibling();
        if (time >= 0)
        {
            ScheduleManager.Schedule(UnlockScreen, time);
        }
    }

    public void UnlockScreen()
    {
        if (screenLock != null)
        {
            Object.Destroy(screenLock);
            screenLock = null;
        }
    }

    /// <summary>
    /// Makes the prefab at path under parent (or at the top of the scene) at the world position
    /// given, and plays its Particle2DSystems.
    /// </summary>
    public GameObject ShowParticle(Transform parent, Vector3 position, string path)
    {
        GameObject go = MakePrefab(parent, position, path);
        if (go != null)
        {
            foreach (Particle2DSystem particle in go.GetComponentsInChildren<Particle2DSystem>())
            {
                particle.Play();
            }
        }
        return go;
    }

    /// <summary>
    /// As ShowParticle, for a prefab of ParticleSystems.
    /// </summary>
    public GameObject ShowParticle3D(Transform parent, Vector3 position, string path)
    {
        GameObject go = MakePrefab(parent, position, path);
        if (go != null)
        {
            foreach (ParticleSystem particle in go.GetComponentsInChildren<ParticleSystem>())
            {
                particle.Play();
            }
        }
        return go;
    }

    private GameObject MakePrefab(Transform parent, Vector3 position, string path)
    {
        GameObject prefab = Resources.Load<GameObject>(path);
        if (prefab == null)
        {
            Debug.LogError("UIManager: no prefab at " + path);
            return null;
        }
        GameObject go = Object.Instantiate(prefab);
        go.transform.SetParent(parent, false);
        go.transform.position = position;
        go.SetActive(true);
        return go;
    }

    public GameObject NewUI(string name, Transform parent, Vector2 position, Vector2 size)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        RectTransform rect = go.GetComponent<RectTransform>();
        rect.SetParent(parent, false);
        rect.anchoredPosition = position;
        rect.sizeDelta = size;
        return go;
    }

    public GameObject NewFullScreen(string name, Transform parent, Color color)
    {
        GameObject go = NewUI(name, parent, Vector2.zero, Vector2.zero);
        RectTransform rect = go.GetComponent<RectTransform>();
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        Image image = go.AddComponent<Image>();
        image.color = color;
        image.raycastTarget = true;
        return go;
    }

    public Image AddImage(GameObject go, string sprite, bool raycastTarget)
    {
        Image image = go.AddComponent<Image>();
        image.sprite = Resources.Load<Sprite>(sprite);
        image.raycastTarget = raycastTarget;
        return image;
    }

    public Text AddText(GameObject go, string text, int fontSize)
    {
        Text label = go.AddComponent<Text>();
        label.font = LanguageManager.instance.GetFont();
        label.fontSize = fontSize;
        label.alignment = TextAnchor.MiddleCenter;
        label.raycastTarget = false;
        label.text = text;
        return label;
    }

    public void AddButton(Transform parent, string name, Vector2 position, string key, UnityAction onClick)
    {
        GameObject go = NewUI(name, parent, position, new Vector2(300, 120));
        Button button = go.AddComponent<Button>();
        button.targetGraphic = AddImage(go, "Image/UI/button", true);
        button.onClick.AddListener(() => AudioPlayer.Instance.PlayUIButtonSound());
        button.onClick.AddListener(onClick);
        AddText(NewUI("text", go.transform, Vector2.zero, new Vector2(280, 100)), LanguageManager.instance.GetTargetStr(key), 50);
    }
}
