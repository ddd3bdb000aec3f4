/*
 * Runs a tap-driven concrete-mixer level. The truck collects water, then cement, then fills two
 * houses with concrete, and the private step field records which stage it is in. Every station has
 * two child triggers. "Pos1" disables itself and calls SlowDrive, and "Pos" pauses the drive and
 * starts that station's effects. Timed DOTween sequences move the step to a "got" or "filled"
 * value, and a mouse click in Update then resumes driving. At the houses, a click first starts the
 * fill animation, and a second click after it ends resumes the drive.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
public class ConcreteScenarios : TruckScenarios
{
    public Transform water;
    public Transform cement;

    public Transform house2;
    public Transform house3;

    /// <summary>
    /// Written by trigger handlers, tween callbacks and Update; Update reads it to choose what a
    /// click does.
    /// </summary>
    private Step step;

    void Start()
    {
        // Both houses share OnBesideHouse and OnBeforeHouse; OnBesideHouse tells them apart by the
        // trigger's parent.
        TriggerEvent waterPosTrigger = water.Find("Pos").GetComponent<TriggerEvent>();
        waterPosTrigger.onTriggerEnter2D += OnBesideWater;
        TriggerEvent waterPos1Trigger = water.Find("Pos1").GetComponent<TriggerEvent>();
        waterPos1Trigger.onTriggerEnter2D += OnBeforeWater;

        TriggerEvent cementPosTrigger = cement.Find("Pos").GetComponent<TriggerEvent>();
        cementPosTrigger.onTriggerEnter2D += OnBesideCement;
        TriggerEvent cementPos1Trigger = cement.Find("Pos1").GetComponent<TriggerEvent>();
        cementPos1Trigger.onTriggerEnter2D += OnBeforeCement;

        TriggerEvent house2PosTrigger = house2.Find("Pos").GetComponent<TriggerEvent>();
        house2PosTrigger.onTriggerEnter2D += OnBesideHouse;
        TriggerEvent house2Pos1Trigger = house2.Find("Pos1").GetComponent<TriggerEvent>();
        house2Pos1Trigger.onTriggerEnter2D += OnBeforeHouse;

        TriggerEvent house3PosTrigger = house3.Find("Pos").GetComponent<TriggerEvent>();
        house3PosTrigger.onTriggerEnter2D += OnBesideHouse;
        TriggerEvent house3Pos1Trigger = house3.Find("Pos1").GetComponent<TriggerEvent>();
        house3Pos1Trigger.onTriggerEnter2D += OnBeforeHouse;
    }


    void Update()
    {
        if (InputUtil.CheckMouseOnUI()) return;
        if (Input.GetMouseButtonDown(0))
        {
            switch (step)
            {
                // Until the 1 s delay in OnBesideWater sets eGetWater, the step is eBeforeWater,
                // which falls to default, so early clicks do nothing.
                case Step.eGetWater:
                    driveScene.ResumeDrive();
                    step = Step.eNone;
                    break;
                case Step.eGetCement:
                    driveScene.ResumeDrive();
                    step = Step.eNone;
                    break;
                case Step.eBeforeCement:
                case Step.eFillingHouse2:
                case Step.eFillingHouse3:
                    break;
                // At a house the first click starts the fill; the matching eFillHouse value, set
                // when the fill finishes, makes the next click resume the drive.
                case Step.eBeforeHouse2:
                    FillingHouse2();
                    break;
                case Step.eFillHouse2:
                    driveScene.ResumeDrive();
                    step = Step.eNone;
                    break;
                case Step.eBeforeHouse3:
                    FillingHouse3();
                    break;
                case Step.eFillHouse3:
                    driveScene.ResumeDrive();
                    step = Step.eNone;
                    break;
                default:
                    break;
            }
        }
    }

    public void OnBeforeCement(TriggerEvent te, Collider2D collider)
    {
        if (IsColliderTruck(collider))
        {
            // te is the Pos1 trigger itself; disabling its collider makes the slowdown happen
            // once.
            te.GetComponent<BoxCollider2D>().enabled = false;
            driveScene.SlowDrive();
        }
    }

    public void OnBeforeWater(TriggerEvent te, Collider2D collider)
    {
        if (IsColliderTruck(collider))
        {
            te.GetComponent<BoxCollider2D>().enabled = false;
            driveScene.SlowDrive();
        }
    }

    public void OnBeforeHouse(TriggerEvent te, Collider2D collider)
    {
        if (IsColliderTruck(collider))
        {
            te.GetComponent<BoxCollider2D>().enabled = false;
            driveScene.SlowDrive();
        }
    }

    public void OnBesideWater(TriggerEvent te, Collider2D collider)
    {
        if (IsColliderTruck(collider))
        {
            Debug.Log("OnBeforeWater.collider.gameObject: " + collider.gameObject);
            driveScene.PauseDrive();
            // Disabling the Pos collider keeps the pause and effects from repeating if the truck
            // overlaps the trigger again.
            water.Find("Pos").GetComponent<BoxCollider2D>().enabled = false;
            step = Step.eBeforeWater;
            water.Find("DropWater").GetComponent<Particle2DSystem>().Play();
            AudioPlayer.Instance.PlaySound("concrete_water");
            // Waits 1 s while the water particles play before clicks may resume the drive.
            Sequence sequence = DOTween.Sequence();
            sequence.AppendInterval(1);
            sequence.AppendCallback(() =>
            {
                step = Step.eGetWater;
            });
        }
    }

    public void OnBesideCement(TriggerEvent te, Collider2D collider)
    {
        if (IsColliderTruck(collider))
        {
            Debug.Log("OnBeforeCement.collider.gameObject: " + collider.gameObject);
            driveScene.PauseDrive();
            cement.Find("Pos").GetComponent<BoxCollider2D>().enabled = false;
            step = Step.eBeforeCement;
            AudioPlayer.Instance.PlaySound("concrete_concrete");
            cement.Find("AxeBurstClay").GetComponent<Particle2DSystem>().Play();
            Sequence sequence = DOTween.Sequence();
            sequence.AppendInterval(1);
            sequence.AppendCallback(() =>
            {
                step = Step.eGetCement;
            });
        }
    }

    void FillingHouse2()
    {
        this.step = Step.eFillingHouse2;
        house2.parent.Find("j/AxeBurstClay").gameObject.SetActive(true);
        // Fill time is (height / fre) * jiange: 3.82 / 0.1 = 38.2 steps of 0.1 s, i.e. 3.82 s, so
        // the smoke climbs the full 3.82 units in the same time the sequence waits.
        float height = 3.82f;
        float fre = 0.1f;
        float jiange = 0.1f;
        float time = (height / fre) * jiange;
        ScheduleManager.Schedule(() =>
        {

        }, 0, true, jiange);
        AudioPlayer.Instance.PlaySound("concrete_dump");
        house2.Find("1/SmokeSmall").gameObject.SetActive(true);
        // The smoke under child "1" rises by height over the fill time and is hidden when it
        // arrives.
        house2.Find("1/SmokeSmall").DOBlendableMoveBy(new Vector3(0, height, 0), time).OnComplete(() =>
        {
            house2.Find("1/SmokeSmall").gameObject.SetActive(false);
        });
        Sequence sequence = DOTween.Sequence();
        sequence.AppendInterval(time);
        // When the fill ends, the step becomes eFillHouse2 so the next click resumes the drive.
        // The house sprite is hidden and "j" is deactivated, which also hides its AxeBurstClay
        // child.
        sequence.AppendCallback(() =>
        {
            step = Step.eFillHouse2;
            house2.GetComponent<SpriteRenderer>().enabled = false;

            house2.parent.Find("j").gameObject.SetActive(false);
            AudioPlayer.Instance.PlaySound("concrete_house");
            CollectCoins("");
        });
    }

    void FillingHouse3()
    {
        this.step = Step.eFillingHouse3;
        house3.parent.Find("j/AxeBurstClay").gameObject.SetActive(true);
        float height = 4.32f;
        float fre = 0.1f;
        float jiange = 0.1f;
        // Adds one extra interval to the formula: 4.32 / 0.1 * 0.1 + 0.1 = 4.42 s, so house3's
        // smoke rise and the wait before eFillHouse3 both last 4.42 s.
        float time = (height / fre) * jiange + jiange;
        ScheduleManager.Schedule(() =>
        {

        }, 0, true, jiange);
        AudioPlayer.Instance.PlaySound("concrete_dump");
        // Same as house2, except the smoke is under child "2" and rises 4.32 units.
        house3.Find("2/SmokeSmall").gameObject.SetActive(true);
        house3.Find("2/SmokeSmall").DOBlendableMoveBy(new Vector3(0, height, 0), time).OnComplete(() =>
        {
            house3.Find("2/SmokeSmall").gameObject.SetActive(false);
        });
        Sequence sequence = DOTween.Sequence();
        sequence.AppendInterval(time);
        // Mirrors house2's completion: hides the house sprite and "j", plays the sound, collects
        // coins, and lets the next click resume the drive.
        sequence.AppendCallback(() =>
        {
            step = Step.eFillHouse3;
            house3.GetComponent<SpriteRenderer>().enabled = false;

            house3.parent.Find("j").gameObject.SetActive(false);
            AudioPlayer.Instance.PlaySound("concrete_house");
            CollectCoins("");
        });
    }

    public void OnBesideHouse(TriggerEvent te, Collider2D collider)
    {
        if (IsColliderTruck(collider))
        {
            Debug.Log("OnBeforeHouse.collider.gameObject: " + collider.gameObject);
            driveScene.PauseDrive();
            // The handler sits on the house's "Pos" child, so its parent tells which house was
            // reached.
            if (te.transform.parent == house2)
            {
                house2.Find("Pos").GetComponent<BoxCollider2D>().enabled = false;
                step = Step.eBeforeHouse2;
                house2.parent.Find("j").gameObject.SetActive(true);

                // DOFade with zero duration sets the alpha to 0 at once, and the next call fades
                // it back to 1 over 0.5 s, so "j" fades in. Only house2 does this; house3's "j"
                // simply appears.
                house2.parent.Find("j").GetComponent<SpriteRenderer>().DOFade(0, 0);
                house2.parent.Find("j").GetComponent<SpriteRenderer>().DOFade(1, 0.5f);
            }
            else if (te.transform.parent == house3)
            {
                house3.Find("Pos").GetComponent<BoxCollider2D>().enabled = false;
                step = Step.eBeforeHouse3;
                house3.parent.Find("j").gameObject.SetActive(true);
            }
        }
    }


    /// <summary>
    /// Stages in the order the level reaches them; Update's switch treats the eBefore and eFilling
    /// values as wait states.
    /// </summary>
    enum Step
    {
        eNone,
        eBeforeWater,
        eGetWater,
        eBeforeCement,
        eGetCement,
        eBeforeHouse2,
        eFillingHouse2,
        eFillHouse2,
        eBeforeHouse3,
        eFillingHouse3,
        eFillHouse3,
    }
}
