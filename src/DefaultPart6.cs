/*
 * Makes each listed balloon float away and disappear when the truck touches it.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class DefaultPart6 : MonoBehaviour
{
    public List<Transform> ballons;

    // Start is called before the first frame update
    void Start()
    {
        for (int i = 0; i < ballons.Count; i++)
        {
            var te = ballons[i].GetComponent<TriggerEvent>();
            te.onTriggerEnter2D += OnTriggerEnter2D;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OnTriggerEnter2D(TriggerEvent te, Collider2D collider)
    {
        // Uses GetComponent, so the entering collider's own object must carry Skin, not a parent.
        if (ballons.Contains(te.transform) && collider.gameObject.GetComponent<Skin>() != null)
        {
            Debug.Log("name: " + te.GetComponent<SpriteRenderer>().sprite.name);
            AudioPlayer.Instance.PlaySound("map_balloon");
            // Drifts the balloon by a random x offset between -2 and 2 and 10 units up over 10
            // seconds, then destroys it. For example, x = 1.5 ends 1.5 right and 10 above the
            // start.
            te.transform.DOBlendableMoveBy(new Vector3(Random.Range(-2f, 2f), 10, 0), 10).OnComplete(() => 
            {
                Destroy(te.gameObject);
            });
        }
    }
}
