/*
 * Lets the player move collected toys between a scrolling list and a set of shelf slots, saving
 * each toy's placement in PlayerPrefs. Start reads toy names from the "AllToys" string array and
 * clones a hidden template into list items named by index. It then sizes and places the list
 * content and fills list icons and shelves from the saved "ToyN_Place" and "ToyN_Index" keys. An
 * upward drag from the list drops a toy on the nearest empty shelf within 1.5 units. A drag from a
 * shelf drops it into the nearest hidden list icon within 1 unit. Each Toy component carries the
 * allToys index that names its keys and moves with the sprite.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class PutToy : MonoBehaviour
{
    /// <summary>
    /// Each child needs UGUIDrag, Image, Toy and an "icon" child, and a name that parses as an int.
    /// An inactive child counts as an empty slot.
    /// </summary>
    public Transform shelves;
    // 可以拖动的区域
    protected Transform itemsParent;
    protected Transform scrollItem;

    public UnityAction<Transform, int> onClickItem;

    private Transform scrollRect; //ScrollRect
    private string[] allToys;

    void Awake()
    {
    }

    void Start()
    {
        AudioPlayer.Instance.PlayBgMusic("bgm_game4");
        // The order of this array defines toy ids: toy i is stored under keys beginning "Toy" + i.
        allToys = PlayerPrefsX.GetStringArray("AllToys");
        scrollRect = transform.Find("ItemView/box1/ScrollRect");
        itemsParent = scrollRect.GetComponent<ScrollRect>().content;
        scrollItem = scrollRect.Find("ItemPrefab");
        // The template is hidden so only its clones appear in the list.
        scrollItem.gameObject.SetActive(false);

        InitItems();
        foreach (Transform shelf in shelves)
        {
            UGUIDrag uguiDrag = shelf.GetComponent<UGUIDrag>();
            uguiDrag.OnPrevBeginDragAction += OnPrevBeginDragInShelves;
            uguiDrag.OnEndDragAction += OnEndDragInShelves;
        }
        
        ShowItemInScrollRect();
        ShowItemInShelves();
    }

    void Update()
    {
    }

    void OnDestroy()
    {
    }

    /// <summary>
    /// InitItems makes one list item per toy and stops at the first toy whose sprite fails to load.
    /// Icons start hidden; ShowItemInScrollRect decides which become visible.
    /// </summary>
    protected void InitItems()
    {
        Transform item = null;

        for (int i = 0; i < allToys.Length; i++)
        {
            Sprite sprite = GetIconSprite(i);
            if (sprite == null)
            {
                break;
            }

            var itemGo = Instantiate(scrollItem.gameObject);
            item = itemGo.transform;
            item.SetParent(itemsParent);
            item.localScale = Vector3.one;

            item.name = i.ToString();
            itemGo.SetActive(true);

            itemGo.GetComponent<RectTransform>().SetLocalPosZ(0);

            Transform icon = item.Find("icon");
            icon.GetComponentInChildren<Image>().sprite = sprite;
            icon.GetComponentInChildren<Image>().SetNativeSize();
            icon.gameObject.SetActive(false);
            UGUIDrag uguiDrag = icon.GetComponent<UGUIDrag>();
            uguiDrag.DragValidCheckEvent += DragValidCheck;
            uguiDrag.OnPrevBeginDragAction += OnPrevBeginDrag;
            uguiDrag.OnEndDragAction += OnEndDrag;
            uguiDrag.isDragOriginPoint = true;
            // The drag offset is half the sprite width, with a floor of 100. A 300-pixel-wide
            // sprite gives -150; an 80-pixel one gives -100.
            float xOffset = 0;
            if (sprite.textureRect.width < 100)
            {
                xOffset = -100;
            }
            else
            {
                xOffset = -(sprite.textureRect.width) / 2;
            }

            uguiDrag.dragOffset = new Vector2(xOffset, 0);
        }

        GridLayoutGroup gridLayoutGroup = itemsParent.GetComponent<GridLayoutGroup>();
        RectTransform itemsParentRect = itemsParent.GetComponent<RectTransform>();
        if (scrollRect.GetComponent<ScrollRect>().horizontal)
        {
            // The content length is the toy count times cell plus spacing, plus both paddings. For
            // example, 5 toys with cell 200, spacing 20 and padding 10 + 10 gives 5 × 220 + 20 =
            // 1120.
            itemsParentRect.sizeDelta = new Vector2(allToys.Length * (gridLayoutGroup.cellSize.x + gridLayoutGroup.spacing.x) + gridLayoutGroup.padding.left + gridLayoutGroup.padding.right, gridLayoutGroup.cellSize.y);
        }
        else if (scrollRect.GetComponent<ScrollRect>().vertical)
        {
            itemsParentRect.sizeDelta = new Vector2(gridLayoutGroup.cellSize.x, 
                allToys.Length*(gridLayoutGroup.cellSize.y + gridLayoutGroup.spacing.y) + gridLayoutGroup.padding.top + gridLayoutGroup.padding.bottom);
        }

        // 重要：ScrollRect上的Pivot只有在垂直滑动才是自上而下。
        Vector2 pivot = Vector2.zero;
        if (scrollRect.GetComponent<ScrollRect>().horizontal)
        {
            pivot.x = 0;
            pivot.y = 0.5f;
        }
        else if (scrollRect.GetComponent<ScrollRect>().vertical)
        {
            pivot.x = 0.5f;
            pivot.y = 1;
        }
        
        // Anchors are set to the pivot point, so anchoredPosition is the offset between matching
        // points: left-middle for horizontal, top-centre for vertical.
        itemsParentRect.pivot = pivot;
        itemsParentRect.anchorMin = pivot;
        itemsParentRect.anchorMax = pivot;
        
        // 当前内容的起始点
        Vector3 itemsPos = itemsParentRect.anchoredPosition;
        if (scrollRect.GetComponent<ScrollRect>().horizontal)
        {
            itemsPos.x = scrollRect.GetComponent<RectTransform>().rect.width - itemsParentRect.rect.width;
        }
        else if (scrollRect.GetComponent<ScrollRect>().vertical)
        {
            itemsPos.y = scrollRect.GetComponent<RectTransform>().rect.height;
        }

        // Only y from this position survives. The next assignment sets x to 0, which with pivot
        // and anchor at x 0 puts a horizontal list at its left end.
        itemsParentRect.anchoredPosition = itemsPos;

        //初始化为ScrollRect顶部
        itemsParentRect.anchoredPosition = new Vector2(0, itemsPos.y);
    }

    protected virtual string GetLevelFolderName()
    {
        return null;
    }

    /// <summary>
    /// A null return ends the item loop in InitItems.
    /// </summary>
    protected virtual Sprite GetIconSprite(int idx)
    {
        return Resources.Load<Sprite>("Image/Dollmachine/" + allToys[idx]);
    }

    /// <summary>
    /// 展示玩具在展示台上
    /// </summary>
    private void ShowItemInScrollRect()
    {
        // A toy with no saved place defaults to the list. Its saved index picks the list item by
        // name, and -1 means toy i uses item i; for example, toy 2 saved with index 4 shows in
        // item "4".
        int toyIndex = -1;
        for (int i = 0; i < allToys.Length; i++)
        {
            string key = "Toy" + i;
            if (PlayerPrefs.GetString(key + "_Place", "ScrollRect") == "ScrollRect")
            {
                toyIndex = PlayerPrefs.GetInt(key + "_Index", -1);
                if (toyIndex == -1)
                {
                    toyIndex = i;
                }
                var toyItem = itemsParent.Find(toyIndex.ToString()).Find("icon").GetComponent<Image>();
                toyItem.sprite = Resources.Load<Sprite>("Image/Dollmachine/" + allToys[i]);
                toyItem.SetNativeSize();
                toyItem.gameObject.SetActive(true);

                // The icon gets toy i's id, so a later drag from it saves under that toy's keys.
                toyItem.GetComponent<Toy>().id = i;
            }
        }
    }

    /// <summary>
    /// 展示玩具在展示柜上
    /// </summary>
    private void ShowItemInShelves()
    {
        // Only toys marked "Shelves" with an index of 0 or more are shown. The shelf named by the
        // index is activated, and both its own image and its icon child get the toy's sprite.
        int toyIndex = -1;
        for (int i = 0; i < allToys.Length; i++)
        {
            string key = "Toy" + i;
            if (PlayerPrefs.GetString(key + "_Place", "ScrollRect") == "Shelves")
            {
                toyIndex = PlayerPrefs.GetInt(key + "_Index", -1);
                if (toyIndex >= 0)
                {
                    Transform shelf = shelves.Find(toyIndex.ToString());
                    shelf.gameObject.SetActive(true);
                    shelf.GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/Dollmachine/" + allToys[i]);
                    shelf.GetComponent<Image>().SetNativeSize();
                    
                    shelf.Find("icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/Dollmachine/" + allToys[i]);
                    shelf.Find("icon").GetComponent<Image>().SetNativeSize();

                    shelf.GetComponent<Toy>().id = i;
                }
            }
        }
    }
    
    protected bool DragValidCheck(PointerEventData eventData)
    {
        float x1 = eventData.pressPosition.x;
        float y1 = eventData.pressPosition.y;

        float x2 = eventData.position.x;
        float y2 = eventData.position.y;

        // This is the angle of the drag from the press point, in degrees, with up as positive. For
        // a press at (0,0) and a current point at (0,10), Atan2(-10,0) is -90, negated to 90,
        // which is accepted.
        float angle = -Mathf.Atan2(y1 - y2, x1 - x2)*180.0f/Mathf.PI;
        //向上拖动
        if ((eventData.delta.y > 0) && (angle > 30) && (angle < 150))
        {
            // The drag must be within 60 degrees of straight up and moving up this frame; a
            // sideways drag at 0 or 180 degrees is rejected.
            return true;
        }
        return false;
    }

    public void OnPrevBeginDrag(UGUIDrag drag, PointerEventData data)
    {
    }

    public void OnEndDrag(UGUIDrag drag, PointerEventData data)
    {
        // 查找最近的装饰架
        Transform nearestTransform = null;
        // Only inactive shelves within 1.5 world units qualify, and the closest one wins. If none
        // qualifies, the icon returns to its slot.
        float nearestDistance = float.MaxValue;
        foreach (Transform shelf in shelves)
        {
            float distance = Vector2.Distance(drag.transform.position, shelf.position);
            // 如果近并且该shelf没有展示过
            if (distance < 1.5f && distance < nearestDistance && !shelf.gameObject.activeSelf)
            {
                nearestTransform = shelf;
                nearestDistance = distance;
            }
        }
        if (nearestTransform == null)
        {
            drag.BackPosition();
            return;
        }
        
        //显示在展示柜上
        nearestTransform.gameObject.SetActive(true);
        nearestTransform.GetComponent<Image>().sprite = drag.GetComponent<Image>().sprite;
        nearestTransform.GetComponent<Image>().SetNativeSize();
        nearestTransform.Find("icon").GetComponent<Image>().sprite = drag.GetComponent<Image>().sprite;
        nearestTransform.Find("icon").GetComponent<Image>().SetNativeSize();
        
        // 保存对应关系
        string key = "Toy" + drag.GetComponent<Toy>().id;
        // The shelf name is parsed as an int to give the saved index.
        PlayerPrefs.SetString(key+"_Place", "Shelves");
        PlayerPrefs.SetInt(key+"_Index", int.Parse(nearestTransform.name));
        // The shelf takes the toy's id, so a later move from it saves under this toy's keys.
        nearestTransform.GetComponent<Toy>().id = drag.GetComponent<Toy>().id;

        // The list icon is hidden; a toy dropped into its slot later gives it that toy's id.
        drag.gameObject.SetActive(false);
        drag.BackPosition();
        
        AudioPlayer.Instance.PlaySound("put");
        AudioPlayer.Instance.PlaySound("right2");
        {
            // The particle appears at the mouse's world position, with z fixed at 90.
            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            UIManager.instance.ShowParticle3D(null, new Vector3(pos.x, pos.y, 90), "Particle/Prefab/boomstar");
        }
    }
    
    /// <summary>
    /// 移动玩具
    /// </summary>
    public void OnPrevBeginDragInShelves(UGUIDrag drag, PointerEventData data)
    {
        // The shadow is hidden while a shelf toy is dragged and restored after the drop.
        drag.transform.Find("shadow").gameObject.SetActive(false);
    }

    public void OnEndDragInShelves(UGUIDrag drag, PointerEventData data)
    {
        Transform nearestTransform = null;
        float nearestDistance = float.MaxValue;
        foreach (Transform item in itemsParent)
        {
            Debug.Log("item: "+item);
            Debug.Log("icon: "+ item.Find("icon"));
            // Only hidden list icons within 1 world unit qualify, and the closest wins. Each list
            // item must have an "icon" child.
            float distance = Vector2.Distance(drag.transform.position, item.Find("icon").position);
            // 如果近
            if (distance < 1 && distance < nearestDistance)
            {
                var icon = item.Find("icon");
                if (icon.gameObject.activeSelf == false)
                {
                    nearestTransform = icon;
                    nearestDistance = distance;
                }
            }
        }
        
        if (nearestTransform == null)
        {
            drag.BackPosition();
            return;
        }
        
        //显示在滚动列表中
        nearestTransform.gameObject.SetActive(true);
        nearestTransform.GetComponent<Image>().sprite = drag.GetComponent<Image>().sprite;
        nearestTransform.GetComponent<Image>().SetNativeSize();
        
        // 保存对应关系
        string key = "Toy" + drag.GetComponent<Toy>().id;
        PlayerPrefs.SetString(key+"_Place", "ScrollRect");
        // The index saved is the list item's name, the icon's parent, matching how
        // ShowItemInScrollRect finds it again.
        PlayerPrefs.SetInt(key+"_Index", int.Parse(nearestTransform.parent.name));
        nearestTransform.GetComponent<Toy>().id = drag.GetComponent<Toy>().id;

        // Deactivating the shelf marks it empty again, so OnEndDrag can place another toy there.
        drag.gameObject.SetActive(false);
        drag.BackPosition();
        drag.transform.Find("shadow").gameObject.SetActive(true);
    }

    /// <summary>
    /// Leaves this screen by loading the "Dollmachine" scene.
    /// </summary>
    public void OnBtnBack(Button button)
    {
        SceneManager.LoadScene("Dollmachine");
    }
}
