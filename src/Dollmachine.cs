/*
 * Runs a claw-machine scene from payment to prize. Start shows the gold page, disables the lever
 * and drop button, checks whether a round can be paid for, and wires the frame trigger and
 * catch-end callbacks. Coin clicks take one gold each; once the pay panel's Coins are all gone,
 * the lever slides the arm and the button drops it. When the arm touches a toy the two frames
 * close, each records what it touched, and CheckClip settles a win or a miss. MoveToy carries the
 * result out, then CheckValid starts the next round; frame1Toy, frame2Toy, the Clip catchEnd
 * flags, hMove and pay hold state between callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

public class Dollmachine : MonoBehaviour
{
    public Transform toy0Prefab;
    public Transform frame;
    public Transform frame1;
    public Transform frame2;
    public Transform arm;
    public Transform bottom;
    public Transform pole;
    public Transform button;
    public Transform btnUnlock;
    public Transform toyShowPrefab;
    public Transform btnBasket;
    public Transform payPrefab;
    public Transform hole;

    /// <summary>
    /// Minimum gold CheckValid requires before it offers the pay panel; the gold itself is taken
    /// one unit per coin click in Pay, not here.
    /// </summary>
    private const int PRICE = 6;

    private Transform frame1Toy;
    private Transform frame2Toy;
    /// <summary>
    /// The running horizontal arm tween, kept so a new slide, a release or a touch off the lever
    /// can kill it.
    /// </summary>
    private Tweener hMove;
    /// <summary>
    /// Target local x of hMove, either -4 or 4, used to tell whether the running tween already
    /// heads the requested way.
    /// </summary>
    private float hMoveX;
    /// <summary>
    /// These flags limit each hint to one showing per scene load; ShowTips also caps showings
    /// across sessions through PlayerPrefs.
    /// </summary>
    private bool btnUnlockHinted = false;
    private bool poleHinted = false;
    private bool btnBasketHinted = false;
    /// <summary>
    /// Live copy of payPrefab; null whenever no pay panel is showing, which lets ShowPay skip
    /// creating a second one.
    /// </summary>
    private Transform pay;

    private void Start()
    {
        UIManager.instance.ShowGoldPage(GameObject.Find("Canvas").transform);
        EnablePole(false);
        EnableButton(false);
        // CheckValid runs after both controls are disabled and may change the button sprite, but
        // it never enables the lever or button itself.
        CheckValid();
        frame1.GetComponent<TriggerEvent>().onTriggerEnter2D = OnFrame1TriggerEnterEvent;
        frame2.GetComponent<TriggerEvent>().onTriggerEnter2D = OnFrame2TriggerEnterEvent;
        frame.GetComponent<TriggerEvent>().onTriggerEnter2D = OnArmTriggerEnterEvent;
        frame1.GetComponent<Clip>().onCatchEnd = OnCatch1End;
        frame2.GetComponent<Clip>().onCatchEnd = OnCatch2End;
        AudioPlayer.Instance.PlayBgMusic("bgm_game4");
    }

    private void Update()
    {
        // A press and a held touch both run CheckPole, so the arm keeps sliding while the lever is
        // held. Release sets the lever upright and stops the slide.
        if (Input.GetMouseButtonDown(0))
        {
            CheckPole();
        }
        else if (Input.GetMouseButtonUp(0))
        {
            pole.DORotate(new Vector3(0, 0, 0), 0f);
            if (hMove != null) hMove.Kill();
        }
        else if (Input.GetMouseButton(0))
        {
            CheckPole();
        }
    }

    /// <summary>
    /// With enough gold and toys left in Box/Toys, shows the pay panel and the button_1 sprite;
    /// with an empty Box/Toys it reloads the scene instead. Without enough gold it shows button_3.
    /// In every branch the button stays disabled.
    /// </summary>
    private void CheckValid()
    {
        if (GameData.Instance.GetGoldNum() >= PRICE)
        {
            if (transform.Find("Box/Toys").childCount <= 0)
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene("Dollmachine");
            }
            else
            {
                ShowPay();
                button.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Image/Dollmachine/button_1");
                EnableButton(false);
            }
        }
        else
        {
            button.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Image/Dollmachine/button_3");
            EnableButton(false);
        }
    }

    private void ShowTips(Transform item)
    {
        // The counter defaults to 0 when the key is absent, so each hint can appear while the
        // stored value is 0 to 3, at most four times over all sessions.
        string key = "TipClip" + item.name;
        int value = PlayerPrefs.GetInt(key);
        if (value <= 3)
        {
            if (btnBasket == item && !btnBasketHinted)
            {
                Vector2 size = btnBasket.GetComponent<RectTransform>().sizeDelta;
                // Half of sizeDelta divided by 100 is subtracted from the position; a 200x120
                // basket moves the tip 1 left and 0.6 down.
                Tipmanager.instance.ShowClickTip(item.position - new Vector3(size.x / 100 / 2f, size.y / 100 / 2f, 0));
                btnBasketHinted = true;
                PlayerPrefs.SetInt(key, value + 1);
            }
            else if (btnUnlock == item && !btnUnlockHinted)
            {
                Tipmanager.instance.ShowClickTip(item.position);
                btnUnlockHinted = true;
                PlayerPrefs.SetInt(key, value + 1);
            }
            else if (pole == item && !poleHinted)
            {
                poleHinted = true;
                Tipmanager.instance.ShowMoveTip(item.position + new Vector3(0, 1), item.position + new Vector3(1, 1));
                PlayerPrefs.SetInt(key, value + 1);
            }
        }
    }

    private void Pay()
    {
        GameData.Instance.AddGoldNum(-1);
        UIManager.instance.ShowGoldPage(GameObject.Find("Canvas").transform);
    }

    private void CheckPole()
    {
        Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // A ray of length 0 only finds a Pole-layer collider under the touch point. Because
        // EnablePole toggles that collider, the lever ignores touches until the coins are paid.
        RaycastHit2D hit = Physics2D.Raycast(pos, Vector2.down, 0, 1 << LayerMask.NameToLayer("Pole"));
        if (hit.collider != null && hit.collider.name == "Pole")
        {
            AudioPlayer.Instance.PlayMusic("button1", 1f, false, false);
            // Touching left of the lever tilts it and slides the arm toward x -4 over 3 s; right
            // goes toward x 4. A held touch keeps the slide going that way; a new slide kills the
            // earlier one first so two tweens never fight.
            if (pos.x < pole.position.x)
            {
                pole.DORotate(new Vector3(0, 0, 30), 0f);
                if (hMove == null || !hMove.IsActive() || hMoveX != -4f)
                {
                    if (hMove != null) hMove.Kill();
                    hMoveX = -4f;
                    hMove = arm.DOLocalMoveX(hMoveX, 3f);
                }
            }
            else
            {
                pole.DORotate(new Vector3(0, 0, -30), 0f);
                if (hMove == null || !hMove.IsActive() || hMoveX != 4f)
                {
                    if (hMove != null) hMove.Kill();
                    hMoveX = 4f;
                    hMove = arm.DOLocalMoveX(hMoveX, 3f);
                }
            }
        }
        else
        {
            // A touch that drifts off the lever stops the sound, straightens the lever and halts
            // the arm where it is.
            AudioPlayer.Instance.StopMusicByPath("button1");
            pole.DORotate(new Vector3(0, 0, 0), 0f);
            if (hMove != null) hMove.Kill();
        }
    }

    public void OnFrame1TriggerEnterEvent(TriggerEvent te, Collider2D collider)
    {
        Debug.Log("te1: " + te.name);
        Debug.Log("collider1: " + collider.transform.parent.name);

        // Contacts with the other frame or the arm frame are ignored; anything else counts as a
        // grip, and its parent is taken as the toy. catchEnd is set and the frame's rotation stops
        // so it holds there.
        if (collider.transform != frame2 && collider.transform != frame)
        {
            frame1Toy = collider.transform.parent;				
            frame1.GetComponent<Clip>().catchEnd = true;
            frame1.DOKill();
            CheckClip(frame1Toy);
        }
    }

    public void OnFrame2TriggerEnterEvent(TriggerEvent te, Collider2D collider)
    {
        Debug.Log("te2: " + te.name);
        Debug.Log("collider2: " + collider.transform.parent.name);

        if (collider.transform != frame1 && collider.transform != frame)
        {
            frame2Toy = collider.transform.parent;
            frame2.GetComponent<Clip>().catchEnd = true;
            frame2.DOKill();
            CheckClip(frame2Toy);
        }
    }

    public void OnCatch1End(Transform clip)
    {
        Debug.Log("OnCatch1End");
        // A toy carried by MoveToy becomes an extra child of arm, so this skips the miss during a
        // carry. It fires only when both frames have ended without CheckClip starting a carry.
        if (frame1.GetComponent<Clip>().catchEnd && frame2.GetComponent<Clip>().catchEnd && arm.childCount <= 1)
        {
            MoveToy0();
            AudioPlayer.Instance.PlaySound("fail");
        }
    }

    public void OnCatch2End(Transform clip)
    {
        Debug.Log("OnCatch2End");
        if (frame1.GetComponent<Clip>().catchEnd && frame2.GetComponent<Clip>().catchEnd && arm.childCount <= 1)
        {
            MoveToy0();
            AudioPlayer.Instance.PlaySound("fail");
        }
    }

    public void OnArmTriggerEnterEvent(TriggerEvent te, Collider2D collider)
    {
        Debug.Log("OnArmTriggerEnterEvent.te: " + te.name);
        Debug.Log("OnArmTriggerEnterEvent.collider: " + collider.transform.parent.name);

        // Reaching bottom, or touching one of the frames, counts as a miss and carries out an
        // empty toy. Any other contact stops the drop and closes the frames with opposite angles,
        // 90 and -90.
        if (collider.transform != bottom)
        {
            if (collider.transform != frame1 && collider.transform != frame2)
            {
                arm.DOKill();
                frame1.GetComponent<Clip>().Catch(90);
                frame2.GetComponent<Clip>().Catch(-90);
                AudioPlayer.Instance.PlaySound("clip");
            }
            else
            {
                MoveToy0();
            }
        }
        else
        {
            MoveToy0();
        }
    }

    public void OnButtonSingleClick(SpriteTouch spriteTouch)
    {
        // Drops the arm to local y 0 over 1 s. Both catchEnd flags are reset so the coming catch
        // is judged fresh, and both controls are locked until the next payment.
        arm.DOLocalMoveY(0f, 1);
        frame1.GetComponent<Clip>().catchEnd = false;
        frame2.GetComponent<Clip>().catchEnd = false;
        EnablePole(false);
        EnableButton(false);
        button.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Image/Dollmachine/button_2");
        AudioPlayer.Instance.PlaySound("button");
        AudioPlayer.Instance.PlaySound("arm_move");
    }

    public void OnBtnUnlockClick(SpriteTouch spriteTouch)
    {
    }

    private void ShowPay()
    {
        if (pay != null) return;

        // The copy takes the prefab's parent, position and sibling index so it draws in the
        // prefab's place in the layout. The offsets grow its rect by 10 on each side.
        pay = Instantiate(payPrefab);
        pay.parent = payPrefab.parent;
        pay.gameObject.SetActive(true);
        pay.localPosition = payPrefab.localPosition;
        pay.localScale = Vector3.one;
        pay.GetComponent<RectTransform>().offsetMin = new Vector2(-10, -10);
        pay.GetComponent<RectTransform>().offsetMax = new Vector2(10, 10);
        pay.SetSiblingIndex(payPrefab.GetSiblingIndex());
    }

    private void EnablePole(bool enable)
    {
        pole.GetComponent<BoxCollider2D>().enabled = enable;
    }

    private void EnableButton(bool enable)
    {
        button.GetComponent<BoxCollider2D>().enabled = enable;
    }

    /// <summary>
    /// Locks the screen, parents the toy to the arm so it rides the lift to y 4.71 and the move to
    /// x -4, then hands it back to this object and drops it to world y -8 while the frames reopen.
    /// A toy with no sprite counts as a miss. A toy with a sprite shows its big_ image, spins the
    /// light, flies the icon into the basket and appends its sprite name to the saved AllToys
    /// array, duplicates included.
    /// </summary>
    private void MoveToy(Transform toy)
    {
        Debug.Log("MoveToy: " + toy.name);
        UIManager.instance.LockScreen(-1f);
        toy.parent = arm;
        Sequence sequence = DOTween.Sequence();
        sequence.Append(arm.DOLocalMoveY(4.71f, 1f));
        sequence.Append(arm.DOLocalMoveX(-4f, 1f));
        sequence.AppendCallback(() =>
        {
            toy.parent = transform;
            frame1.DOLocalRotate(Vector3.zero, 0.5f);
            frame2.DOLocalRotate(Vector3.zero, 0.5f).OnComplete(() =>
            {
                // For a miss the screen unlocks once the frames have reopened; for a prize the
                // unlock waits until the icon reaches the basket.
                if (toy.GetComponent<SpriteRenderer>().sprite == null)
                {
                    CheckValid();
                    UIManager.instance.UnlockScreen();
                }
            });

            toy.DOMoveY(-8, 1f).OnComplete(() =>
            {
                if (toy.GetComponent<SpriteRenderer>().sprite == null)
                {
                    Destroy(toy.gameObject);
                    frame1Toy = null;
                    frame2Toy = null;
                }
                else
                {
                    string toyName = toy.GetComponent<SpriteRenderer>().sprite.name;
                    Destroy(toy.gameObject);
                    frame1Toy = null;
                    frame2Toy = null;
                    Transform toyShow = Instantiate(toyShowPrefab);
                    toyShow.parent = toyShowPrefab.parent;
                    toyShow.localPosition = toyShowPrefab.localPosition;
                    toyShow.localScale = toyShowPrefab.localScale;
                    toyShow.gameObject.SetActive(true);
                    Transform toyIcon = toyShow.Find("icon");
                    toyIcon.localScale = Vector3.zero;
                    toyIcon.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Image/Dollmachine/big_" + toyName);
                    toyIcon.DOScale(Vector3.one, 0.5f);
                    AudioPlayer.Instance.PlaySound("success");
                    toyShow.Find("light").DOLocalRotate(new Vector3(0, 0, 360), 2, RotateMode.FastBeyond360).OnComplete(() =>
                    {
                        toyShow.Find("light").gameObject.SetActive(false);
                        AudioPlayer.Instance.PlaySound("doll_fly");
                        Vector2 size = btnBasket.GetComponent<RectTransform>().sizeDelta;
                        toyIcon.DOMove(btnBasket.position - new Vector3(size.x / 100 / 2f, size.y / 100 / 2f, 0) , 1);
                        toyIcon.DOScale(0, 1).OnComplete(() =>
                        {
                            ShowTips(btnBasket);
                            Destroy(toyIcon.gameObject);
                            CheckValid();
                            UIManager.instance.UnlockScreen();
                            List<string> allToys = new List<string>(PlayerPrefsX.GetStringArray("AllToys"));
                            allToys.Add(toyName);
                            PlayerPrefsX.SetStringArray("AllToys", allToys.ToArray());
                        });
                    });
                }
            });
        });
    }

    private void MoveToy0()
    {
        // Every miss path carries out a new copy of toy0Prefab rather than nothing, so MoveToy
        // always has a toy to animate.
        Transform toy = Instantiate(toy0Prefab);
        MoveToy(toy);
    }

    /// <summary>
    /// A grip wins only when both frames touched objects with the same name and that object is not
    /// bottom's parent; then the toy passed in is carried out. With different names, or only one
    /// frame holding, it is a miss once both frames have ended. Example: frame1 touches Bear while
    /// frame2 is still closing, so nothing happens yet; frame2 then touches Bear, so Bear is
    /// carried.
    /// </summary>
    private void CheckClip(Transform toy)
    {
        if (frame1Toy != null) 
        {
            Debug.LogFormat("frame1Toy {0}", frame1Toy.name);
        }

        if (frame2Toy != null)
        {
            Debug.LogFormat("frame2Toy {0}", frame2Toy.name);
        }

        if (frame1Toy != null && frame2Toy != null)
        {
            if (frame1Toy.name == frame2Toy.name)
            {
                // Gripping bottom's parent is treated as a miss even though both frames agree.
                if (frame1Toy == bottom.parent)
                {
                    MoveToy0();
                    AudioPlayer.Instance.PlaySound("fail");
                }
                else
                {
                    MoveToy(toy);
                }
            }
            else
            {
                if (frame1.GetComponent<Clip>().catchEnd && frame2.GetComponent<Clip>().catchEnd)
                {
                    MoveToy0();
                    AudioPlayer.Instance.PlaySound("fail");
                }
            }
        }
        else
        {
            if (frame1.GetComponent<Clip>().catchEnd && frame2.GetComponent<Clip>().catchEnd)
            {
                MoveToy0();
                AudioPlayer.Instance.PlaySound("fail");
            }
        }
    }

    public void OnBtnBasket(Button button)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("PutToy");
        AudioPlayer.Instance.PlaySound("tap");
    }

    public void OnBtnBack(Button button)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("Start");
        AudioPlayer.Instance.PlayUIButtonSound();
    }

    public void OnBtnCoin(Button button)
    {
        AudioPlayer.Instance.PlaySound("button");
        // Disabling the button at once stops a second click from paying again for the same coin
        // while it is still flying.
        button.enabled = false;
        Pay();
        float time = 0.5f;
        button.transform.DOScale(0.5f, time);
        button.GetComponent<Image>().DOFade(0.5f, time);
        Sequence sequence = DOTween.Sequence();
        sequence.Append(button.transform.DOMove(hole.position, time));
        sequence.AppendCallback(() =>
        {
            // DestroyImmediate removes the coin right away, so if it sits under the pay panel's
            // Coins, the count checked 0.1 s later already leaves it out.
            DestroyImmediate(button.gameObject);
        });
        sequence.AppendInterval(0.1f);
        sequence.AppendCallback(() =>
        {
            // When the last coin is gone, the panel is removed and the lever and button become
            // usable, with a lever hint. Earlier coins leave everything locked.
            if (pay != null && pay.Find("Coins").childCount <= 0)
            {
                Destroy(pay.gameObject);
                pay = null;
                EnablePole(true);
                EnableButton(true);
                ShowTips(pole);
            }
        });
    }
}
