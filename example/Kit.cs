using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small makers for the scene and prefab builders: plain objects, sprites, UI pieces and buttons.
/// UI positions and sizes are in canvas pixels; world positions in world units.
/// </summary>
public static class Kit
{
    public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    public static T Add<T>(GameObject go, Action<T> set = null) where T : Component
    {
        var c = go.AddComponent<T>();
        set?.Invoke(c);
        return c;
    }

    /// <summary>A sprite object; the sprite is the placeholder named after the last part of the path.</summary>
    public static GameObject SpriteObj(string name, Transform parent, float x, float y, string spritePath = null, int order = 0)
    {
        var go = Obj(name, parent, x, y);
        Add<SpriteRenderer>(go, r => { r.sprite = Resources.Load<Sprite>(spritePath ?? "Image/" + name); r.sortingOrder = order; });
        return go;
    }

    public static BoxCollider2D Box(GameObject go, float w, float h, bool trigger = false, float ox = 0, float oy = 0) =>
        Add<BoxCollider2D>(go, c => { c.size = new Vector2(w, h); c.isTrigger = trigger; c.offset = new Vector2(ox, oy); });

    /// <summary>The main camera and the screen-space Canvas (1920 x 1080 pixels over the camera's view).</summary>
    public static Transform CameraAndCanvas(float camX = 0, float camY = 0)
    {
        var cam = Obj("Main Camera", null, camX, camY);
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(camX, camY, -10);
        Add<Camera>(cam);
        var canvas = Obj("Canvas");
        var rt = canvas.AddComponent<RectTransform>();
        rt.sizeDelta = new Vector2(Screen.width, Screen.height);
        Add<Canvas>(canvas);
        return canvas.transform;
    }

    public static GameObject UI(string name, Transform parent, float x, float y, float w = 100, float h = 100)
    {
        var go = new GameObject(name);
        var rt = go.AddComponent<RectTransform>();
        rt.SetParent(parent, false);
        rt.anchoredPosition = new Vector2(x, y);
        rt.sizeDelta = new Vector2(w, h);
        return go;
    }

    public static Image Img(string name, Transform parent, float x, float y, float w = 100, float h = 100, string spritePath = null)
    {
        var go = UI(name, parent, x, y, w, h);
        return Add<Image>(go, i => i.sprite = Resources.Load<Sprite>(spritePath ?? "Image/" + name));
    }

    public static Text Txt(string name, Transform parent, float x = 0, float y = 0, string text = "")
    {
        var go = UI(name, parent, x, y, 300, 80);
        return Add<Text>(go, t => t.text = text);
    }

    /// <summary>A button wired, as the scene file would, to a method of a script (with the button as its
    /// argument where the method takes one).</summary>
    public static Button Btn(string name, Transform parent, float x, float y, Component target, string method, float w = 150, float h = 150)
    {
        var img = Img(name, parent, x, y, w, h);
        var b = Add<Button>(img.gameObject, btn => btn.targetGraphic = img);
        if (target != null) b.onClick.AddPersistentListener(target, method, b);
        return b;
    }
}
