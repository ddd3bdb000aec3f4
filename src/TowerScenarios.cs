/*
 * Runs a click-driven crane minigame. On the eOnTopBrick step a click hooks the next brick in
 * briks to the tower line, raises it and carries it above the house, then swings it side to side
 * until the next click drops it. The brick lands in the house if the swinging carriage is within
 * 0.32 of houseFrame in x. Otherwise it falls, fades and returns to brikRoot for another try. The
 * step field makes clicks during tweens do nothing, and brickIdx pairs each brick with its slot in
 * briksInHouse. After the last brick the house appears, a coin flies and the Start scene loads.
 */
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class TowerScenarios : TruckScenarios
{
    /// <summary>
    /// Click phases. eMoving has no case in Update, so clicks while the crane tweens run do
    /// nothing.
    /// </summary>
    private enum Step
    {
        eNone = 0,
        eOnTopBrick ,
        eMoving,
        eOnTopHouse,
    }

    public Transform houseFrame;
    public Transform tower;
    public Transform brikRoot;
    public List<Transform> briks;
    public List<Transform> briksInHouse;
    public Transform brikBrokenInGround;

    Step step;
    /// <summary>
    /// Index shared by briks and briksInHouse, so the two lists must be aligned by position. It
    /// advances only after a successful placement.
    /// </summary>
    int brickIdx;
    Vector3 lineOriPos;
    
    void Start()
    {
        lineOriPos = tower.Find("LineMask/tower_1/gray_tower_2").localPosition;
        step = Step.eOnTopBrick;
        UIManager.instance.ShowGoldPage(GameObject.Find("Canvas").transform);
    }

    Transform curBrik;
    Sequence rotateSeq;
    void Update()
    {
        // Clicks that land on UI elements are ignored, so pressing a button does not also drive
        // the crane.
        if (InputUtil.CheckMouseOnUI())
            return;

        if(Input.GetMouseButtonDown(0))
        {
            switch(step)
            {
                case Step.eOnTopBrick:
                    {
                        // Once brickIdx reaches briks.Count a click here does nothing and step
                        // stays eOnTopBrick.
                        if(brickIdx < briks.Count)
                        {
                            AudioPlayer.Instance.PlaySound("tower_1");
                            step = Step.eMoving;
                            var curBrick = briks[brickIdx];
                            this.curBrik = curBrick;
                            var line = tower.Find("LineMask/tower_1/gray_tower_2");

                            // Parenting the brick to the line makes it follow every line and
                            // carriage tween below.
                            curBrick.parent = line;
                            var seq = DOTween.Sequence();
                            // The line rises to local y 0.8 over 1 s, then the carriage moves to a
                            // fixed spot over the house in 2 s. Only then does the swing start and
                            // step allow the drop click.
                            seq.Append(line.DOLocalMoveY(0.8f, 1f));
                            seq.Append(line.parent.DOLocalMove(new Vector3(1.36f, 2.71f, 0f), 2f));
                            seq.AppendCallback(() =>
                            {
                                step = Step.eOnTopHouse;
                                // The swing is four linear 1 s legs on the carriage: out to +0.64
                                // from the hook's x, back, out to -0.64, back. It repeats forever
                                // until the next click kills it.
                                float rotateOffset = 0.64f;
                                var pos = line.position;
                                rotateSeq = DOTween.Sequence();
                                rotateSeq.Append(line.parent.DOMoveX(pos.x + rotateOffset, 1f).SetEase(Ease.Linear));
                                rotateSeq.Append(line.parent.DOMoveX(pos.x, 1f).SetEase(Ease.Linear));
                                rotateSeq.Append(line.parent.DOMoveX(pos.x - rotateOffset, 1f).SetEase(Ease.Linear));
                                rotateSeq.Append(line.parent.DOMoveX(pos.x, 1f).SetEase(Ease.Linear));
                                rotateSeq.SetLoops(-1, LoopType.Restart);
                            });
                        }
                    }
                    break;
                case Step.eOnTopHouse:
                    {
                        var line = tower.Find("LineMask/tower_1/gray_tower_2");

                        Debug.Log("line.localRotation.eulerAngles.z: " + line.localRotation.eulerAngles.z);

                        // Order 1000 draws the brick above everything while it drops. oriOrder is
                        // kept so a missed brick can be restored.
                        var oriOrder = curBrik.GetComponent<SpriteRenderer>().sortingOrder;
                        curBrik.GetComponent<SpriteRenderer>().sortingOrder = 1000;
                        // Hit window is ±0.32, half the swing amplitude. If houseFrame sits
                        // exactly at the swing centre, each 1 s leg is in range for 0.5 s, so 2 s
                        // of every 4 s cycle counts as a hit.
                        if (Mathf.Abs(line.parent.position.x - houseFrame.position.x) <= 0.32f)
                        {
                            AudioPlayer.Instance.PlaySound("concrete_house");
                            // The placed brick moves under child "1" of this object with zero
                            // rotation, and it takes its slot's draw order.
                            curBrik.parent = transform.Find("1");
                            curBrik.localRotation = Quaternion.Euler(0f, 0f, 0f);
                            var brickInHouse = briksInHouse[brickIdx];
                            curBrik.GetComponent<SpriteRenderer>().sortingOrder = brickInHouse.GetComponent<SpriteRenderer>().sortingOrder;
                            curBrik.DOMove(brickInHouse.position, 2f).OnComplete(() =>
                            {
                                // brickIdx advances only here, after the 2 s move. The return
                                // sequence below takes 3 s, so the index is updated before picking
                                // is possible again.
                                brickIdx++;
                                if (brickIdx >= briks.Count)
                                {
                                    // Last brick placed: show the finished house, play sparkles
                                    // and fly a coin. The level-up page appears 2 s later and the
                                    // Start scene loads 8 s after that.
                                    houseFrame.Find("house").GetComponent<SpriteRenderer>().enabled = true;
                                    transform.Find("1/Sparkleyellow").GetComponent<ParticleSystem>().Play();

                                    CollectCoins("");

                                    ScheduleManager.Schedule(() =>
                                    {
                                        UIManager.instance.ShowLevelUpInCanvas(GameObject.Find("Canvas").transform);

                                        ScheduleManager.Schedule(() =>
                                        {
                                            SceneManager.LoadScene("Start");
                                        }, 8f);
                                    }, 2f);
                                }
                            });
                        }
                        else
                        {
                            // Miss: the brick is detached from the line so the carriage return
                            // leaves it behind. It falls to brikBrokenInGround's y in 1 s and
                            // fades over 0.5 s. It is then reset to brikRoot's origin with its
                            // order and rotation restored and its alpha back to 1. brickIdx is
                            // unchanged, so the same brick comes next.
                            curBrik.parent = transform;
                            curBrik.DOMoveY(brikBrokenInGround.position.y, 1f).OnComplete(()=> 
                            {
                                curBrik.GetComponent<SpriteRenderer>().DOFade(0f, 0.5f).OnComplete(() => 
                                {
                                    curBrik.parent = brikRoot;
                                    curBrik.GetComponent<SpriteRenderer>().sortingOrder = oriOrder;
                                    curBrik.localPosition = Vector3.zero;
                                    curBrik.localRotation = Quaternion.Euler(0f, 0f, 0f);

                                    curBrik.GetComponent<SpriteRenderer>().DOFade(1, 0f);
                                });
                            });
                        }

                        // Runs after either branch. It stops the swing, zeroes the line rotation
                        // instantly, returns the carriage over the bricks in 2 s, lowers the line
                        // to -2.46 in 1 s, and only then accepts a new pick.
                        step = Step.eMoving;
                        rotateSeq.Kill();
                        line.DORotate(Vector3.zero, 0f);
                        var seq2 = DOTween.Sequence();
                        seq2.Append(line.parent.DOLocalMove(new Vector3(-2.29f, 2.84f, 0f), 2f));
                        seq2.Append(line.DOLocalMoveY(-2.46f, 1f));
                        seq2.AppendCallback(() =>
                        {
                            step = Step.eOnTopBrick;
                        });
                    }
                    break;
            }
        }
	}

    /// <summary>
    /// These trigger and animation handlers only log.
    /// </summary>
    public void OnBeforeStone(TriggerEvent te, Collider2D collider)
    {
        Debug.Log("OnBeforeStone.collider.gameObject: " + collider.gameObject);
    }

    public void OnSmashStone(TriggerEvent te, Collider2D collider)
    {
        Debug.Log("OnGetStone.collider.gameObject: " + collider.gameObject);
    }

    public void OnAnimationEnd(AnimationEvent ae)
    {
        Debug.Log("OnAnimationEnd: " + ae.stringParameter);
    }

    public void OnBtnBack()
    {
        SceneManager.LoadScene("Start");
    }

    /// <summary>
    /// Unlike the base version, the coin is parented to this object and tweened in world space. It
    /// starts at this object's position and ends at Canvas/gold/pos, with the same timeline of 0.5
    /// s jump, 0.5 s pause, sound, then 1 s flight.
    /// </summary>
    protected override void CollectCoins(string coinSoundName)
    {
        var coinPrefab = Resources.Load<Transform>("Prefabs/Coin/coin1");
        var goldPos = GameObject.Find("Canvas/gold/pos").transform;

        var coin = UnityEngine.Object.Instantiate(coinPrefab);
        coin.parent = transform;
        coin.gameObject.SetActive(true);
        coin.position = transform.position;
        coin.localScale = new Vector3(0f, 0f, 0f);

        var seq = DOTween.Sequence();

        // The jump target is offset randomly by 0 to 1 in x and y and by +1 in z.
        var startPos = coin.position + new Vector3(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), 1f);
        seq.Append(coin.DOJump(startPos, 1, 1, 0.5f)).Join(coin.DOScale(1f, 0.5f));
        seq.AppendInterval(0.5f);
        seq.AppendCallback(() =>
        {
            AudioPlayer.Instance.PlaySound(string.IsNullOrEmpty(coinSoundName) ? "coin1" : coinSoundName);
        });

        var endPos = goldPos.position;
        seq.Append(coin.DOMove(endPos, 1f)).Join(coin.DOScale(0, 1f));
        seq.AppendCallback(() =>
        {
            GameData.Instance.AddGoldNum(1);
            Destroy(coin.gameObject);

            UIManager.instance.ShowGoldPage(GameObject.Find("Canvas").transform);
        });
    }
}
