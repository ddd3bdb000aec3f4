/*
 * Runs the excavator level's two stone stops. Trigger zones slow and then pause the drive, a click
 * plays the w dig animation, and the end of that animation hides the stone and reveals a chest
 * through DOTween timelines. The private step field ties these together: the trigger handlers,
 * Update and the tween callbacks each write it, and it decides what the next click does. Clicks
 * over UI are skipped. Start must run first, since it wires the triggers and attaches the
 * AnimationEventUtil whose onAnimationEnd reaches OnAnimationEnd.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ExcavatorScenarios : TruckScenarios
{
    /// <summary>
    /// Per stone, Before means paused and waiting for a click, Smashing means the dig or reveal is
    /// running and clicks are ignored, and Smash means the reveal is done and the next click
    /// resumes driving.
    /// </summary>
    enum Step
    {
        eNone,
        eBeforeStone1,
        eSmashingStone1,
        eSmashStone1,
        eBeforeStone2,
        eSmashingStone2,
        eSmashStone2,
    }
    public Transform stone1;
    public Transform stone2;

    private Step step;

    /// <summary>
    /// Each stone needs children named Pos and Pos1 with a TriggerEvent. Both stones share the same
    /// handlers, which tell the stones apart by the trigger's parent.
    /// </summary>
    void Start()
    {
        var stone1PosTrigger = stone1.Find("Pos").GetComponent<TriggerEvent>();
        stone1PosTrigger.onTriggerEnter2D += OnBesideStone;

        var stone1Pos1Trigger = stone1.Find("Pos1").GetComponent<TriggerEvent>();
        stone1Pos1Trigger.onTriggerEnter2D += OnBeforeStone;


        var stone2PosTrigger = stone2.Find("Pos").GetComponent<TriggerEvent>();
        stone2PosTrigger.onTriggerEnter2D += OnBesideStone;

        var stone2Pos1Trigger = stone2.Find("Pos1").GetComponent<TriggerEvent>();
        stone2Pos1Trigger.onTriggerEnter2D += OnBeforeStone;

        var ae = driveScene.GetTruck().Find("Armature").gameObject.AddComponent<AnimationEventUtil>();
        ae.onAnimationEnd += OnAnimationEnd;
    }

    void Update()
    {
        if (InputUtil.CheckMouseOnUI())
        {
            return;
        }

        if(Input.GetMouseButtonDown(0))
        {
            switch (step)
            {
                case Step.eSmashingStone1:

                    break;

                case Step.eBeforeStone1:

                    // Disabling this stone's Pos collider keeps its pause trigger from firing
                    // again once driving resumes.
                    stone1.Find("Pos").GetComponent<BoxCollider2D>().enabled = false;
                    driveScene.GetTruck().GetComponentInChildren<Bones2D.Armature>().animator.Play("w");
                    AudioPlayer.Instance.PlaySound("excavator_1", 1f, 0f);
                    step = Step.eSmashingStone1;

                    break;

                case Step.eSmashStone1:

                    // eNone then ignores clicks until another Pos trigger sets a Before step.
                    driveScene.ResumeDrive();
                    step = Step.eNone;

                    break;

                case Step.eBeforeStone2:


                    stone2.Find("Pos").GetComponent<BoxCollider2D>().enabled = false;
                    driveScene.GetTruck().GetComponentInChildren<Bones2D.Armature>().animator.Play("w");
                    AudioPlayer.Instance.PlaySound("excavator_1", 1f, 0f);
                    step = Step.eSmashingStone2;

                    break;

                case Step.eSmashingStone2:

                    break;

                case Step.eSmashStone2:

                    driveScene.ResumeDrive();
                    step = Step.eNone;

                    break;
            }
        }
    }

    public void OnBeforeStone(TriggerEvent te, Collider2D collider)
    {
        if (IsColliderTruck(collider) == false)
        {
            return;
        }

        te.GetComponent<BoxCollider2D>().enabled = false;
        driveScene.SlowDrive();
    }

    /// <summary>
    /// A Pos zone whose parent is neither stone1 nor stone2 passes the truck check but changes
    /// nothing.
    /// </summary>
    public void OnBesideStone(TriggerEvent te, Collider2D collider)
    {
        if (IsColliderTruck(collider) == false)
        {
            return;
        }

        Debug.Log("OnBeforeStone.collider.gameObject: " + collider.gameObject);
        if(te.transform.parent == stone1)
        {
            driveScene.PauseDrive();
            step = Step.eBeforeStone1;
        } else if(te.transform.parent == stone2)
        {
            driveScene.PauseDrive();
            step = Step.eBeforeStone2;
        }
    }

    /// <summary>
    /// Acts only on the end of the w animation. The step advances only from the tween callbacks
    /// below, so clicks stay ignored until the reveal finishes.
    /// </summary>
    public void OnAnimationEnd(AnimationEvent ae)
    {
        Debug.Log("OnAnimationEnd: " + ae.stringParameter);

        if(ae.stringParameter == "w")
        {
            driveScene.GetTruck().GetComponentInChildren<Bones2D.Armature>().animator.Play("None");

            switch(step)
            {
                case Step.eSmashingStone1:
                    stone1.GetComponent<SpriteRenderer>().enabled = false;
                    stone1.parent.Find("chest_1").gameObject.SetActive(true);
                    var pos = stone1.parent.Find("chest_1").position;
                    // The chest takes the camera's x and y but keeps its own z, so it appears
                    // mid-view.
                    stone1.parent.Find("chest_1").position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, pos.z);
                    // The timeline is a 1 s wait and then a 1 s shrink to zero, so eSmashStone1 is
                    // set about 2 s after the animation ends.
                    var sequence = DOTween.Sequence();
                    sequence.AppendInterval(1);
                    sequence.Append(stone1.parent.Find("chest_1").DOScale(0, 1));
                    sequence.AppendCallback(delegate
                    {
                        step = Step.eSmashStone1;
                    });

                    AudioPlayer.Instance.PlaySound("concrete_house", 1f, 0f);
                    
                    break;

                case Step.eSmashingStone2:
                    Transform coin = stone2.parent.Find("gold_1");
                    Transform goldPos = GameObject.Find("gold").transform.Find("pos");
                    stone2.GetComponent<SpriteRenderer>().enabled = false;
                    stone2.parent.Find("chest_1").gameObject.SetActive(true);
                    Vector3 pos2 = stone2.parent.Find("chest_1").position;
                    stone2.parent.Find("chest_1").position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, pos2.z);
                    // After 0.5 s the chest sprite swaps and the coin appears 0.74 units above the
                    // camera centre. After 1 s more, the coin flies to goldPos while shrinking
                    // over 1 s, so the last callback runs about 2.5 s after the animation ends.
                    var sequence2 = DOTween.Sequence();
                    sequence2.AppendInterval(.5f);
                    sequence2.AppendCallback(delegate
                    {
                        stone2.parent.Find("chest_1").GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Image/WorkScene/excavator/chest_2");
                        stone2.parent.Find("gold_1").gameObject.SetActive(true);
                        stone2.parent.Find("gold_1").position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y + .74f, pos2.z);
                    });
                    sequence2.AppendInterval(1);
                    sequence2.AppendCallback(delegate
                    {
                        // This DOScale starts from a callback and is not appended to sequence2, so
                        // the chest shrinks while the coin flies.
                        stone2.parent.Find("chest_1").DOScale(0, 1);
                        coin.GetComponent<Animator>().enabled = false;
                        coin.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Prefabs/Coin/gold_5");
                    });
                    sequence2.Append(coin.DOMove(goldPos.position,1));
                    sequence2.Join(coin.DOScale(0, 1));
                    // Adds exactly one gold, removes the coin and opens the gold page. The next
                    // click then resumes driving.
                    sequence2.AppendCallback(delegate
                    {
                        step = Step.eSmashStone2;
                        GameData.Instance.AddGoldNum(1);
                        UnityEngine.Object.Destroy(coin.gameObject);
                        UIManager.instance.ShowGoldPage(GameObject.Find("Canvas").transform);
                    });
                    AudioPlayer.Instance.PlaySound("concrete_house", 1f, 0f);
                    break;

            }

        }
    }
}
