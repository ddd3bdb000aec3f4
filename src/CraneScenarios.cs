/*
 * Runs a crane-loading stop where the driven truck's crane lifts boxes one at a time into an
 * aircraft, then lifts boxes from beside a red truck onto it. Pos1 zones slow the drive and Pos
 * zones pause it and set step. A mouse click in Update starts each lift, and OnAnimationEnd, fed
 * by the truck's armature, moves the box and picks the next step. The step field is the state
 * these share. Each pair of box lists is consumed from index 0, and when one empties its target
 * leaves and the next click resumes driving.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Bones2D;

public class CraneScenarios : TruckScenarios {
	public Transform aircraft, redtruck;
	/// <summary>
	/// Index i of boxes pairs with index i of boxesInAircraft, as boxesBesideTruck does with
	/// boxesInTruck; the second list of each pair holds placeholders whose parent, localPosition
	/// and sortingOrder say where the carried box lands.
	/// </summary>
	public List<Transform> boxes, boxesInAircraft, boxesInTruck, boxesBesideTruck;

	private Step step = Step.eNone;

	void Start() {
		// Each trigger handler disables its own BoxCollider2D, so every zone fires once.
		var trigger = aircraft.parent.Find("Pos").GetComponent<TriggerEvent>();
		trigger.onTriggerEnter2D += OnBesideAircraft;
		trigger = aircraft.parent.Find("Pos1").GetComponent<TriggerEvent>();
		trigger.onTriggerEnter2D += OnBeforeAircraft;

		trigger = redtruck.parent.Find("Pos").GetComponent<TriggerEvent>();
		trigger.onTriggerEnter2D += OnBesideTruck;
		trigger = redtruck.parent.Find("Pos1").GetComponent<TriggerEvent>();
		trigger.onTriggerEnter2D += OnBeforeTruck;

		// The event component is added at runtime to the truck's Armature child, so a truck
		// without that child fails here.
		var aeu = driveScene.GetTruck().Find("Armature").gameObject.AddComponent<AnimationEventUtil>();
		aeu.onAnimationEnd += OnAnimationEnd;
	}

	private void Update() {
		if (InputUtil.CheckMouseOnUI())
			return;

		if (Input.GetMouseButtonDown(0)) {
			Debug.Log("step: " + step);
			switch(step) {
				case Step.eBesideAircraft:
					// While a lift runs, step is eCarrayToAircraft and matches no case, so extra
					// clicks cannot start a second lift.
					if (boxes.Count > 0) {
						step = Step.eCarrayToAircraft;
						driveScene.GetTruck().GetComponentInChildren<Armature>().animator.Play("1");
					} 

					break;
				case Step.eFillAircraft:
					driveScene.ResumeDrive();
					step = Step.eNone;
					break;
				case Step.eBesideTruck:
					if (boxesBesideTruck.Count > 0) {
						step = Step.eCarrayToTruck;
						// The truck-side box is attached to the crane slot before clip 3 plays, at
						// the offset also used for aircraft boxes.
						boxesBesideTruck[0].parent = driveScene.GetTruck().Find("Armature/slots/crane_2");
						boxesBesideTruck[0].localPosition = new Vector3(0.92f, 0, -0.001f);
						driveScene.GetTruck().GetComponentInChildren<Armature>().animator.Play("3");
					} 
					break;
				case Step.eFillTruck:
					driveScene.ResumeDrive();
					step = Step.eNone;
					break;
			}
		}
	}

	public void OnBesideAircraft(TriggerEvent te, Collider2D collider) {
		if (!IsColliderTruck(collider))
			return;

		Debug.Log("OnBeforeStone.collider.gameObject: " + collider.gameObject);
		driveScene.PauseDrive();
		te.GetComponent<BoxCollider2D>().enabled = false;
		step = Step.eBesideAircraft;
	}

	public void OnBeforeAircraft(TriggerEvent te, Collider2D collider) {
		if (!IsColliderTruck(collider))
			return;

		Debug.Log("OnBeforeStone.collider.gameObject: " + collider.gameObject);

		te.GetComponent<BoxCollider2D>().enabled = false;
		driveScene.SlowDrive();	
	}

	public void OnBesideTruck(TriggerEvent te, Collider2D collider) {
		if (!IsColliderTruck(collider))
			return;

		Debug.Log("OnBeforePit.collider.gameObject: " + collider.gameObject);
		driveScene.PauseDrive();
		te.GetComponent<BoxCollider2D>().enabled = false;
		step = Step.eBesideTruck;
	}

	public void OnBeforeTruck(TriggerEvent te, Collider2D collider) {
		if (!IsColliderTruck(collider))
			return;

		Debug.Log("OnBeforePit.collider.gameObject: " + collider.gameObject);
		te.GetComponent<BoxCollider2D>().enabled = false;
		driveScene.SlowDrive();		
	}	

	public void OnAnimationEnd(AnimationEvent ae) {
		Debug.Log("OnAnimationEnd: " + ae.stringParameter);
		switch(step) {
			// Clip 1 ending plays clip 2 and picks up the box, clip 2 ending sets it down, and
			// clip 3 ending returns to eBesideAircraft for the next click.
			case Step.eCarrayToAircraft:
				if (ae.stringParameter == "1") {
					driveScene.GetTruck().GetComponentInChildren<Armature>().animator.Play("2");
					boxes[0].parent = driveScene.GetTruck().Find("Armature/slots/crane_2");
					boxes[0].localPosition = new Vector3(0.92f, 0, -0.001f);
				} else if (ae.stringParameter == "2") {
					// Reparenting first lets the 0.1 s local move land exactly on the
					// placeholder's localPosition.
					boxes[0].parent = boxesInAircraft[0].parent;
					boxes[0].localRotation = Quaternion.Euler(0,0,0);
					boxes[0].DOLocalMove(boxesInAircraft[0].localPosition, 0.1f).OnComplete(()=> {
						driveScene.GetTruck().GetComponentInChildren<Armature>().animator.Play("3");
						boxes[0].GetComponent<SpriteRenderer>().sortingOrder = boxesInAircraft[0].GetComponent<SpriteRenderer>().sortingOrder;
						boxesInAircraft[0].gameObject.SetActive(false);
						// Both heads are removed together so the remaining indices stay paired.
						boxes.RemoveAt(0);
						boxesInAircraft.RemoveAt(0);
						if (boxes.Count <= 0) {
							driveScene.GetTruck().GetComponentInChildren<Armature>().animator.Play("None");
							// CollectCoins runs as the aircraft starts its 2 s move to local (8,
							// 0, 0); step becomes eFillAircraft only when the move ends, so
							// earlier clicks do nothing.
							DOTween.Sequence().AppendCallback(()=> {
								AudioPlayer.Instance.PlaySound("crane_ship", 1);
								aircraft.DOLocalMove(new Vector3(8, 0, 0), 2).OnComplete(()=> {
									step = Step.eFillAircraft;
									Destroy(aircraft.gameObject);
								});
								CollectCoins();
							});
						}
					});
				} else if (ae.stringParameter == "3") {
					driveScene.GetTruck().GetComponentInChildren<Armature>().animator.Play("None");
					step = Step.eBesideAircraft;
				}

				break;
			case Step.eCarrayToTruck:
				// No stringParameter check here: any animation end while carrying to the truck
				// completes the drop.
				driveScene.GetTruck().GetComponentInChildren<Armature>().animator.Play("None");
				boxesBesideTruck[0].parent = boxesInTruck[0].parent;
				boxesBesideTruck[0].localRotation = Quaternion.Euler(0,0,0);
				boxesBesideTruck[0].DOLocalMove(boxesInTruck[0].localPosition, 0.1f).OnComplete(()=> {
					// step returns to eBesideTruck before the empty check; with the list empty,
					// clicks during the truck's exit fail the Count check.
					step = Step.eBesideTruck;
					boxesBesideTruck[0].GetComponent<SpriteRenderer>().sortingOrder = boxesInTruck[0].GetComponent<SpriteRenderer>().sortingOrder+1;
					boxesInTruck[0].gameObject.SetActive(false);
					boxesBesideTruck.RemoveAt(0);
					boxesInTruck.RemoveAt(0);

					if (boxesBesideTruck.Count <= 0) {
						CollectCoins();
						// The red truck moves to local x 15 over 3 s, the appended callback then
						// destroys it, and OnComplete sets eFillTruck after the sequence ends.
						DOTween.Sequence().Append(redtruck.DOLocalMoveX(15, 3)).OnComplete(()=> {
							step = Step.eFillTruck;
						}).AppendCallback(()=> {
							Destroy(redtruck.gameObject);
						});
						for(int i=0; i < 3; i++) {
							redtruck.Find("redtruck_b" + i).GetComponent<DOTweenAnimation>().DOPlay();
						}
					}


				});
				break;
		}
	}

	private enum Step {
		eNone,
		eBesideAircraft,
		eCarrayToAircraft,
		eFillAircraft,
		eBesideTruck,
		eCarrayToTruck,
		eFillTruck,
	}
}
