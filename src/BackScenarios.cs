/*
 * Runs a two-stop loading scenario for the player's truck, one stop at an aircraft and one at a
 * red truck. At each stop, one trigger zone slows the drive and a second pauses it and sets the
 * step. While paused, each click starts an arm animation that carries the first queued box. When
 * the animation-end event arrives, the box is reparented to its target slot, tweened into place,
 * and the first entry of both paired lists is removed. Once a source list is empty, coins are
 * collected and the aircraft or red truck drives off and is destroyed. A further click then
 * resumes the drive; the step field gates both clicks and animation ends.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Ease = DG.Tweening.Ease;

public class BackScenarios : TruckScenarios
{
    /// <summary>
    /// The parent of each of these two transforms must hold "Pos" and "Pos1" children with
    /// TriggerEvent and BoxCollider2D. Each transform itself needs children "redtruck_b0" to
    /// "redtruck_b2" with a DOTweenAnimation.
    /// </summary>
    public Transform aircraft;
    public Transform redtruck;
    /// <summary>
    /// boxes and boxesInAircraft are paired by index: boxes[0] moves to boxesInAircraft[0]'s
    /// position and both lose their head together. boxesInAircraft therefore needs at least as many
    /// entries as boxes; the same holds for boxesBesideTruck and boxesInTruck.
    /// </summary>
    public List<Transform> boxes;
    public List<Transform> boxesInAircraft;
    public List<Transform> boxesInTruck;
    public List<Transform> boxesBesideTruck;

    /// <summary>
    /// eNone and the carry steps make clicks do nothing. The beside steps accept a click that
    /// starts a carry, and the fill steps accept one click that resumes driving.
    /// </summary>
    enum Step
    {
        eNone,
        // 停到飞机旁
        eBesideAircraft,
        // 搬箱子到飞机
        eCarrayToAircraft,
        // 填充飞机
        eFillAircraft,
        eBesideTruck,
        // 搬箱子到卡车
        eCarrayToTruck,
        // 填充卡车
        eFillTruck,
    }

    private Step step;
    
    /// <summary>
    /// Pos1 triggers only slow the drive; Pos triggers pause it and open a stop. The
    /// AnimationEventUtil on the truck's Armature routes animation events to OnAnimationEnd. Both
    /// carry slots start hidden so the truck shows no box until a click.
    /// </summary>
    void Start()
    {
        var trigger = aircraft.parent.Find("Pos").GetComponent<TriggerEvent>();
        trigger.onTriggerEnter2D += OnBesideAircraft;
        var trigger1 = aircraft.parent.Find("Pos1").GetComponent<TriggerEvent>();
        trigger1.onTriggerEnter2D += OnBeforeAircraft;
        var trigger2 = redtruck.parent.Find("Pos").GetComponent<TriggerEvent>();
        trigger2.onTriggerEnter2D += OnBesideTruck;
        var trigger3 = redtruck.parent.Find("Pos1").GetComponent<TriggerEvent>();
        trigger3.onTriggerEnter2D += OnBeforeTruck;

        var ae = driveScene.GetTruck().Find("Armature").gameObject.AddComponent<AnimationEventUtil>();
        ae.onAnimationEnd += OnAnimationEnd;

        driveScene.GetTruck().Find("Armature/slots/soil").gameObject.SetActive(false);
        driveScene.GetTruck().Find("Armature/slots/case_2").gameObject.SetActive(false);
    }

    void Update()
    {
        // Clicks that land on UI are ignored, so pressing a button does not advance the scenario.
        if (InputUtil.CheckMouseOnUI())
        {
            return;
        }
        if (Input.GetMouseButtonDown(0))
        {
            Debug.Log("step: "+step);
            switch (step)
            {
                // The step switches to a carry step before the animation starts, so clicks made
                // while the arm moves fall through to the default case.
                case Step.eBesideAircraft:
                    if (boxes.Count > 0)
                    {
                        step = Step.eCarrayToAircraft;
                        AudioPlayer.Instance.PlaySound("back_2");
                        
                        driveScene.GetTruck().Find("Armature/slots/soil").gameObject.SetActive(true);
                        // The box rides in the "soil" slot at a fixed local offset, hidden until
                        // OnAnimationEnd takes it out again.
                        boxes[0].parent = driveScene.GetTruck().Find("Armature/slots/soil");
                        boxes[0].gameObject.SetActive(false);
                        boxes[0].localPosition = new Vector3(0.268f, 0.423f, -0.001f);
                        driveScene.GetTruck().GetComponentInChildren<Bones2D.Armature>().animator.Play("gray_w");
                    }
                    break;
                // eFillAircraft is set inside the last box's tween callback, so this click can
                // resume the drive while the aircraft is still flying off.
                case Step.eFillAircraft:
                    driveScene.ResumeDrive();
                    step = Step.eNone;
                    break;
                case Step.eBesideTruck:
                    if (boxesBesideTruck.Count > 0)
                    {
                        step = Step.eCarrayToTruck;
                        AudioPlayer.Instance.PlaySound("excavator_1");
                        
                        driveScene.GetTruck().Find("Armature/slots/case_2").gameObject.SetActive(true);
                        boxesBesideTruck[0].parent = driveScene.GetTruck().Find("Armature/slots/case_2");
                        // The box is hidden while the arm animation plays and shown when it ends.
                        boxesBesideTruck[0].gameObject.SetActive(false);
                        boxesBesideTruck[0].localPosition = new Vector3(0.268f, 0.423f, -0.001f);
                        driveScene.GetTruck().GetComponentInChildren<Bones2D.Armature>().animator.Play("gray_t");
                    }
                    break;
                // eFillTruck is set only after the red truck's 3-second move and destroy, so
                // clicks during its departure are ignored.
                case Step.eFillTruck:
                    driveScene.ResumeDrive();
                    step = Step.eNone;
                    break;
                default:
                    
                    break;
            }
        }
    }

    /// <summary>
    /// The zone turns off its own collider so it fires once; later passes do nothing.
    /// </summary>
    public void OnBeforeAircraft(TriggerEvent te, Collider2D collider)
    {
        if (IsColliderTruck(collider) == false)
        {
            return;
        }
        te.GetComponent<BoxCollider2D>().enabled = false;
        driveScene.SlowDrive();
    }
    
    /// <summary>
    /// The drive is paused before the step opens, so the truck is stopped by the time clicks start
    /// loading.
    /// </summary>
    public void OnBesideAircraft(TriggerEvent te, Collider2D collider)
    {
        if (IsColliderTruck(collider) == false)
        {
            return;
        }
        driveScene.PauseDrive();
        te.GetComponent<BoxCollider2D>().enabled = false;

        step = Step.eBesideAircraft;
    }

    public void OnBeforeTruck(TriggerEvent te, Collider2D collider)
    {
        if (IsColliderTruck(collider) == false)
        {
            return;
        }
        te.GetComponent<BoxCollider2D>().enabled = false;
        driveScene.SlowDrive();
    }
    
    public void OnBesideTruck(TriggerEvent te, Collider2D collider)
    {
        if (IsColliderTruck(collider) == false)
        {
            return;
        }
        driveScene.PauseDrive();
        te.GetComponent<BoxCollider2D>().enabled = false;

        step = Step.eBesideTruck;
    }

    /// <summary>
    /// Events whose string is not one of the two carry animations are ignored. Playing "None"
    /// returns the arm to rest before the box is released.
    /// </summary>
    public void OnAnimationEnd(AnimationEvent ae)
    {
        Debug.Log("OnAnimationEnd: "+ae.stringParameter);
        if (ae.stringParameter == "gray_w" || ae.stringParameter == "gray_t")
        {
            driveScene.GetTruck().GetComponentInChildren<Bones2D.Armature>().animator.Play("None");
            switch (step)
            {
                case Step.eCarrayToAircraft:
                    // The box is moved under the target's parent so DOLocalMove to the target's
                    // localPosition lands exactly on the target in the same space. The rotation it
                    // picked up from the arm is reset.
                    boxes[0].parent = boxesInAircraft[0].parent;
                    boxes[0].localRotation = Quaternion.Euler(0, 0, 0);
                    boxes[0].gameObject.SetActive(true);
                    driveScene.GetTruck().Find("Armature/slots/soil").gameObject.SetActive(false);
                    // After the 0.1-second tween, the step returns to eBesideAircraft so the next
                    // click can carry the next box.
                    boxes[0].DOLocalMove(boxesInAircraft[0].localPosition, 0.1f).OnComplete(() =>
                    {
                        step = Step.eBesideAircraft;
                        
                        // The box takes the target's sortingOrder, then both heads are removed to
                        // keep the lists paired by index.
                        boxes[0].GetComponent<SpriteRenderer>().sortingOrder = boxesInAircraft[0].GetComponent<SpriteRenderer>().sortingOrder;
                        boxes.RemoveAt(0);
                        boxesInAircraft.RemoveAt(0);
                        // With three boxes, the third callback leaves boxes.Count at 0, which ends
                        // the loading at this stop.
                        if (boxes.Count <= 0)
                        {
                            step = Step.eFillAircraft;
                            CollectCoins("");
                            var seq = DOTween.Sequence();
                            // The aircraft slides to local x -15 over 3 seconds and is then
                            // destroyed. Meanwhile, its three child tweens play.
                            seq.Append(aircraft.DOLocalMoveX(-15, 3));
                            seq.AppendCallback(() =>
                            {
                                Destroy(aircraft.gameObject);
                            });
                            for (int i = 0; i < 3; i++)
                            {
                                aircraft.Find("redtruck_b"+i).GetComponent<DOTweenAnimation>().DOPlay();
                            }
                        }
                    });
                    break;
                case Step.eCarrayToTruck:
                    boxesBesideTruck[0].parent = boxesInTruck[0].parent;
                    boxesBesideTruck[0].localRotation = Quaternion.Euler(0, 0, 0);
                    boxesBesideTruck[0].gameObject.SetActive(true);
                    driveScene.GetTruck().Find("Armature/slots/case_2").gameObject.SetActive(false);
                    boxesBesideTruck[0].DOLocalMove(boxesInTruck[0].localPosition, 0.1f).OnComplete(() =>
                    {
                        step = Step.eBesideTruck;
                        
                        // Here the target placeholder is hidden, and the delivered box draws one
                        // order above it.
                        boxesInTruck[0].gameObject.SetActive(false);
                        boxesBesideTruck[0].GetComponent<SpriteRenderer>().sortingOrder = boxesInTruck[0].GetComponent<SpriteRenderer>().sortingOrder + 1;
                        boxesBesideTruck.RemoveAt(0);
                        boxesInTruck.RemoveAt(0);
                        if (boxesBesideTruck.Count <= 0)
                        {
                            CollectCoins("");
                            var seq = DOTween.Sequence();
                            // The red truck leaves the other way, to local x 15, and the step only
                            // becomes eFillTruck after it is destroyed.
                            seq.Append(redtruck.DOLocalMoveX(15, 3));
                            seq.AppendCallback(() =>
                            {
                                Destroy(redtruck.gameObject);
                                step = Step.eFillTruck;
                            });
                            for (int i = 0; i < 3; i++)
                            {
                                redtruck.Find("redtruck_b"+i).GetComponent<DOTweenAnimation>().DOPlay();
                            }
                        }
                    });
                    break;
            }
        }
    }
}
