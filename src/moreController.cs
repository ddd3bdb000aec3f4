/*
 * Builds a scrollable list of game cells from a JSON list and animates the entry button. Start
 * reads the JSON from persistentDataPath when moreInfo reports the update finished or the file
 * exists, and otherwise from a bundled TextAsset. isloaded records which source was used and
 * decides whether cell images come from local PNG files or Resources. Start then sizes a
 * horizontal or vertical content area for the screen orientation and creates one cell per entry.
 * Each cell gets localized text and a store button, and its icon sprite is collected. Update then
 * cycles the entry button through those icons every three seconds with a flip tween.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System.IO;
using DG.Tweening;
using UnityEngine.Events;

public class moreController : MonoBehaviour {

    /// <summary>
    /// Resources path of the cell prefab that is instantiated once per JSON entry.
    /// </summary>
    private string PrefabPath = "MoreImage/Prefab/cell";

    private string AppStoreURL = "https://itunes.apple.com/cn/app/id";
    private string GooglePlayURL = "https://play.google.com/store/apps/details?id=";

    /// <summary>
    /// Used as Resources folders when isloaded is false, and as relative folders under
    /// persistentDataPath when it is true.
    /// </summary>
    private string bgPath = "MoreImage/bg/";
    private string logoPath = "MoreImage/logo/";

    private string saveiconBgPath = "/MoreImage/iconbg/";

    private string jsonStr;
    private Transform currentContent;
    /// <summary>
    /// True only when the JSON came from the file in persistentDataPath; it selects LoadBgFromLocal
    /// and LoadLogoFromLocal over Resources.Load.
    /// </summary>
    private bool isloaded;

    /// <summary>
    /// Icon sprites in cell order; Update cycles through them on btn_more.
    /// </summary>
    private List<Sprite> allSprite = new List<Sprite>();
    private float timer;
    private int currentBgNum;
    public bool isConfirm;

    private static string localTxTpath = "/more.txt";
    private string moreUrl;

    protected ParentalGate parentalGate;

    // Use this for initialization
    void Start () {

        // Overrides the static default so the file read here has the same name that moreInfo
        // writes.
        localTxTpath = "/more_googleplay.txt";

        transform.Find("btn_more").GetComponent<Image>().sprite = Resources.Load<Sprite>("MoreImage/logo/space");
        transform.Find("bg").gameObject.SetActive(true);

        // moreInfo sets isFinishUpdate either after writing this file or when the stored version
        // already matched, so this branch reads it without an existence check.
        if (moreInfo.instance.isFinishUpdate)
        {
            StreamReader streamReader = new FileInfo(Application.persistentDataPath + localTxTpath).OpenText();
            jsonStr = streamReader.ReadToEnd();
            streamReader.Close();
            streamReader.Dispose();
            isloaded = true;
        }
        else if(File.Exists(Application.persistentDataPath + localTxTpath))
        {
            StreamReader streamReader = new FileInfo(Application.persistentDataPath + localTxTpath).OpenText();
            jsonStr = streamReader.ReadToEnd();
            streamReader.Close();
            streamReader.Dispose();
            isloaded = true;
            Debug.Log(jsonStr);
        }
        else
        {
            // Falls back to the bundled copy; isloaded stays false, so cell images load from
            // Resources.
            TextAsset txtasset=Resources.Load<TextAsset>("MoreImage/more_googleplay");
            jsonStr =txtasset.text;
            Debug.Log(jsonStr);
        }



        var jsonDataMain = JsonMapper.ToObject(jsonStr);
        int count = jsonDataMain.Count;

        if (Screen.width>Screen.height)
        {

            currentContent = transform.Find("more/Rect/Content_h").transform;
        // Landscape lays cells out in two rows, so the column count is count/2 rounded up. For 5
        // entries, len is 3, the width is 480*3+200 = 1640, and the anchored x is half of that,
        // 820.
        int len = (count % 2 == 1) ? (count / 2 + 1) : (count / 2);
            currentContent.GetComponent<RectTransform>().sizeDelta = new Vector2(480 * len+200, 819);
        currentContent.GetComponent<RectTransform>().anchoredPosition = new Vector2((480 * len+200) / 2, 0);
        transform.Find("more/Rect").GetComponent<ScrollRect>().horizontal = true;

            transform.Find("btn_more").transform.localScale = Vector3.one;
            transform.Find("more/btn_quit").transform.localScale = Vector3.one;
            transform.Find("bg").transform.localScale = Vector3.one;
        }else
        {
            currentContent = transform.Find("more/Rect/Content_v").transform;
            // Portrait uses two columns, so the row count is count/2 rounded up. For 4 entries,
            // the height is 400*2+200 = 1000 and the anchored y is -500. Buttons and background
            // are also scaled to 1.4.
            int len = (count % 2 == 1) ? (count / 2 + 1) : (count / 2);

            currentContent.GetComponent<RectTransform>().sizeDelta = new Vector2( 984,400 * len+200);
            currentContent.GetComponent<RectTransform>().anchoredPosition = new Vector2(25, -(400 * len + 200)/2 );
            transform.Find("more/Rect").GetComponent<ScrollRect>().vertical = true;

            transform.Find("btn_more").transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
            transform.Find("more/btn_quit").transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
            transform.Find("bg").transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
        }

        // Set after choosing Content_h or Content_v so the ScrollRect scrolls the container that
        // will hold the cells.
        transform.Find("more/Rect").GetComponent<ScrollRect>().content = currentContent.GetComponent<RectTransform>();



        Font font;
        // Both Chinese variants share one font; every other language uses the English font.
        if (LanguageManager.instance.GetLanguageName() == "ChineseSimplified" || LanguageManager.instance.GetLanguageName() == "ChineseTraditional")
        {
            font = Resources.Load("Font/ChineseSimplified") as Font;
        }
        else
        {
            font = Resources.Load("Font/English") as Font;
        }

        for (int i = 0; i < jsonDataMain.Count; i++)
        {
            GameObject go = Resources.Load(PrefabPath) as GameObject;
            go = Instantiate(go);
            go.transform.SetParent(currentContent);
            // SetParent keeps world scale by default, so the local scale is reset to 1 after
            // reparenting.
            go.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            if (!isloaded)
            {
                go.transform.Find("bg_game").GetComponent<Image>().sprite = Resources.Load<Sprite>(bgPath + jsonDataMain[i]["mainID"].ToString());
                go.transform.Find("bg_icon").GetComponent<Image>().sprite = Resources.Load<Sprite>(logoPath + jsonDataMain[i]["mainID"].ToString());
            }
            else
            {
                go.transform.Find("bg_game").GetComponent<Image>().sprite = LoadBgFromLocal(jsonDataMain[i]["mainID"].ToString());
                go.transform.Find("bg_icon").GetComponent<Image>().sprite = LoadLogoFromLocal(jsonDataMain[i]["mainID"].ToString());
            }

            allSprite.Add(go.transform.Find("bg_icon").GetComponent<Image>().sprite);

            go.transform.Find("bg_download/txt_download").GetComponent<Text>().font = font;
            go.transform.Find("txt_info").GetComponent<Text>().font = font;
            // Naming the cell after its mainID matches the image file names used for its sprites.
            go.name = jsonDataMain[i]["mainID"].ToString();


            if (LanguageManager.instance.GetLanguageName() == "ChineseSimplified" || LanguageManager.instance.GetLanguageName() == "ChineseTraditional")
            {
                go.transform.Find("txt_info").GetComponent<Text>().text = jsonDataMain[i]["ChineseInfo"].ToString();
                go.transform.Find("bg_download/txt_download").GetComponent<Text>().text = "下载";
            }
            else
            {
                go.transform.Find("txt_info").GetComponent<Text>().text = jsonDataMain[i]["EnglishInfo"].ToString();
                go.transform.Find("bg_download/txt_download").GetComponent<Text>().text = "Download";
            }
            // Copied into a per-iteration local so each click handler captures its own id, rather
            // than reading jsonDataMain[i] after the loop has finished.
            string tempId = jsonDataMain[i]["DownLoadPath"].ToString();
            go.transform.Find("btn_more").GetComponent<Button>().onClick.AddListener(() =>
            {
                Application.OpenURL(GooglePlayURL+tempId);
            });

        }

        // The entry button opens the "more" panel and the quit button hides it; both play the UI
        // click sound first.
        transform.Find("btn_more").GetComponent<Button>().onClick.AddListener(() => {
            AudioPlayer.Instance.PlayUIButtonSound();
            transform.Find("more").gameObject.SetActive(true);
        });

        transform.Find("more/btn_quit").GetComponent<Button>().onClick.AddListener(() =>
        {
            AudioPlayer.Instance.PlayUIButtonSound();
            backMore();
        });
    }

    void Update()
    {
        // Time accumulates until it reaches 3 seconds, then resets to 0 and drops any overshoot.
        if (timer < 3)
        {
            timer += Time.deltaTime;

        }
        else
        {
            timer = 0;
            // The index wraps to 0 after the last icon. Because it starts at 0, the first switch
            // shows icon 1: with 3 icons the order is 1, 2, 0, 1 and so on.
            if (currentBgNum == allSprite.Count - 1)
            {
                currentBgNum = 0;
            }
            else
            {
                currentBgNum++;
            }

            transform.Find("btn_more").GetComponent<Image>().sprite = allSprite[currentBgNum];
            // Turning the button edge-on (90 degrees about Y) and tweening it back to 0 over 0.5
            // seconds makes the new icon appear to flip in.
            transform.Find("btn_more").GetComponent<RectTransform>().rotation = Quaternion.Euler(new Vector3(0,90,0));
            transform.Find("btn_more").GetComponent<RectTransform>().DORotateQuaternion(Quaternion.Euler(new Vector3(0, 0, 0)), 0.5f);

        }
    }

    private void backMore()
    {
        transform.Find("more").gameObject.SetActive(false);
    }

    /// <summary>
    /// Reads persistentDataPath + "/" + bg folder + name + ".png"; bgPath has no leading slash,
    /// hence the added "/". LoadImage resizes the texture to the PNG's own size, so the 434x240
    /// start size is replaced. The sprite covers the whole decoded image with a centered pivot.
    /// </summary>
    private Sprite LoadBgFromLocal(string texName)
    {
        FileStream fs = new FileStream(Application.persistentDataPath + "/" + bgPath + texName + ".png", FileMode.Open, FileAccess.Read);
        fs.Seek(0, SeekOrigin.Begin);
        byte[] bytes = new byte[fs.Length];
        fs.Read(bytes, 0, (int)fs.Length);
        fs.Close();
        fs.Dispose();
        fs = null;

        int texHeight = 240;
        int texWidth = 434;
        Texture2D texture = new Texture2D(texWidth, texHeight, TextureFormat.RGB24, false);
        texture.LoadImage(bytes);
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// Same as LoadBgFromLocal, but reads from the logo folder and starts with a 108x108 texture.
    /// </summary>
    private Sprite LoadLogoFromLocal(string texName)
    {
        FileStream fs = new FileStream(Application.persistentDataPath + "/" + logoPath + texName + ".png", FileMode.Open, FileAccess.Read);
        fs.Seek(0, SeekOrigin.Begin);
        byte[] bytes = new byte[fs.Length];
        fs.Read(bytes, 0, (int)fs.Length);
        fs.Close();
        fs.Dispose();
        fs = null;

        int texHeight = 108;
        int texWidth = 108;
        Texture2D texture = new Texture2D(texWidth, texHeight, TextureFormat.RGB24, false);
        texture.LoadImage(bytes);
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// Takes a full file path, unlike the two loaders above, which build paths under
    /// persistentDataPath.
    /// </summary>
    private Sprite loadImage(string imagePath)
    {
        FileStream fs = new FileStream(imagePath, FileMode.Open, FileAccess.Read);
        fs.Seek(0, SeekOrigin.Begin);
        byte[] bytes = new byte[fs.Length];
        fs.Read(bytes, 0, (int)fs.Length);
        fs.Close();
        fs.Dispose();
        fs = null;

        int texHeight = 108;
        int texWidth = 108;
        Texture2D texture = new Texture2D(texWidth, texHeight, TextureFormat.RGB24, false);
        texture.LoadImage(bytes);
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// Opens moreUrl, then unsubscribes both handlers and destroys the gate object so its events
    /// cannot reach this component again.
    /// </summary>
    private void OnParentAgree()
    {
        OpenWebPage.instance.OpenPage(moreUrl);
        parentalGate.onParentAgree -= OnParentAgree;
        parentalGate.onParentNotAgree -= OnParentNotAgree;
        Destroy(parentalGate.gameObject);

    }

    /// <summary>
    /// Declining performs the same cleanup as agreeing, without opening any page.
    /// </summary>
    private void OnParentNotAgree()
    {
        parentalGate.onParentAgree -= OnParentAgree;
        parentalGate.onParentNotAgree -= OnParentNotAgree;
        Destroy(parentalGate.gameObject);

    }
}
