/*
 * Builds a side-scrolling drive level for the chosen vehicle and moves that vehicle by mouse
 * input. Awake lays out a row of road segments, made of shared default parts plus vehicle-specific
 * parts, and opens road boundaries at chosen joins. It also spawns the vehicle at startPos. Start
 * sets music and the gold page, and Update keeps the camera on the vehicle within the level's
 * width. FixedUpdate turns a held mouse button into horizontal velocity according to `running`,
 * which scenario scripts change through SlowDrive, PauseDrive and ResumeDrive. Collisions with
 * road shapes set the slope state and the gravity scale.
 */
using lt.tennis.unity.util;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.UI;
using Bones2D;
using DG.Tweening;


public class DriveScene : MonoBehaviour
{
	/// <summary>
	/// Default vehicle key. Awake overwrites it from GameData before any level part or prefab is
	/// looked up by it.
	/// </summary>
	string truckName = "wrecking";
	/// <summary>
	/// Used directly as the Rigidbody2D x velocity, in world units per second. highSpeed is scaled
	/// by 0.8 on upward slopes, giving 4.8.
	/// </summary>
	float lowSpeed = 2f;
	float highSpeed = 6f;

	float cameraX;
	float cameraMaxX;
	float cameraMinX;

	/// <summary>
	/// Width of one road segment in local units. Segment i sits at i * sceneWidth, and the camera
	/// limits scale this width by this object's localScale.x.
	/// </summary>
	const float sceneWidth = 16.67f;
	public Transform playPartRoot;
	public List<Transform> defaultParts;
	public Transform startPos;

	/// <summary>
	/// Segments ordered from left to right; a segment's index is its slot in the row. The collision
	/// handler also reads the index parity.
	/// </summary>
	List<Transform> playParts;
	Transform truck;
	/// <summary>
	/// FixedUpdate ignores all input while this is eStop.
	/// </summary>
	TruckSpeedState running;
	/// <summary>
	/// Nothing here assigns it, so it stays 0. Releasing the button therefore sets the x velocity
	/// to zero.
	/// </summary>
	float normalSpeed;

	/// <summary>
	/// Static, so it survives scene reloads and each drive takes the next track: counts 0, 1, 2 and
	/// 3 give bgm_drive1, 2, 3 and then 1 again.
	/// </summary>
	static int bgMusicIdx;

	void Awake()
	{
		// Must be set before InitScenes and InitTruck, since both find their assets by this name.
		truckName = GameData.Instance.chooseCar;

		InitScenes();
		InitTruck();
	}

	void Start()
	{
		AudioPlayer.Instance.PlaySound("map_start");

		int idx = bgMusicIdx % 3 + 1;
		AudioPlayer.Instance.PlayBgMusic("bgm_drive" + idx);
		bgMusicIdx++;

		UIManager.instance.ShowGoldPage(GameObject.Find("Canvas").transform);

		// Both limits depend on playParts, which is only filled in Awake.
		cameraMaxX = CameraMaxPosX();
		cameraMinX = CameraMinPosX();

		float cameraX = CameraMinPosX();
		var cameraY = Camera.main.transform.position.y;
		var cameraZ = Camera.main.transform.position.z;
		Camera.main.transform.position = new Vector3(cameraX, cameraY, cameraZ);

		// Replaces the instance from InitTruck with whichever object carries the "Truck" tag.
		truck = GameObject.FindWithTag("Truck").transform;
	}

	void Update()
	{
		var cameraY = Camera.main.transform.position.y;
		var cameraZ = Camera.main.transform.position.z;
		// Follows the vehicle, clamped to the limits. For example, with limits 0 and 50, a vehicle
		// at x = 60 keeps the camera at 50.
		cameraX = truck.position.x;
		if(cameraX >= cameraMaxX)
		{
			cameraX = cameraMaxX;
		}
		else if(cameraX < cameraMinX)
		{
			cameraX = cameraMinX;
		}

		Camera.main.transform.position = new Vector3(cameraX, cameraY, cameraZ);
	}

