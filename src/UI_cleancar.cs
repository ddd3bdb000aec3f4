/*
 * Runs the car-washing minigame. Start builds the chosen car from a prefab and shows a hint on the
 * first three visits; the tool buttons move each tool into play; Update drags the picked tool
 * under the pointer and judges it on release. Tools unlock in a fixed chain (water, bubble, spray,
 * rag, brush), and each success docks the tool in chooseUI, fades in its check mark and enables
 * the next button. Success depends on state other scripts write: DrawTexalpha's pixel count,
 * bubbleNum, waterNum and maskCollider.brushNum. The brush stage ends input and starts the reward
 * coroutine, which returns to the Start scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
public class UI_cleancar : MonoBehaviour
{
    /// <summary>
    /// Holds the tool buttons and their docked spots; each tool's "mask" child is hidden when that
    /// tool unlocks.
    /// </summary>
    public Transform chooseUI;
    /// <summary>
    /// Its first child is the spawned car, whose "water", "mud" and "mask" children the stages
    /// read.
    /// </summary>
    public Transform mainTrans;
    /// <summary>
    /// Tool being dragged; null when nothing is held.
    /// </summary>
    Transform currentTrans;
    /// <summary>
    /// Cleared after the brush stage so no more input is handled while the end sequence runs.
    /// </summary>
    private bool gameBegin = true;
    private Vector2 firstPos = Vector2.zero;
    private Vector2 tempPos = Vector2.zero;
    /// <summary>
    /// Must exceed the mud child count minus 5 for the bubble stage and be back at zero for the
    /// spray stage; it is changed outside this class.
    /// </summary>
    public int bubbleNum = 0;
    /// <summary>
    /// Raised and lowered by littlewaterCollider droplets; the rag stage passes only at zero.
    /// </summary>
    public int waterNum = 0;
    private bool isshowTip;
    void Start()
    {
        AudioPlayer.Instance.PlayBgMusic("bgm_wash");
        UIManager.instance.ShowGoldPage(transform);
        GenerateGame();
        // GetInt returns 0 for a missing key, so the click tip shows on the first three visits and
        // the saved count grows each time.
        if (PlayerPrefs.GetInt("cleanCarTip") < 3)
        {
            int tipTime = PlayerPrefs.GetInt("cleanCarTip");
            tipTime++;
            isshowTip = true;
            PlayerPrefs.SetInt("cleanCarTip", tipTime);
            Tipmanager.instance.ShowClickTip(this.chooseUI.Find("water").position);
        }
    }
    void Update()
    {
        if (gameBegin)
        {
            if (Input.GetMouseButtonDown(0))
            {
                RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
                // Only objects tagged "Drag" can be grabbed, and a tool is hit only after its
                // button handler has turned on its BoxCollider2D.
                if (hit.collider != null && hit.collider.gameObject.tag == "Drag")
                {
                    if (hit.collider.name == "water")
                    {
                        currentTrans = hit.collider.transform;
                        currentTrans.SetParent(transform);
                        // The collider is turned off while dragging; the "blow" child and the
                        // car's DrawTexalpha and collider are active only while the water tool is
                        // held.
                        currentTrans.GetComponent<BoxCollider2D>().enabled = false;
                        currentTrans.Find("blow").gameObject.SetActive(true);
                        AudioPlayer.Instance.PlayMusic("wash_1");
                        mainTrans.GetChild(0).Find("water").GetComponent<DrawTexalpha>().enabled = true;
                        mainTrans.GetChild(0).Find("water").GetComponent<BoxCollider2D>().enabled = true;
                    }
                    else if (hit.collider.name == "bubble")
                    {
                        AudioPlayer.Instance.PlayMusic("wash_2");
                        currentTrans = hit.collider.transform;
                        currentTrans.SetParent(transform);
                    }
                    else if (hit.collider.name == "spray")
                    {
                        AudioPlayer.Instance.PlayMusic("wash_3");
                        currentTrans = hit.collider.transform;
                        currentTrans.SetParent(transform);
                        // The spray particles and the "collider" child are active only while the
                        // spray is held.
                        currentTrans.Find("WaterSpray").GetComponent<Particle2DSystem>().Play();
                        currentTrans.Find("collider").gameObject.SetActive(true);
                    }
                    else if (hit.collider.name == "rag")
                    {
                        currentTrans = hit.collider.transform;
                        currentTrans.SetParent(transform);
                        AudioPlayer.Instance.PlayMusic("wash_4");
                    }
                    else if (hit.collider.name == "brush")
                    {
                        AudioPlayer.Instance.PlayMusic("wash_5");
                        // The brush is not reparented; brushBtnClick already finds it as a direct
                        // child of this object.
                        currentTrans = hit.collider.transform;
                    }

                }
            }
            if (Input.GetMouseButton(0) && currentTrans != null)
            {
                // ScreenToWorldPoint keeps the camera's z, so the anchoredPosition3D writes below
                // reset z to 0.
                currentTrans.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                tempPos = currentTrans.GetComponent<RectTransform>().anchoredPosition;
                if (currentTrans.name == "brush")
                {
                    // The brush keeps only its x with y pinned to 0, so it slides horizontally;
                    // other tools sit 20 left of and 20 above the pointer.
                    currentTrans.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(tempPos.x, 0, 0);
                }
                else
                {
                    currentTrans.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(tempPos.x - 20, tempPos.y + 20, 0);
                }
            }

            if (Input.GetMouseButtonUp(0) && currentTrans != null)
            {
                if (currentTrans.name == "water")
                {
                    AudioPlayer.Instance.StopMusicByPath("wash_1");
                    currentTrans.Find("blow").gameObject.SetActive(false);
                    mainTrans.GetChild(0).Find("water").GetComponent<DrawTexalpha>().enabled = false;
                    mainTrans.GetChild(0).Find("water").GetComponent<BoxCollider2D>().enabled = false;
                    // Success is read after DrawTexalpha is disabled; its count keeps earlier
                    // releases, so watering can be finished over several drags.
                    if (mainTrans.GetChild(0).Find("water").GetComponent<DrawTexalpha>().GameSucceed())
                    {
                        UIManager.instance.ShowParticle3D(null, new Vector3(0, 0, 10), "Particle/Prefab/SparkleyellowFullScreen");
                        AudioPlayer.Instance.PlaySound("right");
                        string prefabName = mainTrans.GetChild(0).name;
                        // The path uses the car object's name, which GenerateGame sets to the
                        // chosen car name, plus "_s".
                        mainTrans.GetChild(0).Find("water").GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("Image/CleanCar/water/" + prefabName + "_s");
                        currentTrans.GetComponent<BoxCollider2D>().enabled = false;
                        currentTrans.SetParent(chooseUI);
                        // Each successful tool is docked at its own fixed spot in chooseUI.
                        currentTrans.GetComponent<RectTransform>().anchoredPosition = new Vector2(-407, 85);
                        currentTrans.Find("right").GetComponent<UnityEngine.UI.Image>().DOFade(1, 0.5f);
                        chooseUI.Find("bubble").GetComponent<UnityEngine.UI.Button>().enabled = true;
                        chooseUI.Find("bubble/mask").gameObject.SetActive(false);
                        currentTrans = null;
                        // Hides the mud under the water image once watering passes.
                        mainTrans.GetChild(0).Find("water/mud").gameObject.SetActive(false);
                    }
                    else
                    {
                        // On failure the tool returns to (0,0) with its collider on, so it can be
                        // picked up again.
                        currentTrans.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                        currentTrans.GetComponent<BoxCollider2D>().enabled = true;
                        currentTrans = null;
                    }
                }
                else if (currentTrans.name == "bubble")
                {
                    AudioPlayer.Instance.StopMusicByPath("wash_2");
                    // With 12 mud children, bubbleNum must reach at least 8.
                    if (bubbleNum > mainTrans.GetChild(0).Find("mud").childCount - 5)
                    {
                        UIManager.instance.ShowParticle3D(null, new Vector3(0, 0, 10), "Particle/Prefab/SparkleyellowFullScreen");
                        AudioPlayer.Instance.PlaySound("right");
                        //成功
                        currentTrans.GetComponent<BoxCollider2D>().enabled = false;
                        currentTrans.SetParent(chooseUI);
                        currentTrans.GetComponent<RectTransform>().anchoredPosition = new Vector2(-203, 49);
                        currentTrans.Find("right").GetComponent<UnityEngine.UI.Image>().DOFade(1, 0.5f);
                        mainTrans.GetChild(0).Find("water").gameObject.SetActive(false);
                        chooseUI.Find("spray").GetComponent<UnityEngine.UI.Button>().enabled = true;
                        chooseUI.Find("spray/mask").gameObject.SetActive(false);
                        currentTrans = null;

                    }
                    else
                    {
                        currentTrans.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                        currentTrans = null;
                    }
                }
                else if (currentTrans.name == "spray")
                {
                    AudioPlayer.Instance.StopMusicByPath("wash_3");
                    currentTrans.Find("WaterSpray").GetComponent<Particle2DSystem>().Stop(false);
                    currentTrans.Find("collider").gameObject.SetActive(false);

                    if (bubbleNum == 0)
                    {
                        UIManager.instance.ShowParticle3D(null, new Vector3(0, 0, 10), "Particle/Prefab/SparkleyellowFullScreen");
                        AudioPlayer.Instance.PlaySound("right");
                        //成功
                        currentTrans.GetComponent<BoxCollider2D>().enabled = false;
                        // The spray and the rag switch to a finished sprite and resize to it
                        // before docking.
                        currentTrans.GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("Image/CleanCar/UI/ui_p");
                        currentTrans.GetComponent<UnityEngine.UI.Image>().SetNativeSize();
                        currentTrans.SetParent(chooseUI);
                        currentTrans.GetComponent<RectTransform>().anchoredPosition = new Vector2(4, 100);
                        currentTrans.Find("right").GetComponent<UnityEngine.UI.Image>().DOFade(1, 0.5f);
                        // The car's mud layer is hidden once the spray stage passes.
                        mainTrans.GetChild(0).Find("mud").gameObject.SetActive(false);
                        chooseUI.Find("rag").GetComponent<UnityEngine.UI.Button>().enabled = true;
                        chooseUI.Find("rag/mask").gameObject.SetActive(false);
                        currentTrans = null;
                    }
                    else
                    {
                        // On failure the spray is parked at (13, 60) rather than at (0,0).
                        currentTrans.GetComponent<RectTransform>().anchoredPosition = new Vector2(13, 60);
                        currentTrans = null;
                    }

                }
                else if (currentTrans.name == "rag")
                {
                    AudioPlayer.Instance.StopMusicByPath("wash_4");
                    if (waterNum == 0)
                    {
                        UIManager.instance.ShowParticle3D(null, new Vector3(0, 0, 10), "Particle/Prefab/SparkleyellowFullScreen");
                        AudioPlayer.Instance.PlaySound("right");
                        currentTrans.GetComponent<BoxCollider2D>().enabled = false;
                        currentTrans.GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("Image/CleanCar/UI/ui_bu");
                        currentTrans.GetComponent<UnityEngine.UI.Image>().SetNativeSize();
                        currentTrans.SetParent(chooseUI);
                        currentTrans.GetComponent<RectTransform>().anchoredPosition = new Vector2(214, 71.7f);
                        currentTrans.Find("right").GetComponent<UnityEngine.UI.Image>().DOFade(1, 0.5f);
                        chooseUI.Find("brush").GetComponent<UnityEngine.UI.Button>().enabled = true;
                        chooseUI.Find("brush/mask").gameObject.SetActive(false);
                        currentTrans = null;
                    }
                    else
                    {
                        currentTrans.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                        currentTrans = null;
                    }

                }
                else if (currentTrans.name == "brush")
                {
                    AudioPlayer.Instance.StopMusicByPath("wash_5");
                    // Needs two brush passes over the car's mask; maskCollider counts each pass.
                    if (mainTrans.GetChild(0).Find("mask").GetComponent<maskCollider>().brushNum >= 2)
                    {
                        gameBegin = false;
                        //成功
                        UIManager.instance.ShowParticle3D(null, new Vector3(0, 0, 10), "Particle/Prefab/SparkleyellowFullScreen");
                        AudioPlayer.Instance.PlaySound("right");
                        // The brush slides to x -477 over one second, then the check mark fades
                        // in, and only after that does the reward coroutine start.
                        currentTrans.GetComponent<RectTransform>().DOAnchorPosX(-477, 1, false).OnComplete(() =>
                        {
                            chooseUI.Find("brush/right").GetComponent<UnityEngine.UI.Image>().DOFade(1, 0.5f).OnComplete(() =>
                            {
                                StartCoroutine(PlayEndGameAnimation());
                            });
                        });
                        // Cleared at once so later frames don't handle the brush while the tweens
                        // run.
                        currentTrans = null;
                    }

                }
            }
        }
    }

    void GenerateGame()
    {
        string carName = GameData.Instance.chooseCar;
        // The prefab path comes from the chosen car name, so each selectable car needs a prefab
        // under GamePrefab/cleanCar.
        GameObject gamePrefab = Resources.Load<GameObject>("GamePrefab/cleanCar/" + carName);
        gamePrefab = GameObject.Instantiate(gamePrefab);
        // Renaming removes the "(Clone)" suffix that Instantiate adds; the water sprite lookup on
        // release depends on this name.
        gamePrefab.name = carName;
        // The anchored position is read before SetParent and written back after it with z set to
        // 0, so the car keeps its prefab layout inside mainTrans.
        Vector2 pos = gamePrefab.GetComponent<RectTransform>().anchoredPosition;
        gamePrefab.transform.SetParent(mainTrans);
        gamePrefab.transform.localScale = Vector3.one;
        gamePrefab.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(pos.x, pos.y, 0);
        // Applies the saved truck's body color, wheels, lamp and tun.
        gamePrefab.GetComponent<dressCar>().SetCarColor(GameData.Instance.curTruckInfo.bodyColor);
        gamePrefab.GetComponent<dressCar>().SetCarWheel(GameData.Instance.curTruckInfo.wheelNumber);
        gamePrefab.GetComponent<dressCar>().SetCarLamp(GameData.Instance.curTruckInfo.lamp);
        gamePrefab.GetComponent<dressCar>().SetCarTun(GameData.Instance.curTruckInfo.tun);
        if (gamePrefab.transform.Find("tun").gameObject.activeSelf)
        {
            gamePrefab.transform.Find("tun").GetChild(0).gameObject.SetActive(false);
        }
    }
    //水壶
    public void waterBtnClick(UnityEngine.UI.Button button)
    {
       
        AudioPlayer.Instance.PlayUIButtonSound();
        // Each tool button moves its tool to (0, 450), turns on its BoxCollider2D so Update's
        // raycast can pick it, and disables the Button so it can't be clicked twice.
        button.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 450);
        button.GetComponent<BoxCollider2D>().enabled = true;
        button.GetComponent<UnityEngine.UI.Button>().enabled = false;
    }
    //泡沫枪
    public void BubbleBtnClick(UnityEngine.UI.Button button)
    {
       
        AudioPlayer.Instance.PlayUIButtonSound();
        button.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 450);
        button.GetComponent<BoxCollider2D>().enabled = true;
        button.GetComponent<UnityEngine.UI.Button>().enabled = false;
    }
    //水枪
    public void sprayBtnClick(UnityEngine.UI.Button button)
    {
       
        AudioPlayer.Instance.PlayUIButtonSound();
        ADManager.instance.ShowInterstitialVideoAd("detailpage");
        button.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 450);
        // The spray and the rag switch to an in-use sprite, and SetNativeSize resizes the button
        // to match it.
        button.GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("Image/CleanCar/UI/p");
        button.GetComponent<UnityEngine.UI.Image>().SetNativeSize();
        button.GetComponent<BoxCollider2D>().enabled = true;
        button.GetComponent<UnityEngine.UI.Button>().enabled = false;
    }
    //抹布
    public void ragBtnClick(UnityEngine.UI.Button button)
    {
       
        AudioPlayer.Instance.PlayUIButtonSound();
        button.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 450);
        button.GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("Image/CleanCar/UI/bu_1");
        button.GetComponent<UnityEngine.UI.Image>().SetNativeSize();
        button.GetComponent<BoxCollider2D>().enabled = true;
        button.GetComponent<UnityEngine.UI.Button>().enabled = false;
    }
    //刷子'
    public void brushBtnClick(UnityEngine.UI.Button button)
    {
       
        AudioPlayer.Instance.PlayUIButtonSound();
        ADManager.instance.ShowInterstitialVideoAd("detailpage");
        button.GetComponent<UnityEngine.UI.Button>().enabled = false;
        // The brush is a separate child that slides in to x 163; the move tip from it to the car
        // shows only on visits where the click tip was shown.
        transform.Find("brush").GetComponent<RectTransform>().DOAnchorPosX(163, 1, false).OnComplete(() =>
         {
             if (isshowTip)
             {
                 Tipmanager.instance.ShowMoveTip(transform.Find("brush").position, mainTrans.GetChild(0).position);
             }
         });
    }
    //退出
    public void QuitBtnClick(UnityEngine.UI.Button button)
    {
       
        AudioPlayer.Instance.PlayUIButtonSound();
        SceneManager.LoadScene("Start");
    }

    private void OnDestroy()
    {
        // Stops the success sound so it doesn't carry past this object's destruction.
        AudioPlayer.Instance.StopSound("right");
    }
    /// <summary>
    /// Grants one gold and shows a coin, waits 2 seconds, then shrinks the coin and flies it to
    /// "gold/pos" over 2 seconds before showing the gold page, a native ad and the level-up UI.
    /// </summary>
    IEnumerator PlayEndGameAnimation()
    {
        GameData.Instance.AddGoldNum(1);
        GameObject go = UIManager.instance.ShowCoin(this.transform);
        AudioPlayer.Instance.PlaySound("coin");
        yield return new WaitForSeconds(2);
        go.transform.Find("coin").DOScale(0.01f, 2).SetEase(Ease.InOutExpo);
        go.transform.Find("coin").DOMove(GameObject.Find("gold/pos").transform.position, 2).SetEase(Ease.InOutExpo).OnComplete(() =>
        {
            DestroyImmediate(go);
            UIManager.instance.ShowGoldPage(this.transform);
            ADManager.instance.ShowNativeAd2("levelup", new Rect(Screen.width / 4f, Screen.height / 4f, Screen.width / 2f, Screen.height / 2f));
            UIManager.instance.ShowLevelUpInCanvas(this.transform);
        });
        // Counted from the start of the coin tweens, so the ad is hidden and the Start scene loads
        // about 10 seconds after the coroutine begins.
        yield return new WaitForSeconds(8f);
        ADManager.instance.HideNativeAd();
        SceneManager.LoadScene("Start");
    }
}
