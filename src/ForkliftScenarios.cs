/*
 * Runs the forklift level's two loading stops, one at an aircraft and one at a red truck. Trigger
 * zones slow and then pause the drive, and each click carries the front box of a source list to
 * the matching slot of a target list. The private step field links the parts: the trigger handlers
 * set the Beside steps, and Update moves the forklift and starts the c animation. OnAnimationEnd
 * then places the box and goes back to Beside. Once the source list is empty, it sends the vehicle
 * off and sets the Fill step, so the next click resumes driving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ForkliftScenarios : TruckScenarios
{
    /// <summary>
    /// Beside waits for a click to load a box, Carray means a box is in transit and clicks are
    /// ignored, and Fill means the stop is done.
    /// </summary>
    enum Step
    {
        eNone,
        eBesideAircraft,
        eCarrayToAircraft,
        eFillAircraft,
        eBesideTruck,
        eCarrayToTruck,
        eFillTruck,
    }
    public Transform aircraft;
    public Transform redtruck;
    /// <summary>
    /// boxes and boxesBesideTruck are the boxes to load. boxesInAircraft and boxesInTruck are the
    /// target slots, matched by index. Each transfer removes the head of both lists, so each target
    /// list needs at least as many entries as its source list.
    /// </summary>
    public List<Transform> boxes;
    public List<Transform> boxesInAircraft;
    public List<Transform> boxesInTruck;
    public List<Transform> boxesBesideTruck;

    private Step step;

    void Start()
    {
        // The trigger zones are named Pos and Pos1 and hang off the parents of aircraft and
        // redtruck.
        var aircraftPosTrigger = aircraft.parent.Find("Pos").GetComponent<TriggerEvent>();
        aircraftPosTrigger.onTriggerEnter2D += OnBesideAircraft;

        var aircraftPos1Trigger = aircraft.parent.Find("Pos1").GetComponent<TriggerEvent>();
        aircraftPos1Trigger.onTriggerEnter2D += OnBeforeAircraft;


        var redtruckPosTrigger = redtruck.parent.Find("Pos").GetComponent<TriggerEvent>();
        redtruckPosTrigger.onTriggerEnter2D += OnBesideTruck;

        var redtruckPos1Trigger = redtruck.parent.Find("Pos1").GetComponent<TriggerEvent>();
        redtruckPos1Trigger.onTriggerEnter2D += OnBeforeTruck;

        var ae = driveScene.GetTruck().Find("Armature").gameObject.AddComponent<AnimationEventUtil>();
        ae.onAnimationEnd += OnAnimationEnd;
    }

    void Update()
    {
        if (InputUtil.CheckMouseOnUI())
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            Debug.Log("step: " + step);

            switch(step)
            {
                case Step.eCarrayToAircraft:

                    break;

                case Step.eBesideAircraft:

                    // With nothing left to load, the click does nothing and step stays
                    // eBesideAircraft.
                    if(boxes.Count <= 0)
                    {
                        break;
                    }
                    // The step changes before the tween starts, so further clicks land in the
                    // empty case until this box is placed.
                    step = Step.eCarrayToAircraft;

                    var pos = driveScene.GetTruck().position;
                    Vector3 distance = Vector3.zero;
                    // With four boxes, the first two clicks move by zero and the last two creep
                    // 0.1 units right. The 0.5 s tween runs either way, so the box is always
                    // attached after it finishes.
                    if(boxes.Count < 3)
                    {
                        distance = new Vector3(0.1f, 0, 0);
                    }
                    driveScene.GetTruck().DOMove(pos + distance, .5f).OnComplete(delegate
                    {
                        // Parenting the box to the fork slot makes it ride with the c lift
                        // animation.
                        boxes[0].parent = driveScene.GetTruck().Find("Armature/slots/gray_forklift_3");
                        driveScene.GetTruck().GetComponentInChildren<Bones2D.Armature>().animator.Play("c");
                        AudioPlayer.Instance.PlaySound("forklift", 1f, 0f);
                    });


                    break;

                case Step.eFillAircraft:

                    // This can run as soon as eFillAircraft is set, while the aircraft is still
                    // flying away.
                    driveScene.ResumeDrive();
                    step = Step.eNone;

                    break;

                case Step.eBesideTruck:

                    if(boxesBesideTruck.Count <= 0)
                    {
                        break;
                    }
                    // As at the aircraft, the step changes first so that clicks are ignored during
                    // the carry.
                    step = Step.eCarrayToTruck;

                    var pos2 = driveScene.GetTruck().position;
                    Vector3 distance2 = Vector3.zero;
                    // As at the aircraft, the forklift creeps forward once fewer than three
                    // boxes are left beside the truck.
                    if(boxesBesideTruck.Count < 3)
                    {
                        distance2 = new Vector3(0.1f, 0, 0);
                    }
                    driveScene.GetTruck().DOMove(pos2 + distance2, .5f).OnComplete(delegate
                    {
                        boxesBesideTruck[0].parent = driveScene.GetTruck().Find("Armature/slots/gray_forklift_3");
                        driveScene.GetTruck().GetComponentInChildren<Bones2D.Armature>().animator.Play("c");
                        AudioPlayer.Instance.PlaySound("forklift", 1f, 0f);
                    });

                    break;

                case Step.eCarrayToTruck:

                    break;

                case Step.eFillTruck:

                    driveScene.ResumeDrive();
                    step = Step.eNone;

                    break;
            }
        }

    }


    /// <summary>
    /// Every zone handler disables its own collider on first truck contact, so each zone fires
    /// once.
    /// </summary>
    public void OnBeforeAircraft(TriggerEvent te, Collider2D collider)
    {
        if (IsColliderTruck(collider) == false)
        {
            return;
        }

        Debug.Log("OnBeforeStone.collider.gameObject: " + collider.gameObject);


        te.GetComponent<BoxCollider2D>().enabled = false;
        driveScene.SlowDrive();
    }

    public void OnBesideAircraft(TriggerEvent te, Collider2D collider)
    {
        if (IsColliderTruck(collider) == false)
        {
            return;
        }

        Debug.Log("OnBeforeStone.collider.gameObject: " + collider.gameObject);

        te.GetComponent<BoxCollider2D>().enabled = false;
        driveScene.PauseDrive();
        step = Step.eBesideAircraft;
    }

    public void OnBeforeTruck(TriggerEvent te, Collider2D collider)
    {
        if (IsColliderTruck(collider) == false)
        {
            return;
        }

        Debug.Log("OnBeforePit.collider.gameObject: " + collider.gameObject);

        te.GetComponent<BoxCollider2D>().enabled = false;
        driveScene.SlowDrive();
    }

    public void OnBesideTruck(TriggerEvent te, Collider2D collider)
    {
        if (IsColliderTruck(collider) == false)
        {
            return;
        }

        Debug.Log("OnBeforePit.collider.gameObject: " + collider.gameObject);

        te.GetComponent<BoxCollider2D>().enabled = false;
        driveScene.PauseDrive();
        step = Step.eBesideTruck;
    }

    /// <summary>
    /// Reacts only to the end of the c animation. The carried box is always the head of the current
    /// source list, so this must follow the click in Update that attached it.
    /// </summary>
    public void OnAnimationEnd(AnimationEvent ae)
    {
        Debug.Log("OnAnimationEnd: " + ae.stringParameter);

        if(ae.stringParameter == "c")
        {
            driveScene.GetTruck().GetComponentInChildren<Bones2D.Armature>().animator.Play("None");

            switch (step)
            {
                case Step.eCarrayToAircraft:
                    // The box moves under the slot's parent and slides to the slot's local
                    // position in 0.1 s before taking its sorting order. Both list heads are
                    // removed only after that, so the next click picks up the following pair.
                    boxes[0].parent = boxesInAircraft[0].parent;
                    boxes[0].DOLocalMove(boxesInAircraft[0].localPosition, .1f).OnComplete(delegate
                    {
                        step = Step.eBesideAircraft;
                        boxes[0].GetComponent<SpriteRenderer>().sortingOrder = boxesInAircraft[0].GetComponent<SpriteRenderer>().sortingOrder;
                        boxes.RemoveAt(0);
                        boxesInAircraft.RemoveAt(0);

                        // After the last box, CollectCoins runs and the aircraft flies to local
                        // (10, 10, 0) over 10 s with the helicopter sound.
                        if(boxes.Count <= 0)
                        {
                            step = Step.eFillAircraft;
                            CollectCoins("");
                            Sequence sequence = DOTween.Sequence();
                            sequence.AppendCallback(delegate
                            {
                                AudioPlayer.Instance.PlaySound("map_helicopter", 1f, 0f);
                                aircraft.DOLocalMove(new Vector3(10, 10, 0), 10).OnComplete(delegate
                                {

                                });
                            });
                        }
                    });
                    break;

                case Step.eCarrayToTruck:
                    boxesBesideTruck[0].parent = boxesInTruck[0].parent;
                    boxesBesideTruck[0].DOLocalMove(boxesInTruck[0].localPosition, .1f).OnComplete(delegate
                    {
                        step = Step.eBesideTruck;
                        // Here the slot object is a visible placeholder: the real box draws one
                        // sorting order above it, and the placeholder is then hidden.
                        boxesBesideTruck[0].GetComponent<SpriteRenderer>().sortingOrder = boxesInTruck[0].GetComponent<SpriteRenderer>().sortingOrder + 1;
                        boxesInTruck[0].gameObject.SetActive(false);
                        boxesBesideTruck.RemoveAt(0);
                        boxesInTruck.RemoveAt(0);

                        if(boxesBesideTruck.Count <= 0)
                        {
                            CollectCoins("");

                            Sequence sequence2 = DOTween.Sequence();
                            // The red truck drives to local x 15 in 2 s and is then destroyed.
                            // eFillTruck is set only after that, so clicks in the meantime meet
                            // the empty-list check and do nothing.
                            sequence2.Append(redtruck.DOLocalMoveX(15, 2));
                            sequence2.AppendCallback(delegate
                            {
                                UnityEngine.Object.Destroy(redtruck.gameObject);
                                step = Step.eFillTruck;
                            });

                            // Plays the DOTweenAnimation on redtruck_b0, redtruck_b1 and
                            // redtruck_b2 while the truck drives off.
                            for(int i= 0; i < 3; i++)
                            {
                                redtruck.Find("redtruck_b" + i).GetComponent<DOTweenAnimation>().DOPlay();
                            }

                        }

                    });
                    break;
            }

        }


    }
}
