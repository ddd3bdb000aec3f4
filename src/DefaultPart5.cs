/*
 * Stages a stop at a pavilion during the drive: a first trigger slows the truck, and a second
 * pauses it, sounds the horn and plays the arm tween. Half a second later the pavilion and house
 * become touchable. OnTouchPavilion swaps the pavilion sprite and sets step, and Update then
 * resumes the drive on the next click outside the UI.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class DefaultPart5 : TruckScenarios
{
    public Transform house;
    public SpriteRenderer pavilion;
    public Transform pavilionTrigger;
    public Transform pavilionBeforeTrigger;

    public DOTweenAnimation arm;

    /// <summary>
    /// Only OnTouchPavilion sets eDoorOpened, and Update returns it to eNone after resuming, so the
    /// resume click is honoured once.
    /// </summary>
    private Step step;
    enum Step { eNone, eWating, eDoorOpened }

    // Start is called before the first frame update
    void Start()
    {
        var te = pavilionTrigger.GetComponent<TriggerEvent>();
        te.onTriggerEnter2D += OnBesidePavilion;
        var beforeEvent = pavilionBeforeTrigger.GetComponent<TriggerEvent>();
        beforeEvent.onTriggerEnter2D += OnBeforePavilion;
    }

    // Update is called once per frame
    void Update()
    {
        if (InputUtil.CheckMouseOnUI())
            return;

        if (Input.GetMouseButtonDown(0))
        {
            if (step == Step.eDoorOpened)
            {
                driveScene.ResumeDrive();
                step = Step.eNone;
            }
        }
    }

    public void OnBeforePavilion(TriggerEvent te, Collider2D collider)
    {
        // The transform check ignores events from other triggers. GetComponentInParent lets a
        // child collider of the truck count when an ancestor carries Skin.
        if (te.transform == pavilionBeforeTrigger.transform && collider.gameObject.GetComponentInParent<Skin>() != null)
        {
            // Disabling the box collider makes this slowdown fire only once.
            te.GetComponent<BoxCollider2D>().enabled = false;
            driveScene.SlowDrive();
        }
    }
    public void OnBesidePavilion(TriggerEvent te, Collider2D collider)
    {
        if (te.transform == pavilionTrigger.transform && collider.gameObject.GetComponentInParent<Skin>() != null)
        {
            te.GetComponent<BoxCollider2D>().enabled = false;
            driveScene.PauseDrive();
            AudioPlayer.Instance.PlaySound("map_horn");

            arm.DOPlay();

            // The delay keeps the pavilion and house untouchable for the first 0.5 seconds after
            // the pause.
            ScheduleManager.Schedule(() => 
            {
                pavilion.GetComponent<SpriteTouch>().enabled = true;
                house.GetComponent<SpriteTouch>().enabled = true;
            }, 0.5f);
        }
    }
    public void OnTouchPavilion(SpriteTouch spriteTouch)
    {
        spriteTouch.enabled = false;
        house.GetComponent<SpriteTouch>().enabled = false;
        pavilion.GetComponent<SpriteTouch>().enabled = false;
        pavilion.sprite = Resources.Load<Sprite>("Image/DefaultParts/pavilion_2");
        pavilionTrigger.gameObject.SetActive(false);
        step = Step.eDoorOpened;
        AudioPlayer.Instance.PlaySound("map_railing");
        AudioPlayer.Instance.PlaySound("map_cow");
    }
}
