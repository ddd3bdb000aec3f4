/*
 * Drives a two-stone drilling stop: a Pos1 trigger before each stone slows the truck, and a Pos
 * trigger beside it pauses it. A click then plays the truck's z animation and breaks the stone to
 * reveal a diamond that flies to the camera's centre. step links the handlers: the triggers set
 * eBeforeStoneN, the click sets eSmashingStoneN, the animation-end event advances to eSmashStoneN,
 * and the next click resumes the drive. Both stones share the same handlers, told apart by the
 * trigger's parent.
 */
using UnityEngine;
using DG.Tweening;

public class DrillerScenarios : TruckScenarios
{
    public Transform stone1;
    public Transform stone2;

    /// <summary>
    /// A click while a smashing step is active does nothing. Only OnAnimationEnd or OnSmashStone
    /// moves the step on to eSmashStone1 or eSmashStone2.
    /// </summary>
    private Step step;
    enum Step { eNone, eBeforeStone1, eSmashStone1, eSmashingStone1, eBeforeStone2, eSmashingStone2, eSmashStone2 }

    // Start is called before the first frame update
    void Start()
    {
        var stone1Pos1Trigger = stone1.Find("Pos1").GetComponent<TriggerEvent>();
        stone1Pos1Trigger.onTriggerEnter2D += OnBeforeStone;
        var stone1PosTrigger = stone1.Find("Pos").GetComponent<TriggerEvent>();
        stone1PosTrigger.onTriggerEnter2D += OnBesideStone;
        var stone2Pos1Trigger = stone2.Find("Pos1").GetComponent<TriggerEvent>();
        stone2Pos1Trigger.onTriggerEnter2D += OnBeforeStone;
        var stone2PosTrigger = stone2.Find("Pos").GetComponent<TriggerEvent>();
        stone2PosTrigger.onTriggerEnter2D += OnBesideStone;

        // Attaches AnimationEventUtil to the truck's Armature child and subscribes OnAnimationEnd
        // to its onAnimationEnd event.
        var evt = driveScene.GetTruck().Find("Armature").gameObject.AddComponent<AnimationEventUtil>();
        evt.onAnimationEnd += OnAnimationEnd;
    }

    // Update is called once per frame
    void Update()
    {
        if (InputUtil.CheckMouseOnUI())
            return;

        if (Input.GetMouseButtonDown(0))
        {
            if (step == Step.eBeforeStone1)
            {
                stone1.Find("Pos").GetComponent<BoxCollider2D>().enabled = false;
                driveScene.GetTruck().GetComponentInChildren<Bones2D.Armature>().animator.Play("z");
                step = Step.eSmashingStone1;
                AudioPlayer.Instance.PlaySound("driller_1");
                // Timeline for stone 1: after 0.5 s the sprite becomes stone_2. After 1 s the
                // stone fades out over 1 s while the baoshi child grows from 0.2 to full scale and
                // moves to the camera's x and y. When it arrives it fades, and CollectCoins runs.
                Sequence seq = DOTween.Sequence();
                seq.AppendInterval(0.5f);
                seq.AppendCallback(() =>
                {
                    stone1.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Image/WorkScene/driller/stone_2");
                });
                seq.AppendInterval(0.5f);
                seq.AppendCallback(() => 
                {
                    // Reads the camera position when the callback runs, so the diamond targets
                    // where the camera is at that moment, at z 0.
                    var pos = Camera.main.transform.position;
                    stone1.GetComponent<SpriteRenderer>().DOFade(0, 1);
                    Transform diamond = stone1.Find("baoshi");
                    diamond.GetComponent<SpriteRenderer>().enabled = true;
                    diamond.localScale = new Vector3(0.2f, 0.2f, 1);
                    diamond.DOScale(Vector3.one, 1);
                    diamond.DOMove(new Vector3(pos.x, pos.y, 0), 1).OnComplete(() => 
                    {
                        diamond.GetComponent<SpriteRenderer>().DOFade(0, 1);
                        CollectCoins();
                        AudioPlayer.Instance.PlaySound("driller_2");
                    });
                });
            } else if (step == Step.eSmashStone1)
            {
                // Resuming clears step to eNone, so further clicks do nothing until the next
                // stone.
                driveScene.ResumeDrive();
                step = Step.eNone;
            } else if (step == Step.eBeforeStone2)
            {
                stone2.Find("Pos").GetComponent<BoxCollider2D>().enabled = false;
                driveScene.GetTruck().GetComponentInChildren<Bones2D.Armature>().animator.Play("z");
                AudioPlayer.Instance.PlaySound("driller_1");
                step = Step.eSmashingStone2;
                Sequence seq = DOTween.Sequence();
                // Stone 2 has no intermediate sprite: it waits 1 s, then runs the same diamond
                // reveal as stone 1.
                seq.AppendInterval(1);
                seq.AppendCallback(() =>
                {
                    var pos = Camera.main.transform.position;
                    stone2.GetComponent<SpriteRenderer>().DOFade(0, 1);
                    Transform diamond = stone2.Find("baoshi");
                    diamond.GetComponent<SpriteRenderer>().enabled = true;
                    diamond.localScale = new Vector3(0.2f, 0.2f, 1);
                    diamond.DOScale(Vector3.one, 1);
                    diamond.DOMove(new Vector3(pos.x, pos.y, 0), 1).OnComplete(() =>
                    {
                        diamond.GetComponent<SpriteRenderer>().DOFade(0, 1);
                        CollectCoins();
                        AudioPlayer.Instance.PlaySound("driller_2");
                    });
                });
            }
            else if (step == Step.eSmashStone2)
            {
                driveScene.ResumeDrive();
                step = Step.eNone;
            }
        }
    }

