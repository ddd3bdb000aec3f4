/*
 * Reacts to a Skin object entering trigger zones: the dove flies off and is destroyed, and each
 * touched bubble swaps its sprite and fades out. dovTrigger and every bubble share one handler,
 * dispatched on te.transform.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Bones2D;
using UnityEngine.UI;

public class DefaultPart4 : MonoBehaviour {
	public Armature armatureDov;
	public Transform dovTrigger;
	public List<Transform> bubbles;
	void Start() {
		var t = dovTrigger.GetComponent<TriggerEvent>();
		t.onTriggerEnter2D += OnTriggerEnter2D;
		for (int i = 0; i < bubbles.Count; i++) {
			t = bubbles[i].GetComponent<TriggerEvent>();
			t.onTriggerEnter2D += OnTriggerEnter2D;
		}
	}
	
	private void Update() {
		
	}

	public void OnTriggerEnter2D(TriggerEvent te, Collider2D collider) {
		if (te.transform == dovTrigger) {	// 进入鸽子区域
			if (collider.gameObject.GetComponent<Skin>() != null) {
				AudioPlayer.Instance.PlaySound("map_bird", 1);

				armatureDov.animator.Play("fly");
				// Moves the dove by (-10, 3, 0) relative to where it is over 20 s, then destroys
				// it.
				armatureDov.transform.DOBlendableLocalMoveBy(new Vector3(-10, 3, 0), 20).OnComplete(()=> {
					Destroy(armatureDov.gameObject);
				});
			}
		} else if (bubbles.Contains(te.transform)) {
			if (collider.gameObject.GetComponent<Skin>() != null) {
				Debug.Log("name: " + te.GetComponent<SpriteRenderer>().sprite.name);
				AudioPlayer.Instance.PlaySound("bubble", 1);
				// The new sprite is shown while alpha fades to 0 over 1 s, after which the bubble
				// is destroyed.
				te.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Image/DefaultParts/paoapo2");
				te.GetComponent<SpriteRenderer>().DOFade(0, 1).OnComplete(()=> {
					Destroy(te.gameObject);
				});
			}
		}		
		
	}
}
