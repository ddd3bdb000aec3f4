/*
 * Keeps three armatures looping "newAnimation_1" and plays "newAnimation" on each, staggered, when
 * a Skin enters yanshuTrigger; luzhangTrigger collisions knock that object away. Start indexes
 * armatures 0 to 2 directly, so the list needs at least three entries, each with an
 * AnimationEventUtil.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Bones2D;
using UnityEngine.UI;

public class DefaultPart2 : MonoBehaviour {
	public List<Armature> armatures;
	public Transform yanshuTrigger, luzhangTrigger;
	void Start() {
		var t = yanshuTrigger.GetComponent<TriggerEvent>();
		t.onTriggerEnter2D += OnTriggerEnter2D;
		t = luzhangTrigger.GetComponent<TriggerEvent>();
		t.onCollisionEnter2D += OnCollisionEnter2D;

		// The idle loop starts 0.1 s after Start rather than immediately.
		ScheduleManager.Schedule(() => {
			for(int i = 0; i < armatures.Count; i++)
				armatures[i].animator.Play("newAnimation_1");
		}, 0.1f);

		var ae = armatures[0].GetComponent<AnimationEventUtil>();
		ae.onAnimationEnd += OnAnimationEnd1;
		ae = armatures[1].GetComponent<AnimationEventUtil>();
		ae.onAnimationEnd += OnAnimationEnd2;
		ae = armatures[2].GetComponent<AnimationEventUtil>();
		ae.onAnimationEnd += OnAnimationEnd3;
	}
	
	private void Update() {
		
	}

	/// <summary>
	/// Returns armature 0 to its idle loop once "newAnimation" ends; the next two handlers do the
	/// same for armatures 1 and 2.
	/// </summary>
	public void OnAnimationEnd1(AnimationEvent aevt) {
		if (aevt.stringParameter == "newAnimation")
			armatures[0].animator.Play("newAnimation_1");
	}

	public void OnAnimationEnd2(AnimationEvent aevt) {
		if (aevt.stringParameter == "newAnimation")
			armatures[1].animator.Play("newAnimation_1");
	}
	public void OnAnimationEnd3(AnimationEvent aevt) {
		if (aevt.stringParameter == "newAnimation")
			armatures[2].animator.Play("newAnimation_1");
	}

	private void PlayAnimation(int idx) {
		// The delay grows by 0.5 s per index, so armature 2 starts at 1 s.
		ScheduleManager.Schedule(()=> {
			armatures[idx].animator.Play("newAnimation");
		}, idx * 0.5f);
	}

	public void OnTriggerEnter2D(TriggerEvent te, Collider2D collider) {
		if (te.transform == yanshuTrigger) {
			if (collider.gameObject.GetComponent<Skin>() != null) {
				for (int i = 0; i < armatures.Count; i++)
					PlayAnimation(i);
			}
		}
	}

	// 路障砸到车
	public void OnCollisionEnter2D(TriggerEvent te, Collision2D collision) {
		if (te.transform == luzhangTrigger) {
			if (collision.collider.gameObject.GetComponent<Skin>() != null) {
				AudioPlayer.Instance.PlaySound("roadblock", 1);
				// Force is 3 along x and -1 or 0 along y, since Range gets integer bounds.
				te.GetComponent<Rigidbody2D>().AddForce(new Vector2(3, Random.Range(-1, 1)));
				// Making the PolygonCollider2D a trigger stops further physical contact; the
				// object must have that component.
				te.GetComponent<PolygonCollider2D>().isTrigger = true;
			}
		}
	}

}
