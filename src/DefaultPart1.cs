/*
 * Knocks blocks aside when the truck touches them and deletes blocks that reach blockTrigger.
 * Contact counts when the collider has a Skin in its parents.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Bones2D;
using UnityEngine.UI;

public class DefaultPart1 : MonoBehaviour {
	public List<Transform> blocks;
	public Transform blockTrigger;
	void Start() {
		for (int i = 0; i < blocks.Count; i++) {
			var t = blocks[i].GetComponent<TriggerEvent>();
			t.onTriggerEnter2D += OnCollisionEnter2D;
		}

		var blockTriggerEvent = blockTrigger.GetComponent<TriggerEvent>();
		blockTriggerEvent.onTriggerEnter2D += OnTriggerEnter2D;
	}
	
	private void Update() {
		
	}

	public void OnCollisionEnter2D(TriggerEvent te, Collider2D collider) {
		if (blocks.Contains(te.transform)) {
			if (collider.gameObject.GetComponentInParent<Skin>() != null) {
				// te.enabled is the once-per-block flag; it is cleared below after the first hit.
				if (!te.enabled)
					return;

				AudioPlayer.Instance.PlaySound("blocks", 1);
				// The y force uses the integer Range overload, so it is -1 or 0, with x between 2
				// and 3.
				te.GetComponent<Rigidbody2D>().AddForce(new Vector2(Random.Range(2f, 3f), Random.Range(-1, 1)));

				// Turning the collider into a trigger stops it from physically blocking anything
				// further.
				if (te.GetComponent<PolygonCollider2D>() != null) {
					te.GetComponent<PolygonCollider2D>().isTrigger = true;
				} else if (te.GetComponent<BoxCollider2D>() != null) {
					te.GetComponent<BoxCollider2D>().isTrigger = true;
				} 
				te.enabled = false;
			}
		}
	}

	public void OnTriggerEnter2D(TriggerEvent te, Collider2D collider) {
		if (blocks.Contains(collider.transform)) {
			if (te.transform == blockTrigger) {
				Destroy(collider.gameObject);
			}
		}
	}
}
