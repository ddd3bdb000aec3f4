/*
 * Runs a two-stop loading scene in which the player's truck moves boxes into an aircraft and then
 * into a red truck. Trigger zones found by name under each target's parent first slow the drive
 * ("Pos1") and then pause it ("Pos"), setting the shared step. Each click then nudges the truck,
 * puts the head box in the claw and plays "jia". When that animation ends, OnAnimationEnd moves
 * the box onto the matching placeholder and drops the head of both lists. Emptying a list pays
 * coins and sends the target away, and the next click resumes driving.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class GrabScenarios : TruckScenarios
{
    /// <summary>
    /// Its parent must have children named "Pos" and "Pos1" carrying TriggerEvent components,
    /// because Start looks them up by those names.
    /// </summary>
    public Transform aircraft;
    public Transform redtruck;
    /// <summary>
    /// Consumed from index 0, each entry paired with boxesInAircraft[0], whose parent and local
    /// position it takes; boxesInAircraft needs at least as many entries.
    /// </summary>
    public List<Transform> boxes;
    public List<Transform> boxesInAircraft;
    /// <summary>
    /// Placeholders inside the red truck; a loaded box copies one's parent and local position and
    /// is drawn one sorting order above it.
    /// </summary>
    public List<Transform> boxesInTruck;
    /// <summary>
    /// Boxes waiting to go into the red truck, consumed from index 0 and paired with
    /// boxesInTruck[0] the same way boxes pairs with boxesInAircraft.
    /// </summary>
    public List<Transform> boxesBesideTruck;

    /// <summary>
    /// The flow alternates eBesideAircraft and eCarrayToAircraft until boxes is empty, then goes to
    /// eFillAircraft and eNone, then repeats the same pattern at the truck.
    /// </summary>
    enum Step{
        eNone,
        eBesideAircraft,        //to backing to spot to await remove to aircraft
        eCarrayToAircraft,      //remove picks to aircraft
        eFillAircraft,          //fill in aircraft
        eBesideTruck,
        eCarrayToTruck,         //remove picks to truck
        eFillTruck
    };
    /// <summary>
    /// Shared by Update, the trigger handlers and the animation callbacks; it starts at eNone, so
    /// clicks do nothing until a "Pos" trigger fires.
    /// </summary>
    Step step;

    void Start()
    {
        TriggerEvent trigger1 = aircraft.parent.Find("Pos").GetComponent<TriggerEvent>();
        trigger1.onTriggerEnter2D += OnBesideAircraft;

        TriggerEvent trigger2 = aircraft.parent.Find("Pos1").GetComponent<TriggerEvent>();
        trigger2.onTriggerEnter2D += OnBeforeAircraft;

        TriggerEvent trigger3 = redtruck.parent.Find("Pos").GetComponent<TriggerEvent>();
        trigger3.onTriggerEnter2D += OnBesideTruck;

        TriggerEvent trigger4 = redtruck.parent.Find("Pos1").GetComponent<TriggerEvent>();
        trigger4.onTriggerEnter2D += OnBeforeTruck;

        // The helper is added to the truck's Armature object so that its animation events,
        // including the end of "jia", reach OnAnimationEnd.
        AnimationEventUtil aeu = driveScene.GetTruck().Find("Armature").gameObject.AddComponent<AnimationEventUtil>();
        aeu.onAnimationEnd += OnAnimationEnd;
    }

    void Update()
    {
        if (InputUtil.CheckMouseOnUI()) return;

        if (Input.GetMouseButtonDown(0))
        {
            Debug.Log("step: " + step);
            switch (step)
            {
                // The step changes before the tween starts, and the carry cases just break, so a
                // second click cannot start another grab while one is in flight.
                case Step.eBesideAircraft:
                    if (boxes.Count > 0)
                    {
                        step = Step.eCarrayToAircraft;
                        Vector3 pos = driveScene.GetTruck().position;
                        Vector3 offset = Vector3.zero;
                        // Worked through for 4 boxes: clicks at counts 4 and 3 leave the truck in
                        // place, and clicks at counts 2 and 1 each move it 0.1 to the right, 0.2
                        // in total.
                        if (boxes.Count < 3)
                        {
                            offset = new Vector3(0.1f, 0f,0f);
                        }
                        driveScene.GetTruck().DOMove(pos + offset, 0.5f)
                        .OnComplete(() =>
                        {
                            // Parenting to the grab_2 slot makes the box follow the claw while
                            // "jia" plays; the local position places it in the claw.
                            boxes[0].parent = driveScene.GetTruck().Find("Armature/slots/grab_2");
                            boxes[0].localPosition = new Vector3(0.268f, 0.423f, -0.001f);
                            driveScene.GetTruck().GetComponentInChildren<Bones2D.Armature>().animator.Play("jia");
                            AudioPlayer.Instance.PlaySound("grab", 1f, 0f);
                        });
                    }
                    break;
                case Step.eCarrayToAircraft:
                    break;
                case Step.eFillAircraft:
                    // Resetting to eNone keeps later taps from resuming again and undoing the
                    // slow-down before the truck.
                    driveScene.ResumeDrive();
                    step = Step.eNone;
                    break;
                case Step.eBesideTruck:
                    if (boxesBesideTruck.Count > 0)
                    {
                        step = Step.eCarrayToTruck;
                        Vector3 pos = driveScene.GetTruck().position;
                        Vector3 offset = Vector3.zero;
                        // As at the aircraft, the nudge comes once fewer than 3 boxes are left
                        // beside the truck.
                        if (boxesBesideTruck.Count < 3)
                        {
                            offset = new Vector3(0.1f, 0f, 0f);
                        }
                        driveScene.GetTruck().DOMove(pos + offset, 0.5f)
                        .OnComplete(() =>
                        {
                            boxesBesideTruck[0].parent = driveScene.GetTruck().Find("Armature/slots/grab_2");
                            boxesBesideTruck[0].localPosition = new Vector3(0.268f, 0.423f, -0.001f);
                            driveScene.GetTruck().GetComponentInChildren<Bones2D.Armature>().animator.Play("jia");
                            AudioPlayer.Instance.PlaySound("grab", 1f, 0f);
                        });
                    }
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
    /// Entering the outer zone only slows the truck, and disabling the zone's own collider keeps
    /// later contacts from firing it again.
    /// </summary>
    public void OnBeforeAircraft(TriggerEvent te, Collider2D collider)
    {
        if (!IsColliderTruck(collider)) return;

        Debug.Log("OnBeforeStone.collider.gameObject: " + collider.gameObject);
        te.GetComponent<BoxCollider2D>().enabled = false;

        driveScene.SlowDrive();
    }

    public void OnBeforeTruck(TriggerEvent te, Collider2D collider)
    {
        if (!IsColliderTruck(collider)) return;

        Debug.Log("OnBeforePit.collider.gameObject: " + collider.gameObject);
        te.GetComponent<BoxCollider2D>().enabled = false;

        driveScene.SlowDrive();
    }

    /// <summary>
    /// Pausing and setting the step here is what lets Update act on clicks at the aircraft.
    /// </summary>
    public void OnBesideAircraft(TriggerEvent te, Collider2D collider){
        if (!IsColliderTruck(collider)) return;
        
        Debug.Log("OnBeforeStone.collider.gameObject: " + collider.gameObject);
        driveScene.PauseDrive();
        te.GetComponent<BoxCollider2D>().enabled = false;
        step = Step.eBesideAircraft;
    }

    public void OnBesideTruck(TriggerEvent te, Collider2D collider)
    {
        if (!IsColliderTruck(collider)) return;

        Debug.Log("OnBeforePit.collider.gameObject: " + collider.gameObject);
        driveScene.PauseDrive();
        te.GetComponent<BoxCollider2D>().enabled = false;
        step = Step.eBesideTruck;
    }

    /// <summary>
    /// Only the end of "jia" is handled. Switching the animator to "None" stops the claw, and the
    /// current step decides which pair of lists receives the box.
    /// </summary>
    public void OnAnimationEnd(AnimationEvent ae)
    {
        Debug.Log("OnAnimationEnd: " +  ae.stringParameter);
        if (ae.stringParameter == "jia")
        {
            driveScene.GetTruck().GetComponentInChildren<Bones2D.Armature>().animator.Play("None");

            if (step == Step.eCarrayToAircraft)
            {
                boxes[0].parent = boxesInAircraft[0].parent;
                boxes[0].localRotation = Quaternion.Euler(0, 0, 0f);
                // The step returns to eBesideAircraft only once this 0.1 s move finishes, so
                // clicks during it are ignored. Both list heads are removed here, so the next
                // click uses the next pair.
                boxes[0].DOLocalMove(boxesInAircraft[0].localPosition, 0.1f).OnComplete(()=> {
                    step = Step.eBesideAircraft;
                    boxes[0].GetComponent<SpriteRenderer>().sortingOrder = boxesInAircraft[0].GetComponent<SpriteRenderer>().sortingOrder;
                    boxes.RemoveAt(0);
                    boxesInAircraft.RemoveAt(0);
                    if (boxes.Count <= 0)
                    {
                        step = Step.eFillAircraft;

                        CollectCoins("");
                        // The aircraft then flies to local (10, 10) over 10 s while the helicopter
                        // sound plays.
                        DOTween.Sequence().AppendCallback(() =>
                        {
                            AudioPlayer.Instance.PlaySound("map_helicopter", 1f, 0f);
                            aircraft.DOLocalMove(new Vector3(10f, 10f, 0f), 10f).OnComplete(()=> {
                            });
                        });
                    }
                });
            }
            else if (step == Step.eCarrayToTruck)
            {
                boxesBesideTruck[0].parent = boxesInTruck[0].parent;
                boxesBesideTruck[0].localRotation = Quaternion.Euler(0, 0, 0f);
                boxesBesideTruck[0].DOLocalMove(boxesInTruck[0].localPosition, 0.1f).OnComplete(() =>
                {
                    step = Step.eBesideTruck;

                    // The +1 draws the loaded box above its placeholder, whereas the aircraft case
                    // copies the placeholder's sorting order unchanged.
                    boxesBesideTruck[0].GetComponent<SpriteRenderer>().sortingOrder = boxesInTruck[0].GetComponent<SpriteRenderer>().sortingOrder+1;
                    boxesBesideTruck.RemoveAt(0);
                    boxesInTruck.RemoveAt(0);
                    if (boxesBesideTruck.Count <= 0)
                    {
                        step = Step.eFillTruck;

                        CollectCoins("");
                        Sequence mySequence = DOTween.Sequence();
                        // The red truck slides 15 units right over 1.5 s and is then destroyed.
                        mySequence.Append(redtruck.DOBlendableLocalMoveBy(new Vector3(15f, 0f, 0f), 1.5f));
                        mySequence.AppendCallback(()=> {
                            Destroy(redtruck.gameObject);
                        });
                        // These run at once rather than after the slide; children "redtruck_b0" to
                        // "redtruck_b2", each with a DOTweenAnimation, must exist.
                        for (int i = 0; i < 3; i++)
                        {
                            redtruck.Find("redtruck_b" + i).GetComponent<DOTweenAnimation>().DOPlay();
                        }
                    }
                });
            }
        }
    }
}