    public void OnBeforeStone(TriggerEvent te, Collider2D collider)
    {
        if (!IsColliderTruck(collider)) return;
        
        te.GetComponent<BoxCollider2D>().enabled = false;
        driveScene.SlowDrive();
    }

    public void OnBesideStone(TriggerEvent te, Collider2D collider)
    {
        if (!IsColliderTruck(collider)) return;

        Debug.Log("OnBeforeStone.collider.gameObject: " + collider.gameObject);
        te.GetComponent<BoxCollider2D>().enabled = false;
        // The trigger's parent tells which stone was reached, since both Pos triggers share this
        // handler.
        if (te.transform.parent == stone1)
        {
            driveScene.PauseDrive();
            step = Step.eBeforeStone1;
        } else if (te.transform.parent == stone2)
        {
            driveScene.PauseDrive();
            step = Step.eBeforeStone2;
        }
    }

    public void OnSmashStone(TriggerEvent te, Collider2D collider)
    {
        if (!IsColliderTruck(collider)) return;
        Debug.Log("OnGetStone.collider.gameObject: " + collider.gameObject);
        te.GetComponent<BoxCollider2D>().enabled = false;
        // Here the stone itself is the trigger. It is reparented under a truck bone so it moves
        // with the animation, and its polygon collider is turned off.
        if (te.transform == stone1)
        {
            stone1.GetComponent<PolygonCollider2D>().enabled = false;
            Transform truck = driveScene.GetTruck();
            stone1.parent = truck.Find("Armature/root/bone/gray_bulldozer_2/gray_bulldozer_3/gray_bulldozer_31");
            step = Step.eSmashStone1;
        }
        else if (te.transform == stone2)
        {
            stone2.GetComponent<PolygonCollider2D>().enabled = false;
            Transform truck = driveScene.GetTruck();
            stone2.parent = truck.Find("Armature/root/bone/gray_bulldozer_2/gray_bulldozer_3/gray_bulldozer_31");
            step = Step.eSmashStone2;
        }
    }

    public void OnAnimationEnd(AnimationEvent ae)
    {
        Debug.Log("OnAnimationEnd: " + ae.stringParameter);
        // Only the end of z counts: the armature is set to None and a smashing step advances, so
        // the next click resumes driving. The diamond sequence runs on its own timer and is not
        // waited for.
        if (ae.stringParameter == "z")
        {
            driveScene.GetTruck().GetComponentInChildren<Bones2D.Armature>().animator.Play("None");
            if (step == Step.eSmashingStone1)
            {
                step = Step.eSmashStone1;
                
            } else if (step == Step.eSmashingStone2)
            {
                step = Step.eSmashStone2;
            }
        }
    }
}
