/*
 * Relays Unity's 2D trigger and collision messages on this object to callbacks that other scripts
 * assign. Each message passes this component along, so one handler can serve several triggers and
 * use it to tell them apart. Every message checks its callback for null first, so unassigned ones
 * are ignored. Trigger enter also logs the other collider's name.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

public class TriggerEvent : MonoBehaviour {

    /// <summary>
    /// Other scripts add to these with +=; WreckingScenarios subscribes to onTriggerEnter2D on its
    /// stone markers.
    /// </summary>
    public UnityAction<TriggerEvent, Collider2D> onTriggerEnter2D;
    public UnityAction<TriggerEvent, Collider2D> onTriggerStay2D;
    public UnityAction<TriggerEvent, Collider2D> onTriggerExit2D;

    public UnityAction<TriggerEvent, Collision2D> onCollisionEnter2D;
    public UnityAction<TriggerEvent, Collision2D> onCollisionStay2D;
    public UnityAction<TriggerEvent, Collision2D> onCollisionExit2D;

    // Use this for initialization
    void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnCollisionEnter2D(Collision2D coll)
    {
        if(onCollisionEnter2D!=null)
        {
            onCollisionEnter2D(this, coll);
        }
    }

    void OnCollisionStay2D(Collision2D coll)
    {
        if (onCollisionStay2D != null)
        {
            onCollisionStay2D(this, coll);
        }
    }

    void OnCollisionExit2D(Collision2D coll)
    {
        if (onCollisionExit2D != null)
        {
            onCollisionExit2D(this, coll);
        }
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        Debug.Log("OnTriggerEnter2D: " + collider.name);
        if (onTriggerEnter2D != null)
        {
            onTriggerEnter2D(this, collider);
        }
    }

    void OnTriggerExit2D(Collider2D collider)
    {
        if (onTriggerExit2D != null)
        {
            onTriggerExit2D(this, collider);
        }
    }

    void OnTriggerStay2D(Collider2D collider)
    {
        if (onTriggerStay2D != null)
        {
            onTriggerStay2D(this, collider);
        }
    }

}
