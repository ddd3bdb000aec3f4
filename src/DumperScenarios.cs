/*
 * Runs the dumper level's two stops: loading stones at a belt and dumping them into a pit. A Pos1
 * trigger slows the truck, and a Pos trigger pauses it and arms `step`. Taps in Update then
 * advance `step`: at the belt a tap sends the stones onto the truck and a later tap resumes
 * driving. At the pit a tap plays the dump animation "d". When that animation ends, the pit stones
 * fade, coins are collected, and a further tap resumes.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

public class DumperScenarios : TruckScenarios 
{
	public Transform belt1;
	public Transform pit2;

	Step step = Step.eNone;
	enum Step
	{
		eNone,
		eBeforeBelt1,
		eGetStone1,
		eBeforePit2,
		eFillingPit2,
		eFillPit2,
	}

	/// <summary>
	/// Number of stones at both the belt and the pit, found by the names stone_1 to stone_4.
	/// </summary>
	int stoneNumber = 4;

	void Start () 
	{
		var teBelt = belt1.Find("Pos").GetComponent<TriggerEvent>();
		teBelt.onTriggerEnter2D += OnBesideStone;

	var teBeltPos1 = belt1.Find("Pos1").GetComponent<TriggerEvent>();
			teBeltPos1.onTriggerEnter2D += OnBeforeStone;

		var tePit = pit2.Find("Pos").GetComponent<TriggerEvent>();
		tePit.onTriggerEnter2D += OnBesidePit;

		var tePitPos1 = pit2.Find("Pos1").GetComponent<TriggerEvent>();
		tePitPos1.onTriggerEnter2D += OnBeforePit;

		// Adds a listener to the truck's Armature so the end of the dump animation reaches
		// OnAnimationEnd.
		var ae = driveScene.GetTruck().Find("Armature").gameObject.AddComponent<AnimationEventUtil>();
		ae.onAnimationEnd += OnAnimationEnd;

		HideStoneInTruck ();
	}

	void Update()
	{
		if(InputUtil.CheckMouseOnUI())
		{
			return;
		}

		if(Input.GetMouseButtonDown(0))
		{
			switch(step)
			{
			// The step is eNone until the last stone arrives, so taps before then start no second
			// set of tweens.
			case Step.eBeforeBelt1:
				belt1.GetComponent<Animator>().enabled = true;
				AudioPlayer.Instance.PlaySound("dumper_belt");

				for(int i = 0; i < 3; i++)
				{
					belt1.Find("lunzi" + (i + 1)).GetComponent<DOTweenAnimation>().DOPlay();
				}

				var end = belt1.Find("End");

				// Each tween lasts distance / speed seconds, so every stone moves at 1 unit per
				// second; a stone 5 units from End arrives after 5 s, then drops for 1 s.
				var speed = 1;
				var stoneCount = 0;

				for(int i = 0; i < stoneNumber; i++)
				{
					var stone = belt1.Find("stone_" + (i + 1));
					var seq = DOTween.Sequence();
					seq.Append(stone.DOMoveX(end.position.x, (end.position.x - stone.position.x) / speed));
					seq.Append(stone.DOMoveY(-1.5f, 1));
					seq.AppendCallback(()=>
						{
							// Each arriving stone hides itself and shows the load. Once all four
							// have arrived, the next tap resumes driving.
							stoneCount++;
							stone.gameObject.SetActive(false);
							if(stoneCount >= stoneNumber)
							{
								step = Step.eGetStone1;
							}

							ShowStoneInTruck();
						});
				}
				step = Step.eNone;

				break;

			case Step.eGetStone1:
				driveScene.ResumeDrive();
				step = Step.eNone;
				break;

			case Step.eBeforePit2:
				driveScene.GetTruck().GetComponentInChildren<Bones2D.Armature>().animator.Play("d");

				AudioPlayer.Instance.PlaySound("dumper_dumpstone");

				step = Step.eFillingPit2;
				break;

			case Step.eFillPit2:
				driveScene.ResumeDrive();
				step = Step.eNone;
				break;
			}
			return;
		}

		if(step == Step.eGetStone1)
		{
			// Runs every frame while waiting for the resume tap, keeping the carried stone sprite
			// visible.
			driveScene.GetTruck().Find("Armature/slots/stone/stone").gameObject.SetActive(true);
		}
	}

	void HideStoneInTruck()
	{
		driveScene.GetTruck().Find("Armature").Find("slots/stone").gameObject.SetActive(false);
	}

	void ShowStoneInTruck()
	{
		driveScene.GetTruck().Find("Armature").Find("slots/stone").gameObject.SetActive(true);
	}

	public void OnBeforeStone(TriggerEvent te, Collider2D collider)
	{
		if(!IsColliderTruck(collider))
		{
			return;
		}

		// Disabled so that the slowdown fires only once per pass.
		te.GetComponent<BoxCollider2D>().enabled = false;
		driveScene.SlowDrive();
	}

	public void OnBesideStone(TriggerEvent te, Collider2D collider)
	{
		if(!IsColliderTruck(collider))
		{
			return;
		}
		Debug.Log("OnBeforeStone.collider.gameObject: " + collider.gameObject);

		driveScene.PauseDrive();
		belt1.Find("Pos").GetComponent<BoxCollider2D>().enabled = false;
		step = Step.eBeforeBelt1;
	}

	public void OnBeforePit(TriggerEvent te, Collider2D collider)
	{
		if(!IsColliderTruck(collider))
		{ 
			return;
		}

		te.GetComponent<BoxCollider2D>().enabled = false;
		driveScene.SlowDrive();
	}

	public void OnBesidePit(TriggerEvent te, Collider2D collider)
	{
		if(!IsColliderTruck(collider))
		{ 
			return;
		}
		Debug.Log("OnBeforePit.collider.gameObject: " + collider.gameObject);

		driveScene.PauseDrive();
		pit2.Find("Pos").GetComponent<BoxCollider2D>().enabled = false;
		step = Step.eBeforePit2;
	}

	public void OnAnimationEnd(AnimationEvent ae)
	{
		Debug.Log("OnAnimationEnd: " + ae.stringParameter);

		// Only the end of the dump animation "d" is handled.
		if(ae.stringParameter == "d")
		{
			driveScene.GetTruck().GetComponentInChildren<Bones2D.Armature>().animator.Play("None");

			switch(step)
			{
			case Step.eFillingPit2:
				for(int i = 0; i < stoneNumber; i++)
				{
					pit2.Find("stone_" + (i + 1)).GetComponent<SpriteRenderer>().enabled = true;
					// All four fades run 2 s linearly, but only the first one's completion hides
					// the pit, arms the resume tap and collects coins.
					if(i == 0)
					{
						pit2.Find("stone_" + (i + 1)).GetComponent<SpriteRenderer>().DOFade(0, 2)
							.SetEase(Ease.Linear)
							.OnComplete(()=>
								{
									pit2.gameObject.SetActive(false);
									step = Step.eFillPit2;
									CollectCoins("");
								});
						;
					}
					else
					{
						pit2.Find("stone_" + (i + 1)).GetComponent<SpriteRenderer>().DOFade(0, 2)
							.SetEase(Ease.Linear);
						;
					}
				}

				HideStoneInTruck();
				AudioPlayer.Instance.PlaySound("dumper_road");
				break;
			}
		}
	}
}
