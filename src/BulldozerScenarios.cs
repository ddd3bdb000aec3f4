/*
 * Runs a tap-driven bulldozer level as a small state machine: trigger callbacks wired in Start
 * pause the drive and advance the private step field, and Update resumes driving on a mouse click
 * according to that step. The truck stops before a stone and picks it up onto a bone of its
 * armature. It then drops that stone into a pit that fades out, and later hands a second stone to
 * an aircraft that flies off with it. The pit and aircraft scenes each run a DOTween sequence that
 * ends by resuming the drive and calling CollectCoins.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
public class BulldozerScenarios : TruckScenarios
{
    public Transform stone1;
    public Transform pit1;

    public Transform stone2;

    public Transform aircraft;

    /// <summary>
    /// Current stage of the scenario; Update reads it to decide what a click does, and the trigger
    /// handlers and tween callbacks write it.
    /// </summary>
    private Step step;
    void Start()
    {
        // Each stone has a "Pos" child trigger that stops the truck in front of it, and its own
        // trigger that fires on contact. Both stones share the same handlers, which tell them
        // apart by transform.
        TriggerEvent stonePosTrigger = stone1.Find("Pos").GetComponent<TriggerEvent>();
        stonePosTrigger.onTriggerEnter2D += OnBeforeStone;
        TriggerEvent stoneTrigger = stone1.GetComponent<TriggerEvent>();
        stoneTrigger.onTriggerEnter2D += OnGetStone;
        TriggerEvent pitPosTrigger = pit1.Find("Pos").GetComponent<TriggerEvent>();
        pitPosTrigger.onTriggerEnter2D += OnBeforePit;

        TriggerEvent stone2PosTrigger = stone2.Find("Pos").GetComponent<TriggerEvent>();
        stone2PosTrigger.onTriggerEnter2D += OnBeforeStone;
        TriggerEvent stone2Trigger = stone2.GetComponent<TriggerEvent>();
        stone2Trigger.onTriggerEnter2D += OnGetStone;

        TriggerEvent aircraftPosTrigger = aircraft.Find("Pos").GetComponent<TriggerEvent>();
        aircraftPosTrigger.onTriggerEnter2D += OnBeforeAirCraft;
    }


    void Update()
    {
        // Clicks on UI are ignored, so pressing a button never also advances the scenario.
        if (InputUtil.CheckMouseOnUI()) return;
        if (Input.GetMouseButtonDown(0))
        {
            switch (step)
            {
                // The step is not changed here; it stays eBeforeStone1 until OnGetStone fires on
                // contact, so repeated clicks only call ResumeDrive again.
                case Step.eBeforeStone1:
                    driveScene.ResumeDrive();
                    break;
                // The step stays eGetStone1 until OnBeforePit sets eBeforePit1, so every click in
                // between resumes the drive and replays the sound.
                case Step.eGetStone1:
                    driveScene.ResumeDrive();
                    AudioPlayer.Instance.PlaySound("bulldozer");
                    break;
                // Clicks are ignored while the pit sequence runs; its own callback resumes the
                // drive.
                case Step.eBeforePit1:
                case Step.eHidePit1:
                    break;
                case Step.eBeforeStone2:
                    driveScene.ResumeDrive();
                    break;
                // The second stone's carry ends the click-driven part, so the step is reset to
                // keep later clicks from replaying the sound.
                case Step.eGetStone2:
                    driveScene.ResumeDrive();
                    AudioPlayer.Instance.PlaySound("bulldozer");
                    step = Step.eNone;
                    break;
                default:
                    break;
            }
        }
    }


    public void OnBeforeStone(TriggerEvent te, Collider2D collider)
    {
        if (IsColliderTruck(collider))
        {
            Debug.Log("OnBeforeStone.collider.gameObject: " + collider.gameObject);
            // The handler is attached to the "Pos" child, so its parent identifies which stone was
            // reached.
            if (te.transform.parent == stone1)
            {
                driveScene.PauseDrive();
                // Disabling the Pos collider makes this stop happen only once per stone.
                stone1.Find("Pos").GetComponent<BoxCollider2D>().enabled = false;
                step = Step.eBeforeStone1;
            }
            else if (te.transform.parent == stone2)
            {
                driveScene.PauseDrive();
                stone2.Find("Pos").GetComponent<BoxCollider2D>().enabled = false;
                step = Step.eBeforeStone2;
            }
        }
    }

    public void OnGetStone(TriggerEvent te, Collider2D collider)
    {
        if (IsColliderTruck(collider))
        {
            Debug.Log("OnGetStone.collider.gameObject: " + collider.gameObject);
            // Here the trigger is on the stone itself, so te.transform is compared directly.
            if (te.transform == stone1)
            {
                // Turning off the stone's collider before reparenting keeps the carried stone from
                // firing this trigger again.
                stone1.GetComponent<PolygonCollider2D>().enabled = false;
                Transform truck = driveScene.GetTruck();
                // Parenting the stone under this bone of the truck's armature makes it move with
                // that bone; the local offset (0.78, -0.13) places it at the same spot for both
                // stones.
                stone1.parent = truck.Find("Armature/root/bone/gray_bulldozer_2/gray_bulldozer_3/gray_bulldozer_31");
                stone1.localPosition = new Vector3(0.78f, -0.13f, 0);
                step = Step.eGetStone1;
            }
            else if (te.transform == stone2)
            {
                stone2.GetComponent<PolygonCollider2D>().enabled = false;
                Transform truck = driveScene.GetTruck();
                stone2.parent = truck.Find("Armature/root/bone/gray_bulldozer_2/gray_bulldozer_3/gray_bulldozer_31");
                stone2.localPosition = new Vector3(0.78f, -0.13f, 0);
                step = Step.eGetStone2;
            }
        }
    }

    public void OnBeforePit(TriggerEvent te, Collider2D collider)
    {
        if (IsColliderTruck(collider))
        {
            Debug.Log("OnBeforePit.collider.gameObject: " + collider.gameObject);
            step = Step.eBeforePit1;
            driveScene.PauseDrive();
            te.gameObject.SetActive(false);
            // Moving stone1 under the pit's transform detaches it from the truck, and it is then
            // among the pit's children that get faded.
            stone1.parent = te.gameObject.transform.parent;
            // Timeline: 0–0.5 s the stone slides to the Pos position; at 0.5 s all sprites under
            // the pit start a 0.5 s fade; the interval waits out that fade, so the drive resumes
            // at 1.0 s.
            Sequence sequence = DOTween.Sequence();
            sequence.Append(stone1.DOMove(te.gameObject.transform.position, 0.5f));
            sequence.AppendCallback(() =>
            {
                SpriteRenderer[] renderers = te.transform.parent.GetComponentsInChildren<SpriteRenderer>();
                foreach (var item in renderers)
                {
                    item.DOFade(0, 0.5f);
                }
                step = Step.eHidePit1;
            });
            sequence.AppendInterval(0.5f);
            sequence.AppendCallback(() =>
            {
                driveScene.ResumeDrive();
                step = Step.eNone;
                CollectCoins("");
            });
        }
    }

    public void OnBeforeAirCraft(TriggerEvent te, Collider2D collider)
    {
        if (IsColliderTruck(collider))
        {
            Debug.Log("OnBeforeAirCraft.collider.gameObject: " + collider.gameObject);
            step = Step.eBeforeAirCraft;
            driveScene.PauseDrive();
            te.gameObject.SetActive(false);
            // te's parent is the aircraft, so stone2 becomes its child and follows the aircraft's
            // later move.
            stone2.parent = te.transform.parent;
            Sequence sequence = DOTween.Sequence();
            // Sends stone2 to the aircraft's "stone" child so it appears to be loaded there.
            sequence.Append(stone2.DOMove(te.transform.parent.Find("stone").position, 0.5f));
            sequence.AppendCallback(() =>
            {
                AudioPlayer.Instance.PlaySound("map_helicopter");
                // The aircraft takes 10 s to reach local (10, 10, 0), while the drive resumes
                // about 1.0 s into the sequence, so the flight continues as the truck drives on.
                aircraft.DOLocalMove(new Vector3(10, 10, 0), 10).OnComplete(() =>
                {

                });
            });
            sequence.AppendInterval(0.5f);
            sequence.AppendCallback(() =>
            {
                driveScene.ResumeDrive();
                CollectCoins("");
            });
        }
    }

    /// <summary>
    /// Stages in the order the level reaches them; Update's switch keys off these values.
    /// </summary>
    enum Step
    {
        eNone,
        eBeforeStone1,
        eGetStone1,
        eBeforePit1,
        eHidePit1,
        eBeforeStone2,
        eGetStone2,
        eBeforeAirCraft,
    }
}
