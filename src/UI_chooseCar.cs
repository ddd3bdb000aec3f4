/*
 * Runs the vehicle-customisation screen: it instantiates the chosen vehicle, then walks through an
 * ordered list of steps (color, wheel, lamp) that depends on the vehicle type. Each step's panel
 * slides in, and Update turns mouse presses, drags and releases into picking a spray color or
 * dragging a wheel, lamp or accessory onto the vehicle, recording each choice in a TruckInfo. The
 * next button advances the step index after a slide-out and slide-in pair of tweens, and after the
 * last step the TruckInfo goes to GameData and the play scene loads. The gameBegin flag blocks all
 * input while panels move, and rawImageScroll scrolls the background during that time.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UI_chooseCar : MonoBehaviour
{
  /// <summary>
  /// Ordered step names that match child names under chooseUI; filled by GenerateGame and indexed
  /// by currentStep.
  /// </summary>
  private List<string> chooseSteps = new List<string>();
  public Transform mainTrans;
  public Transform chooseUI;

  public enum moveDirection
  {
    left,
    right,
    up,
    down,
    none,
    all,
  }

  /// <summary>
  /// Index into chooseSteps; it changes only inside NextBtnClick's tween callback.
  /// </summary>
  private int currentStep;
  private bool gameBegin = false;
  private bool rawImageScroll = true;
  /// <summary>
  /// Holds either the mouse start point of a wheel swipe or the anchored position an item returns
  /// to after release; Vector2.zero means no wheel swipe has started.
  /// </summary>
  private Vector2 firstPos = Vector2.zero;
  private Vector2 tempPos = Vector2.zero;
  private string chooseColor = string.Empty;
  private float xoffset;
  /// <summary>
  /// Item held during the current press, null when nothing is held; parentTrans keeps a lamp or tun
  /// item's own parent so the release can put it back.
  /// </summary>
  private Transform currentTrans;
  private Transform parentTrans;
  private TruckInfo truckInfo;
  /// <summary>
  /// True for the first three visits to this screen, counted in PlayerPrefs.
  /// </summary>
  private bool isshowTip;

  void Start()
  {
      ADManager.instance.Showbanner(); ADManager.instance.ShowInterstitialVideoAd("homepage");   AudioPlayer.Instance.PlayBgMusic("bgm_ui");
    AudioPlayer.Instance.PlayVoice(GameData.Instance.chooseCar, "", 1, 0);

    // TruckInfo must exist before GenerateGame, which clears wheelStyle for some vehicles, and
    // GenerateGame must run before chooseSteps[0] is read below.
    truckInfo = new TruckInfo();
    GenerateGame();

    // The key reads 0 when never set, so stored values 0, 1 and 2 show tips and become 1, 2 and 3;
    // from the fourth visit on no tips show.
    if (PlayerPrefs.GetInt("chooseCarTip") < 3)
    {
      int num = PlayerPrefs.GetInt("chooseCarTip");
      num++;
      isshowTip = true;
      PlayerPrefs.SetInt("chooseCarTip", num);

    }


    // The first panel slides to x -114 rather than 0; input opens and the background stops
    // scrolling only when it arrives.
    chooseUI.Find(chooseSteps[0]).GetComponent<RectTransform>().DOAnchorPosX(-114, 1f).OnComplete(() => {gameBegin = true;   rawImageScroll = false;
        if (isshowTip)
        {
          Tipmanager.instance.ShowClickTip(chooseUI.Find("color/blue").position);
        }
      });
  }

  void Update()
  {
    if (rawImageScroll)
    {
      // Shifts the texture's u coordinate by 0.1 per second, so at 60 frames per second each frame
      // adds about 0.0017 and the texture appears to scroll.
      xoffset = chooseUI.Find("bg").GetComponent<RawImage>().uvRect.x;
      xoffset += Time.deltaTime * 0.1f;
      chooseUI.Find("bg").GetComponent<RawImage>().uvRect = new Rect(xoffset, 0, 1, 1);
    }

    if (gameBegin)
    {
      if (Input.GetMouseButtonDown(0))
      {
        // A zero-direction 2D raycast at the cursor's world point returns the collider under it;
        // the touched item's parent name, or its own name, decides which branch runs.
        RaycastHit2D raycastHit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);


        if (raycastHit.collider != null)
        {
          if (raycastHit.collider.transform.parent.name == "color")
          {
            AudioPlayer.Instance.PlayUIButtonSound();
            // The swatch name is both the switch key below and the value later passed to
            // SetCarColor and stored as bodyColor; a name not in the switch leaves the spray tint
            // unchanged.
            chooseColor = raycastHit.collider.transform.name;


            transform.Find("spray").GetComponent<RectTransform>().DOAnchorPosY(-180, 0.3f)
                .OnComplete(() => { if (isshowTip) { Tipmanager.instance.ShowMoveTip(transform.Find("spray").position); } });

            switch (chooseColor)
            {
              case "red":
                transform.Find("spray/particle").GetComponent<Particle2DSystem>().color = new Color32(239, 31, 59, 255);
                transform.Find("spray").GetComponent<Image>().color = new Color32(239, 31, 59, 255);
                break;
              case "blue":
                transform.Find("spray/particle").GetComponent<Particle2DSystem>().color = new Color32(32, 189, 239, 255);
                transform.Find("spray").GetComponent<Image>().color = new Color32(32, 189, 239, 255);
                break;
              case "green":
                transform.Find("spray/particle").GetComponent<Particle2DSystem>().color = new Color32(52, 227, 39, 255);
                transform.Find("spray").GetComponent<Image>().color = new Color32(52, 227, 39, 255);
                break;
              case "yellow":
                transform.Find("spray/particle").GetComponent<Particle2DSystem>().color = new Color32(253, 210, 105, 255);
                transform.Find("spray").GetComponent<Image>().color = new Color32(253, 210, 105, 255);
                break;
              case "Violet":
                transform.Find("spray/particle").GetComponent<Particle2DSystem>().color = new Color32(154, 82, 241, 255);
                transform.Find("spray").GetComponent<Image>().color = new Color32(154, 82, 241, 255);
                break;
            }
          }
          else if (raycastHit.collider.transform.parent.name == "lamp")
          {
            AudioPlayer.Instance.PlayUIButtonSound();

            currentTrans = raycastHit.collider.transform;
            parentTrans = currentTrans.parent;

            firstPos = currentTrans.GetComponent<RectTransform>().anchoredPosition;
            // Re-parenting to this object lets the item move over the panels; parentTrans and
            // firstPos put it back on release.
            currentTrans.SetParent(transform);
            // The next button slides in as soon as a lamp item is picked up, whether or not it is
            // later fitted.
            transform.Find("btn_next").GetComponent<RectTransform>().DOAnchorPosX(-100, 0.5f);
          }
          else if (raycastHit.collider.transform.parent.name == "tun")
          {

            AudioPlayer.Instance.PlayUIButtonSound();

            currentTrans = raycastHit.collider.transform;
            parentTrans = currentTrans.parent;

            firstPos = currentTrans.GetComponent<RectTransform>().anchoredPosition;
            currentTrans.SetParent(transform);
            transform.Find("btn_next").GetComponent<RectTransform>().DOAnchorPosX(-100, 0.5f);
          }
          else if (raycastHit.transform.name== "spray")
          {
            // Grabbing the spray is what starts its particles and looping sound; the release in
            // the color step stops both.
            currentTrans = raycastHit.collider.transform;
            firstPos = currentTrans.GetComponent<RectTransform>().anchoredPosition;

            transform.Find("spray/particle").GetComponent<Particle2DSystem>().Play();
            AudioPlayer.Instance.PlayMusic("design_1",1,true);
          }
        }
      }
      if (Input.GetMouseButton(0))
      {


        // The wheel step needs a swipe to pull a wheel out of its scroll list; other steps drag
        // whatever the press picked up.
        if (chooseSteps[currentStep] == "wheel")
        {
          if (currentTrans != null)
          {
            // Moving by world position and then zeroing the z of the anchored position keeps the
            // item on the canvas plane.
            currentTrans.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            tempPos = currentTrans.GetComponent<RectTransform>().anchoredPosition;
            currentTrans.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(tempPos.x, tempPos.y, 0);
          }
          else
          {
            RaycastHit2D raycastHit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);

            if (raycastHit.collider != null)
            {
              if (raycastHit.collider.transform.parent.name == "Content")
              {

                // The first frame over a list item records the start point; later frames test the
                // swipe from it.
                if (firstPos == Vector2.zero)
                {
                  firstPos = Input.mousePosition;
                }
                else
                {
                  // Only an upward swipe longer than 5 pixels pulls the wheel out, so sideways
                  // swipes still scroll the list; the list copy is hidden with alpha 0 and the
                  // ScrollRect disabled while dragging.
                  if (GetMoveDirection(firstPos, Input.mousePosition) == moveDirection.up && Vector2.Distance(firstPos, Input.mousePosition) > 5)
                  {
                    AudioPlayer.Instance.PlayUIButtonSound();

                    currentTrans = raycastHit.collider.transform;
                    currentTrans.GetComponent<Image>().color = new Color32(255, 255, 255, 0);
                    // From here firstPos means the slot position the wheel returns to, not the
                    // mouse start.
                    firstPos = currentTrans.GetComponent<RectTransform>().anchoredPosition;
                    currentTrans.SetParent(transform);

                    chooseUI.Find("wheel").GetComponent<ScrollRect>().enabled = false;
                  }
                }
              }
            }
          }
        }
        else
        {
          if (currentTrans != null)
          {
            currentTrans.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            tempPos = currentTrans.GetComponent<RectTransform>().anchoredPosition;
            // The spray cannot go below anchored y -400: a position of y -520 is clamped to -400
            // while x still follows the cursor.
            if (currentTrans.name == "spray" && tempPos.y < -400)
            {
              tempPos = new Vector2(tempPos.x, -400);
            }
            currentTrans.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(tempPos.x, tempPos.y, 0);
          }

        }
      }



      if (Input.GetMouseButtonUp(0))
      {
        if (chooseSteps[currentStep] == "color")
        {
          if (currentTrans != null)
          {
            AudioPlayer.Instance.StopMusicByPath("design_1");
            transform.Find("spray/particle").GetComponent<Particle2DSystem>().Stop(false);

            // isSprayColor is read from the car's dressCar; when set, the color is applied and
            // recorded and the spray snaps to its rest spot (87,112); otherwise the spray returns
            // to where it was grabbed and nothing is recorded.
            if (mainTrans.GetChild(0).GetComponent<dressCar>().isSprayColor)
            {

              mainTrans.GetComponentInChildren<dressCar>().isSprayColor = false;
              transform.Find("spray").GetComponent<RectTransform>().anchoredPosition = new Vector2(87, 112);
              currentTrans = null;
              mainTrans.GetComponentInChildren<dressCar>().SetCarColor(chooseColor);
              transform.Find("btn_next").GetComponent<RectTransform>().DOAnchorPosX(-100, 0.5f);

              truckInfo.bodyColor = chooseColor;
            }
            else
            {
              currentTrans.GetComponent<RectTransform>().anchoredPosition = firstPos;
              currentTrans = null;
            }
          }
        }
        else if (chooseSteps[currentStep] == "wheel")
        {
          if (currentTrans != null)
          {
            // Fitting needs the item's world position within 8 units of the first child of
            // mainTrans, which is the vehicle GenerateGame placed when mainTrans starts empty.
            if (Vector3.Distance(currentTrans.position, mainTrans.GetChild(0).position) < 8)
            {
              AudioPlayer.Instance.PlaySound("design_2");

              truckInfo.wheelNumber = currentTrans.name;
              mainTrans.GetComponentInChildren<dressCar>().SetCarWheel(currentTrans.name);

              transform.Find("btn_next").GetComponent<RectTransform>().DOAnchorPosX(-100, 0.5f);
            }


            // The wheel always returns to the list, fitted or not; only the choice is stored in
            // truckInfo.
            currentTrans.GetComponent<Image>().color = new Color32(255, 255, 255, 255);
            chooseUI.Find("wheel").GetComponent<ScrollRect>().enabled = true;
            currentTrans.SetParent(chooseUI.Find("wheel/Content").transform);
            currentTrans.GetComponent<RectTransform>().anchoredPosition = firstPos;
            // Cleared so the next press starts a fresh swipe.
            firstPos = Vector2.zero;
            currentTrans = null;
          }
        }
        else if (chooseSteps[currentStep] == "lamp")
        {

          if (currentTrans != null)
          {
            if (Vector3.Distance(currentTrans.position, mainTrans.GetChild(0).position) < 8)
            {
              // Items whose name contains lamp set the lamp; any other item dropped in this step
              // is treated as a tun accessory, with extra sounds for tun_b and tun_c.
              if (currentTrans.name.Contains("lamp"))
              {
                AudioPlayer.Instance.PlaySound("design_3");
                truckInfo.lamp =currentTrans.name;
                mainTrans.GetComponentInChildren<dressCar>().SetCarLamp(currentTrans.name);
              }
              else
              {
                AudioPlayer.Instance.PlaySound("design_4");

                truckInfo.tun =currentTrans.name;
                mainTrans.GetComponentInChildren<dressCar>().SetCarTun(currentTrans.name);

                if (currentTrans.name == "tun_b")
                {
                  AudioPlayer.Instance.PlaySound("design_5");
                }
                else if (currentTrans.name == "tun_c")
                {
                  AudioPlayer.Instance.PlaySound("design_6");

                }
              }
            }


            // Fitted or not, the item goes back to its own slot in the panel.
            currentTrans.SetParent(parentTrans);
            currentTrans.GetComponent<RectTransform>().anchoredPosition = firstPos;
            currentTrans = null;
          }
        }

        // Cleared after every release in every step, ending any swipe start point.
        firstPos = Vector2.zero;
      }
    }
  }


  public void NextBtnClick(Button button)
  {
    AudioPlayer.Instance.PlaySound("left_right");
    ADManager.instance.ShowInterstitialVideoAd("categorypage");


    // The spray is put back at its rest spot on every click.
    transform.Find("spray").GetComponent<RectTransform>().anchoredPosition = new Vector2(87, 112);
    // Before the last step, input closes and the current panel slides to x -2200 over one second;
    // only then does currentStep grow and the next panel slide to 0, and because gameBegin stays
    // false meanwhile, Update reads no step while panels move.
    if (currentStep != chooseSteps.Count - 1)
    {
      gameBegin = false;
      rawImageScroll = true;
      // The next button goes back to (51,10), from where a completed fitting slides it to -100
      // again.
      transform.Find("btn_next").GetComponent<RectTransform>().anchoredPosition = new Vector2(51, 10);
      chooseUI.Find(chooseSteps[currentStep]).GetComponent<RectTransform>().DOAnchorPosX(-2200, 1f).OnComplete(() =>
        {
          currentStep++;
          chooseUI.Find(chooseSteps[currentStep]).GetComponent<RectTransform>().DOAnchorPosX(0, 1f).OnComplete(() =>
          {
            gameBegin = true;
            rawImageScroll = false;

            if (isshowTip)
            {
              Tipmanager.instance.ShowMoveTip(chooseUI.Find("bg").position+new Vector3(0,0.5f,0));
            }
          });
        });
    }
    else
    {
      // On the last step the collected choices go to GameData; the tower vehicle loads TowerScene
      // and all others DriveScene.
      GameData.Instance.curTruckInfo = truckInfo;

      if (GameData.Instance.chooseCar == "tower")
      {
        SceneManager.LoadScene("TowerScene");
      }
      else
      {
        SceneManager.LoadScene("DriveScene");
      }
    }
  }

  /// <summary>
  /// Vector2.Angle gives 0 to 180 degrees from the right axis; when the pointer is below the start
  /// it becomes 360 minus that, covering a full turn. A drag from (0,0) to (10,10) gives 45, up; to
  /// (0,-10) gives 270, down; to (-10,0) gives 180, left. Angles exactly on a bound such as 0, 15
  /// or 315, and those from 300 to 315, return none.
  /// </summary>
  public moveDirection GetMoveDirection(Vector2 startPos, Vector2 mousePos)
  {
    float angle = Vector2.Angle(mousePos - startPos, Vector2.right);
    if (startPos.y > mousePos.y)
      angle = 360f - angle;

    if ((angle > 315 && angle < 360) || (angle > 0 && angle < 15))
    {
      return moveDirection.right;
    }

    if (angle > 15 && angle < 170)
    {
      return moveDirection.up;
    }

    if (angle > 170 && angle < 220)
    {
      return moveDirection.left;
    }

    if (angle > 220 && angle < 300)
    {
      return moveDirection.down;
    }

    return moveDirection.none;
  }

  private void GenerateGame()
  {
    string carName = GameData.Instance.chooseCar;

    // The prefab is loaded from Resources under GamePrefab by vehicle name; its anchored position
    // is saved before re-parenting and restored with z 0, at scale one.
    GameObject go = Instantiate(Resources.Load<GameObject>("GamePrefab/" + carName));
    go.name = carName;
    Vector2 goPos = go.GetComponent<RectTransform>().anchoredPosition;
    go.transform.SetParent(mainTrans);
    go.transform.localScale = Vector3.one;
    go.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(goPos.x, goPos.y, 0);

    // Tower gets only color; excavator, bulldozer and wrecking get color and lamp; the rest get
    // color, wheel and lamp, and back, grab and wheel also clear wheelStyle. A name not listed
    // leaves chooseSteps empty.
    switch (carName)
    {
      case "excavator":
        chooseSteps = new List<string> { "color", "lamp" };
        break;

      case "driller":
        chooseSteps = new List<string> { "color", "wheel", "lamp" };
        break;

      case "dumper":
        chooseSteps = new List<string> { "color", "wheel", "lamp" };
        break;

      case "back":
        chooseSteps = new List<string> { "color", "wheel", "lamp" };
        truckInfo.wheelStyle = string.Empty;

        break;

      case "bulldozer":
        chooseSteps = new List<string> { "color", "lamp" };
        break;

      case "crane":
        chooseSteps = new List<string> { "color", "wheel", "lamp" };
        break;

      case "concrete":
        chooseSteps = new List<string> { "color", "wheel", "lamp" };
        break;

      case "forklift":
        chooseSteps = new List<string> { "color", "wheel", "lamp" };
        break;

      case "grab":
        chooseSteps = new List<string> { "color", "wheel", "lamp" };
        truckInfo.wheelStyle = string.Empty;
        break;

      case "wrecking":
        chooseSteps = new List<string> { "color", "lamp" };
        break;

      case "tower":
        chooseSteps = new List<string> { "color" };
        break;

      case "wheel":
        chooseSteps = new List<string> { "color", "wheel", "lamp" };
        truckInfo.wheelStyle = string.Empty;
        break;
    }
  }

  public void QuitBtnClick(Button button)
  {
    AudioPlayer.Instance.PlayUIButtonSound();

    SceneManager.LoadScene("Start");
  }

  /// <summary>
  /// Stops this screen's voice and fitting sounds when the object is destroyed, as happens on a
  /// scene load.
  /// </summary>
  private void OnDestroy()
  {
    AudioPlayer.Instance.StopVoice(GameData.Instance.chooseCar,"");

    AudioPlayer.Instance.StopSound("design_2");

    AudioPlayer.Instance.StopSound("design_3");

    AudioPlayer.Instance.StopSound("design_4");

    AudioPlayer.Instance.StopSound("design_5");

    AudioPlayer.Instance.StopSound("design_6");

  }
}
