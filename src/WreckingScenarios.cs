/*
 * Runs a level where the truck stops at two stones. Each stone has a Pos1 trigger that slows the
 * truck and a Pos trigger that pauses it and makes that stone the target. While the truck waits,
 * clicks play the truck's "z" animation. The AnimationEventUtil added in Start reports each clip
 * end, and every end of "z" fires a burst and counts one hit. The third hit hides the stone and
 * collects coins, and the next click resumes driving. Each trigger switches its own collider off,
 * so it fires only once.
 */
using UnityEngine;
using DG.Tweening;
using Bones2D;

public class WreckingScenarios : TruckScenarios
{
    public Transform stone1;
    public Transform stone2;
    /// <summary>
    /// Hits landed on each stone; both counters start at 0 and the third hit finishes that stone.
    /// </summary>
    private int stone1Counter = 0;
    private int stone2Counter = 0;
    /// <summary>
    /// Tracks which stone the truck waits at and whether that stone is finished; in eNone, clicks
    /// do nothing.
    /// </summary>
    private enum Step
    {
        eNone = 0,
        eBeforeStone1 = 1,
        eSmashStone1 = 2,
        eBeforeStone2 = 3,
        eSmashStone2 = 4,
    }
    private Step step = Step.eNone;

    public Transform burst1;
    public Transform burst2;

    void Start()
    {
        TriggerEvent stone1PosTrigger = stone1.Find("Pos").GetComponent<TriggerEvent>();
        stone1PosTrigger.onTriggerEnter2D += this.OnBesideStone;
        TriggerEvent stone1Pos1Trigger = stone1.Find("Pos1").GetComponent<TriggerEvent>();
        stone1Pos1Trigger.onTriggerEnter2D += this.OnBeforeStone;

        TriggerEvent stone2PosTrigger = stone2.Find("Pos").GetComponent<TriggerEvent>();
        stone2PosTrigger.onTriggerEnter2D += this.OnBesideStone;
        TriggerEvent stone2Pos1Trigger = stone2.Find("Pos1").GetComponent<TriggerEvent>();
        stone2Pos1Trigger.onTriggerEnter2D += this.OnBeforeStone;
        // The relay is added to the truck's Armature and subscribed here, before any clip end can
        // be reported to it.
        AnimationEventUtil aeu = driveScene.GetTruck().Find("Armature").gameObject.AddComponent<AnimationEventUtil>();
        aeu.onAnimationEnd += OnAnimationEnd;
    }

    void Update()
    {
        // Clicks over UI are ignored, so pressing a button does not also swing at the stone.
        if (InputUtil.CheckMouseOnUI()) return;

        if (Input.GetMouseButtonDown(0))
        {
            switch (step)
            {
                case Step.eBeforeStone1:
                    driveScene.GetTruck().GetComponentInChildren<Armature>().animator.Play("z");
                    AudioPlayer.Instance.PlaySound("wrecking_1", 1.0f, 0);
                    break;
                case Step.eBeforeStone2:
                    driveScene.GetTruck().GetComponentInChildren<Armature>().animator.Play("z");
                    AudioPlayer.Instance.PlaySound("wrecking_1", 1.0f, 0);
                    break;
                // After the third hit the step is eSmashStone1 or eSmashStone2; the next click
                // resumes driving and returns to eNone.
                case Step.eSmashStone1:
                    driveScene.ResumeDrive();//继续
                    step = Step.eNone;
                    break;
                case Step.eSmashStone2:
                    driveScene.ResumeDrive();//继续
                    step = Step.eNone;
                    break;
                    
            }
        }
    }

    public void OnBeforeStone(TriggerEvent te, Collider2D collider)
    {
        // Only the truck's collider counts. Disabling this Pos1 trigger keeps it from slowing the
        // truck a second time.
        if (!IsColliderTruck(collider))
            return;
        te.GetComponent<BoxCollider2D>().enabled = false;
        driveScene.SlowDrive();
    }

    public void OnBesideStone(TriggerEvent te, Collider2D collider)
    {
        if (!IsColliderTruck(collider))
            return;
        Debug.Log("OnBeforeStone.collider.gameObject: " + collider.gameObject);

        // The trigger's parent shows which stone was reached; a Pos under any other parent changes
        // nothing.
        if (te.transform.parent == stone1)
        {
            driveScene.PauseDrive();
            stone1.Find("Pos").GetComponent<BoxCollider2D>().enabled = false;
            step = Step.eBeforeStone1;
        }else if (te.transform.parent == stone2)
        {
            driveScene.PauseDrive();
            stone2.Find("Pos").GetComponent<BoxCollider2D>().enabled = false;
            step = Step.eBeforeStone2;
        }
 
        
    }



    /// <summary>
    /// Handles a trigger on a stone object itself. It turns off the stone's polygon collider,
    /// parents the stone to a deep bone of the truck's armature so it moves with that part, and
    /// marks the stone finished.
    /// </summary>
    public void OnSmashStone(TriggerEvent te, Collider2D collider)
    {
        if (!IsColliderTruck(collider))
            return;
        Debug.Log("OnGetStone.collider.gameObject: " + collider.gameObject);
       
        if (te.transform == stone1)
        {
            stone1.GetComponent<PolygonCollider2D>().enabled = false;
            Transform truck = driveScene.GetTruck();
            // Transform.Find returns null when this path is missing, and the stone would then be
            // left with no parent.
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
        // The relay reports every clip end with the clip name in stringParameter; only "z" counts
        // as a hit.
        if (ae.stringParameter == "z")
        {
            // Playing "None" moves the animator off "z", so the next click starts it again.
            driveScene.GetTruck().GetComponentInChildren<Armature>().animator.Play("None");
            switch (step)
            {
                case Step.eBeforeStone1:
                    stone1Counter++;
                    burst1.GetComponent<Particle2DSystem>().Play();
                    // Example: the first and second ends of "z" only fire the burst. The third
                    // makes the counter 3, hides the sprite and sets eSmashStone1, so the next
                    // click resumes driving.
                    if (stone1Counter >= 3) {
                        stone1.GetComponent<SpriteRenderer>().enabled = false;
                        step = Step.eSmashStone1;
                        CollectCoins("");
                        AudioPlayer.Instance.PlaySound("wrecking_2", 1.0f, 0);
                    }
                    break;
                case Step.eBeforeStone2:
                    stone2Counter++;
                    burst2.GetComponent<Particle2DSystem>().Play();
                    if (stone2Counter >= 3) {
                        stone2.GetComponent<SpriteRenderer>().enabled = false;
                        step = Step.eSmashStone2;
                        CollectCoins("");
                        AudioPlayer.Instance.PlaySound("wrecking_2", 1.0f, 0);
                    }
                    break;
            }
        }
    }
}
