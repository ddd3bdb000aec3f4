/*
 * Runs a loading minigame. The driving truck slows on entering the Pos1 trigger and stops at Pos.
 * After that, each click moves the first box beside the truck onto the truck's loader slot and
 * plays armature animation "1". When that animation ends, the box settles on the first placeholder
 * in boxesInTruck and both lists drop their head. After the last box a coin flies, redtruck drives
 * off and is destroyed, and one more click resumes driving.
 */
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;
using UnityEngine.Events;

public class WheelScenarios : TruckScenarios
{
    private enum Step
    {
        eNone = 0,
        eBesideTruck,
        eCarrayToTruck,
        eFillTruck,
    }
    public Transform redtruck;
    public List<Transform> boxesInTruck;
    public List<Transform> boxesBesideTruck;

    Step step;
    void Start()
    {
        // Each trigger fires once, because its handler disables the trigger's own BoxCollider2D
        // after the truck enters it.
        var redtruckPosTrigger = redtruck.parent.Find("Pos").GetComponent<TriggerEvent>();
        redtruckPosTrigger.onTriggerEnter2D += OnBesideTruck;

        var redtruckPos1Trigger = redtruck.parent.Find("Pos1").GetComponent<TriggerEvent>();
        redtruckPos1Trigger.onTriggerEnter2D += OnBeforeTruck;

        // AnimationEventUtil is added at runtime to the player truck's Armature so its
        // animation-end events reach OnAnimationEnd.
        var aeu = driveScene.GetTruck().Find("Armature").gameObject.AddComponent<AnimationEventUtil>();
        aeu.onAnimationEnd += OnAnimationEnd;
    }
	
	// Update is called once per frame
	void Update () 
    {
        if (InputUtil.CheckMouseOnUI())
            return;

        if (Input.GetMouseButtonDown(0))
        {
            Debug.Log("step: " + step);
            switch(step)
            {
                case Step.eBesideTruck:
                if (boxesBesideTruck.Count > 0)
                    {
                        // Step becomes eCarrayToTruck, which has no case here, so clicks are
                        // ignored until the animation end moves the box.
                        step = Step.eCarrayToTruck;

                        boxesBesideTruck[0].parent = driveScene.GetTruck().Find("Armature/slots/gray_wheel_5");
                        // The box rides on the gray_wheel_5 slot at a fixed offset while animation
                        // "1" plays.
                        boxesBesideTruck[0].localPosition = new Vector3(0.39f, 0.09f, 0f);

                        driveScene.GetTruck().GetComponentInChildren<Bones2D.Armature>().animator.Play("1");
                        AudioPlayer.Instance.PlaySound("bulldozer");
                    }
                    break;
                case Step.eFillTruck:
                    {
                        // Final click: driving resumes and eNone ends all click handling in this
                        // scenario.
                        driveScene.ResumeDrive();
                        step = Step.eNone;
                    }
                    break;
            }
        }
	}

    public void OnBeforeTruck(TriggerEvent te, Collider2D collider)
    {
        if (!IsColliderTruck(collider))
            return;

        te.GetComponent<BoxCollider2D>().enabled = false;

        driveScene.SlowDrive();
    }

    public void OnBesideTruck(TriggerEvent te, Collider2D collider)
    {
        if (!IsColliderTruck(collider))
            return;

        Debug.Log("OnBeforePit.collider.gameObject: " + collider.gameObject);

        driveScene.PauseDrive();

        te.GetComponent<BoxCollider2D>().enabled = false;

        step = Step.eBesideTruck;

    }

    public void OnAnimationEnd(AnimationEvent ae)
    {
        Debug.Log("OnAnimationEnd: " + ae.stringParameter);
        // Only the end of animation "1" is handled, and then the armature is switched to state
        // "None".
        if (ae.stringParameter == "1")
        {
            driveScene.GetTruck().GetComponentInChildren<Bones2D.Armature>().animator.Play("None");
            switch (step)
            {
                case Step.eCarrayToTruck:
                    {
                        // Reparenting to the placeholder's parent and tweening to its local
                        // position over 0.1 s puts the box exactly in the placeholder's spot.
                        boxesBesideTruck[0].parent = boxesInTruck[0].parent;
                        boxesBesideTruck[0].DOLocalMove(boxesInTruck[0].localPosition, 0.1f).OnComplete(() =>
                        {
                            step = Step.eBesideTruck;
                            // The box is drawn one order above the placeholder, which is then
                            // hidden. Both lists drop index 0, so they stay paired by position,
                            // and boxesInTruck needs at least as many entries as boxesBesideTruck.
                            boxesBesideTruck[0].GetComponent<SpriteRenderer>().sortingOrder = boxesInTruck[0].GetComponent<SpriteRenderer>().sortingOrder + 1;
                            boxesInTruck[0].gameObject.SetActive(false);
                            boxesBesideTruck.RemoveAt(0);

                            boxesInTruck.RemoveAt(0);
                            if(boxesBesideTruck.Count <= 0)
                            {
                                step = Step.eFillTruck;
                                CollectCoins("");
                                var seq = DG.Tweening.DOTween.Sequence();
                                // redtruck slides to local x 15 over 3 s and is then destroyed.
                                // Meanwhile the DOTweenAnimations on its children redtruck_b0 to
                                // redtruck_b2 are played.
                                seq.Append(redtruck.DOLocalMoveX(15f, 3f));
                                seq.AppendCallback(() =>
                                {
                                    Destroy(redtruck.gameObject);
                                });

                                for (int i = 0; i < 3; ++i)
                                {
                                    redtruck.Find("redtruck_b" + i).GetComponent<DG.Tweening.DOTweenAnimation>().DOPlay();
                                }
                            }
                        });
                    }
                    break;
            }
        }
    }

}
