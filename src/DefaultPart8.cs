using UnityEngine;

public class DefaultPart8 : TruckScenarios
{
    public Transform mudTrigger;

    // Start is called before the first frame update
    void Start()
    {
        var te = mudTrigger.GetComponent<TriggerEvent>();
        te.onTriggerEnter2D += OnTriggerEnter2D;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OnTriggerEnter2D(TriggerEvent te, Collider2D collider)
    {
        // No trigger check: any subscribed trigger entered by the truck turns on the mud overlay.
        if (collider.gameObject.GetComponentInParent<Skin>() != null)
        {
            // Mud is shown by enabling a child sprite named mud on the truck; it is never turned
            // off here.
            driveScene.GetTruck().Find("mud").GetComponent<SpriteRenderer>().enabled = true;
        }
    }
}
