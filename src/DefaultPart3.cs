/*
 * Handles two pickups: the ship trigger plays two sounds 3 s apart when a Skin object enters, and
 * the gold coin flies into the UI counter when a collider with a Skin in its parents touches it.
 * Both triggers share one handler, dispatched on te.transform.
 */
using DG.Tweening;
using UnityEngine;
using Bones2D;
using UnityEngine.UI;

public class DefaultPart3 : MonoBehaviour {
	public Transform shipTrigger;
	public Transform gold;
	void Start() {
		var t = shipTrigger.GetComponent<TriggerEvent>();
		t.onTriggerEnter2D += OnTriggerEnter2D;
		t = gold.GetComponent<TriggerEvent>();
		t.onTriggerEnter2D += OnTriggerEnter2D;
	}
	
	private void Update() {
		
	}

	public void OnTriggerEnter2D(TriggerEvent te, Collider2D collider) {
		if (te.transform == shipTrigger) {
			if (collider.gameObject.GetComponent<Skin>() != null) {
				AudioPlayer.Instance.PlaySound("map_chicken", 1);
				ScheduleManager.Schedule(()=> {
					AudioPlayer.Instance.PlaySound("map_sheep", 1);
				}, 3);
			}
		} else if (te.transform == gold.transform) {
			if (collider.gameObject.GetComponentInParent<Skin>() != null) {
				Debug.Log("road name: " + te.GetComponent<SpriteRenderer>().sprite.name);

				// The animator is stopped so it cannot overwrite the swapped sprite.
				gold.GetComponent<Animator>().enabled = false;
				gold.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Prefabs/Coin/gold_5");
				var pos = gold.position;
				// Parenting to the main camera keeps the coin at its world position while it
				// follows the view.
				gold.parent = Camera.main.transform;
				gold.position = pos;
				var seq = DOTween.Sequence();
				AudioPlayer.Instance.PlaySound("coin1", 1);
				var posTarget = GameObject.Find("gold").transform.Find("pos");
				// The target is converted into camera-local space because the move tween works in
				// local coordinates.
				var localPosTarget = Camera.main.transform.InverseTransformPoint(posTarget.position);
				// Move and shrink to scale 0 run together over 1 s; the callback then adds one
				// gold, destroys the coin and shows the gold page under Canvas.
				seq.Append(gold.DOLocalMove(localPosTarget, 1f)).Join(gold.DOScale(0, 1));
				seq.AppendCallback(()=> {
					GameData.Instance.AddGoldNum(1);
					Destroy(gold.gameObject);
					UIManager.instance.ShowGoldPage(GameObject.Find("Canvas").transform);
				});	

			}
		}	
		
		
	}

}