	void FixedUpdate()
	{
		if(truck != null)
		{
			// Clicks on UI elements must not drive the vehicle.
			if(InputUtil.CheckMouseOnUI())
			{
				return;
			}
			if(running == TruckSpeedState.eStop)
			{
				return;
			}


			if(Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
			{
				// Called on every physics step while held; the `driving` flag turns repeat calls
				// into no-ops.
				PlayDriveAnimation();
			}
			if(Input.GetMouseButtonUp(0))
			{
				PlayStopAnimation();
			}

			if(Input.GetMouseButton(0))
			{
				if(running == TruckSpeedState.eHighSpeed)
				{
					if(GetTruck().GetComponent<Skin>().roadState == Skin.RoadState.eDownward)
					{
						truck.GetComponent<Rigidbody2D>().velocity = new Vector2(highSpeed, 0);
					}
					else if(GetTruck().GetComponent<Skin>().roadState == Skin.RoadState.eUpward)
					{
						truck.GetComponent<Rigidbody2D>().velocity = new Vector2(highSpeed * 0.8f, 0);
					}
					else
					{
						truck.GetComponent<Rigidbody2D>().velocity = new Vector2(highSpeed, 0);
					}
				}
				else if(running == TruckSpeedState.eLowSpeed)
				{
					truck.GetComponent<Rigidbody2D>().velocity = new Vector2(lowSpeed, 0);
				}
			}
			else
			{
				// Reached whenever the button is up, including the step the button is released.
				truck.GetComponent<Rigidbody2D>().velocity = new Vector2(normalSpeed, 0);
			}

		}
	}

	void OnDestroy()
	{
		AudioPlayer.Instance.StopMusicByPath("drive_tap");
		AudioPlayer.Instance.StopMusicByPath("drive");
	}

	public void OnBtnBack()
	{
		SceneManager.LoadScene("Start");
	}

	public Transform GetTruck()
	{
		return truck;
	}
		
	public void PlayStopAnimation()
	{
		// Cleared so that the next press restarts the drive animation and sound.
		driving = false;

		truck.GetComponentInChildren<Armature>().animator.Play("None");
		truck.GetComponent<Skin>().trunkState = Skin.TrunkState.eNormal;
		AudioPlayer.Instance.StopMusicByPath("drive_tap");
		// The idle engine loops at half volume while the truck stands.
		AudioPlayer.Instance.PlayMusic("drive", 0.5f, true);
	}

	/// <summary>
	/// Set by PlayDriveAnimation and cleared by PlayStopAnimation, so the drive animation is
	/// started only once per press.
	/// </summary>
	bool driving = false;
	public void PlayDriveAnimation()
	{
		if(driving)
		{
			return;
		}

		driving = true;

		// The "back" vehicle uses a differently named walk animation.
		if(truck.name == "back")
		{
			truck.GetComponentInChildren<Armature>().animator.Play("gray_walk");
		}
		else
		{
			truck.GetComponentInChildren<Armature>().animator.Play("walk");
		}


		truck.GetComponent<Skin>().trunkState = Skin.TrunkState.eRunning;
		AudioPlayer.Instance.StopMusicByPath("drive");
		AudioPlayer.Instance.StopMusicByPath("drive_tap");
		AudioPlayer.Instance.PlayMusic("drive_tap");
	}

	public void PauseDrive()
	{
		StopDrive();
	}

	public void SlowDrive()
	{
		running = TruckSpeedState.eLowSpeed;
	}

	/// <summary>
	/// Unlike StartDrive, this leaves the velocity alone; FixedUpdate sets it on the next step the
	/// button is held.
	/// </summary>
	public void ResumeDrive()
	{
		running = TruckSpeedState.eHighSpeed;
		foreach(var wj in truck.GetComponents<WheelJoint2D>())
		{
			wj.useMotor = true;
		}
		PlayDriveAnimation();
	}

	void StopDrive()
	{
		running = TruckSpeedState.eStop;
		// Zeroing the velocity and turning off the wheel motors halts the vehicle at once instead
		// of letting it coast.
		truck.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		foreach(var wj in truck.GetComponents<WheelJoint2D>())
		{
			wj.useMotor = false;
		}
		PlayStopAnimation();
	}

	void StartDrive()
	{
		running = TruckSpeedState.eHighSpeed;
		truck.GetComponent<Rigidbody2D>().velocity = new Vector2(normalSpeed, 0);
		foreach(var wj in truck.GetComponents<WheelJoint2D>())
		{
			wj.useMotor = true;
		}
		PlayDriveAnimation();
	}
		
	public void OnBtnStop(Button button)
	{
		StopDrive();
	}

	public void OnBtnGo(Button button)
	{
		StartDrive();
	}

	float CameraMaxPosX()
	{
		// The right limit is the left limit mirrored, then shifted by one segment width for each
		// segment after the first. With 5 segments, scale 1 and a left limit of -0.335, this gives
		// 0.335 + 16.67 * 4 = 67.015.
		return -CameraMinPosX() + sceneWidth * transform.localScale.x * (playParts.Count - 1);
	}

	float CameraMinPosX()
	{
		// range is the visible world width of the orthographic camera, orthographicSize * 2 *
		// aspect. With size 5 on a 16:10 screen, range is 16, so the limit is -(16.67 - 16) / 2 =
		// -0.335.
		var cameraSize = Camera.main.orthographicSize;
		float ratio = Screen.width * 1.0f / Screen.height;
		var range = cameraSize * 2 * ratio;
		return -(sceneWidth * transform.localScale.x - range) / 2;
	}

	void InitScenes()
	{
		var defaultParent = transform.Find("DefaultParts");
		// The template parents are hidden; only clones and the default parts moved under
		// playPartRoot are shown.
		defaultParent.gameObject.SetActive(false);

		var levelPartParent = transform.Find("LevelParts");
		levelPartParent.gameObject.SetActive(false);

		playParts = new List<Transform>();
		playParts.AddRange(defaultParts);
		// Clones this vehicle's part template, whose children "1" and "2" are spliced into the
		// default row below.
		var newPartsRoot = Instantiate(transform.Find("LevelParts/" + truckName));
		newPartsRoot.name = truckName;
		newPartsRoot.localPosition = Vector3.zero;
		newPartsRoot.parent = transform;

		List<Transform> partList = null;
		int beginRightBoundaryIndex = 0;
		int beginLeftBoundaryIndex = 0;
		switch(truckName)
		{
		case "bulldozer":
			partList = new List<Transform>();
				partList.Add(newPartsRoot.Find("1"));
				partList.Add(newPartsRoot.Find("2"));
			// The inserted parts go after the first default. For bulldozer the row becomes D0, P1,
			// P2, D1, …, and boundaries open on D0 (right) and on index 3, the first default after
			// them (left).
			playParts.InsertRange(1, partList);
			beginRightBoundaryIndex = 0;
			beginLeftBoundaryIndex = partList.Count + 1;
			ShowRoadBoundary(playParts[beginRightBoundaryIndex], RoadBoundaryPosition.eRight);
			ShowRoadBoundary(playParts[beginLeftBoundaryIndex], RoadBoundaryPosition.eLeft);
			break;
		case "concrete":
			partList = new List<Transform>();
				partList.Add(newPartsRoot.Find("1"));
				partList.Add(newPartsRoot.Find("2"));
				partList.Add(newPartsRoot.Find("3"));
			playParts.InsertRange(1, partList);
			beginRightBoundaryIndex = 0;
			beginLeftBoundaryIndex = partList.Count + 1;
			ShowRoadBoundary(playParts[beginRightBoundaryIndex], RoadBoundaryPosition.eRight);
			ShowRoadBoundary(playParts[beginLeftBoundaryIndex], RoadBoundaryPosition.eLeft);
			break;
		case "crane":
			// Inserting at 1 and then 3 interleaves: D0, P1, D1, P2, D2, …. Each inserted part
			// gets boundaries on both neighbours.
			playParts.Insert(1, newPartsRoot.Find("1"));
			playParts.Insert(3, newPartsRoot.Find("2"));
			ShowRoadBoundary(playParts[0], RoadBoundaryPosition.eRight);
			ShowRoadBoundary(playParts[2], RoadBoundaryPosition.eLeft);
			ShowRoadBoundary(playParts[2], RoadBoundaryPosition.eRight);
			ShowRoadBoundary(playParts[4], RoadBoundaryPosition.eLeft);
			break;
		case "driller":
			playParts.Insert(2, newPartsRoot.Find("1"));
			playParts.Insert(3, newPartsRoot.Find("2"));
			ShowRoadBoundary(playParts[1], RoadBoundaryPosition.eRight);
			ShowRoadBoundary(playParts[4], RoadBoundaryPosition.eLeft);
			break;
		case "dumper":
			playParts.Insert(1, newPartsRoot.Find("1"));
			playParts.Insert(2, newPartsRoot.Find("2"));
			ShowRoadBoundary(playParts[0], RoadBoundaryPosition.eRight);
			ShowRoadBoundary(playParts[3], RoadBoundaryPosition.eLeft);
			break;
		case "excavator":
			playParts.Insert(2, newPartsRoot.Find("1"));
			playParts.Insert(3, newPartsRoot.Find("2"));
			ShowRoadBoundary(playParts[1], RoadBoundaryPosition.eRight);
			ShowRoadBoundary(playParts[4], RoadBoundaryPosition.eLeft);
			break;
		case "forklift":
			playParts.Insert(1, newPartsRoot.Find("1"));
			playParts.Insert(3, newPartsRoot.Find("2"));
			ShowRoadBoundary(playParts[0], RoadBoundaryPosition.eRight);
			ShowRoadBoundary(playParts[2], RoadBoundaryPosition.eLeft);
			ShowRoadBoundary(playParts[2], RoadBoundaryPosition.eRight);
			ShowRoadBoundary(playParts[4], RoadBoundaryPosition.eLeft);
			break;
		case "grab":
			playParts.Insert(1, newPartsRoot.Find("1"));
			playParts.Insert(3, newPartsRoot.Find("2"));
			ShowRoadBoundary(playParts[0], RoadBoundaryPosition.eRight);
			ShowRoadBoundary(playParts[2], RoadBoundaryPosition.eLeft);
			ShowRoadBoundary(playParts[2], RoadBoundaryPosition.eRight);
			ShowRoadBoundary(playParts[4], RoadBoundaryPosition.eLeft);
			break;
		case "tower":
			playParts.Insert(0, newPartsRoot.Find("1"));
			// Prepended, with no boundaries opened.
			break;
		case "wheel":
			playParts.Insert(1, newPartsRoot.Find("1"));
			ShowRoadBoundary(playParts[0], RoadBoundaryPosition.eRight);
			ShowRoadBoundary(playParts[2], RoadBoundaryPosition.eLeft);
			break;
		case "wrecking":
			playParts.Insert(1, newPartsRoot.Find("1"));
			playParts.Insert(2, newPartsRoot.Find("2"));
			ShowRoadBoundary(playParts[0], RoadBoundaryPosition.eRight);
			ShowRoadBoundary(playParts[3], RoadBoundaryPosition.eLeft);
			break;
		case "back":
			playParts.Insert(3, newPartsRoot.Find("1"));
			playParts.Insert(4, newPartsRoot.Find("2"));
			ShowRoadBoundary(playParts[2], RoadBoundaryPosition.eRight);
			ShowRoadBoundary(playParts[5], RoadBoundaryPosition.eLeft);
			break;
		}

		// 关卡车上路段
		for(int i = 0; i < playParts.Count; i++)
		{
			playParts[i].parent = playPartRoot;
			// Each part is reparented, its scale is reset and it is placed by index, so index 3
			// lands at x = 50.01.
			playParts[i].localScale = Vector3.one;
			playParts[i].localPosition = new Vector3(i * sceneWidth, 0, 0);

			var triggerEventList = playParts[i].GetComponentsInChildren<TriggerEvent>();
			for(int j = 0; j < triggerEventList.Length; j++)
			{
				// Any child whose name contains "road_shape" is hidden and wired to the collision
				// handler. Only an exact "road_shape" name changes the slope.
				if(triggerEventList[j].name.Contains("road_shape"))
				{
					var sr = triggerEventList[j].GetComponent<SpriteRenderer>();
					sr.enabled = false;
					var te = triggerEventList[j].GetComponent<TriggerEvent>();
					te.onCollisionEnter2D += OnCollisionEnter2D;
				}
			}
		}

	}

	/// <summary>
	/// Activates the road_left or road_right child of the segment; a segment without that child is
	/// left unchanged.
	/// </summary>
	void ShowRoadBoundary(Transform road, RoadBoundaryPosition position)
	{
		Transform rd;
		switch(position)
		{
		case RoadBoundaryPosition.eLeft:
			rd = road.Find("road_left");
			if(rd != null)
			{
				rd.gameObject.SetActive(true);
			}
			break;

		case RoadBoundaryPosition.eRight:
			rd = road.Find("road_right");
			if(rd != null)
			{
				rd.gameObject.SetActive(true);
			}
			break;
		}
	}

	void InitTruck()
	{
		var truckPrefab = Resources.Load<Transform>("Animation/" + truckName + "/" + truckName);
		truck = Instantiate(truckPrefab);
		truck.name = truckName;
		truck.position = startPos.position;
		truck.parent = startPos.parent;

		// The stop animation runs after 0.1 s, and input stays locked (eStop) until the state
		// turns to eHighSpeed at 0.5 s.
		ScheduleManager.Schedule(()=>
			{
				PlayStopAnimation();
			}, 0.1f);

		running = TruckSpeedState.eStop;
		ScheduleManager.Schedule(()=>
			{
				running = TruckSpeedState.eHighSpeed;
			}, 0.5f);
	}

	public void OnCollisionEnter2D(TriggerEvent te, Collision2D collision)
	{
		// Each shape reacts once, because the slope branch below disables it.
		if(!te.enabled)
		{
			return;
		}

		if(playParts.Contains(te.transform.parent))
		{
			// Only segments sitting at even indices play the sound, and only for the "tun_b" and
			// "tun_c" values.
			if((playParts.IndexOf(te.transform.parent)) % 2 == 0)
			{
				if(GameData.Instance.curTruckInfo.tun == "tun_b")
				{
					AudioPlayer.Instance.PlaySound("design_5");
				}
				else if(GameData.Instance.curTruckInfo.tun == "tun_c")
				{
					AudioPlayer.Instance.PlaySound("design_6");
				}
			}
		}

		// Reacts only when the colliding object has a Skin component.
		if(te.name == "road_shape" && collision.collider.gameObject.GetComponent<Skin>() != null)
		{
			te.enabled = false;
			var spriteName = te.GetComponent<SpriteRenderer>().sprite.name;

			// The sprite name picks the slope: flat and downward use gravity 5, upward uses
			// gravity 1. Unlisted names change nothing, though the shape stays disabled.
			switch(spriteName)
			{
			case "road_1_1":
			case "road_4_1":
			case "road_8_1":
				{
					GetTruck().GetComponent<Skin>().roadState = Skin.RoadState.eFlat;
					GetTruck().GetComponent<Rigidbody2D>().gravityScale = 5f;
					break;
				}

			case "road_2_1":
			case "road_3_1":
			case "road_5_1":
			case "road_6_1":
			case "road_8_2":
			case "back_1":
			case "road_9_1":
				{
					GetTruck().GetComponent<Skin>().roadState = Skin.RoadState.eUpward;
					GetTruck().GetComponent<Rigidbody2D>().gravityScale = 1f;
					break;
				}

			case "road_2_2":
			case "road_3_2":
			case "road_6_2":
			case "road_7_1":
			case "back_2":
				{
					GetTruck().GetComponent<Skin>().roadState = Skin.RoadState.eDownward;
					GetTruck().GetComponent<Rigidbody2D>().gravityScale = 5f;
					break;
				}
			}
		}
	}

}
