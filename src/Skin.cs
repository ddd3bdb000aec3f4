/*
 * Dresses a vehicle at Start from GameData.Instance.curTruckInfo. Body sprites whose names contain
 * "gray" are swapped for the chosen colour, the wheel slots get the chosen wheel sprite, and
 * exhaust (tun) and lamp prefabs are instantiated and attached to bones. Every sprite and prefab
 * loads through Resources, and the GameObject's name selects both the skin folder and the bone
 * paths. The trunkState and roadState properties feed ShowSmoke, which retunes the exhaust
 * particle system. ShowSmoke needs the tun created by AddTun; a state set before that runs is not
 * reapplied when the tun appears.
 */
using UnityEngine;
using Bones2D;

public class Skin : MonoBehaviour
{
    /// <summary>
    /// Stripped from sprite names together with the truck name. Example: object "grab", colour
    /// "red", sprite "grab85_gray_body" becomes "grab85_red_body", then "red_body", loaded from
    /// "Image/TrunkSkin/grab/red_body".
    /// </summary>
    public string tailName = "85";
    /// <summary>
    /// Set in Start; AddLamp and AddTun read transform.name again into locals of the same name.
    /// </summary>
    string truckName;

    /// <summary>
    /// Instances created by AddTun and AddLamp; each stays null when the matching name in
    /// curTruckInfo is empty.
    /// </summary>
    Transform tun;
    Transform lamp;

    public enum TrunkState{
        eNone,
        eNormal,
        eRunning
    }
    public enum RoadState
    {
        eFlat,
        eUpward,
        eDownward
    }
    /// <summary>
    /// Backing fields that start at eNone and eFlat, so the smoke is stopped until a state is set.
    /// </summary>
    TrunkState _trunkState;
    RoadState _roadState;

    /// <summary>
    /// Every assignment reruns ShowSmoke, even with an unchanged value, unlike roadState, which
    /// only reacts to a change.
    /// </summary>
    public TrunkState trunkState{
        get{
            return _trunkState;
        }
        set{
            _trunkState = value;
            ShowSmoke();
        }
    }

    /// <summary>
    /// Only read by ShowSmoke while trunkState is eRunning; in other states a change just updates
    /// the field.
    /// </summary>
    public RoadState roadState
    {
        get
        {
            return _roadState;
        }
        set
        {
            if (_roadState != value)
            {
                _roadState = value;
                ShowSmoke();
            }
        }
    }

    void Start()
    {
        // The GameObject name picks the skin folder and the lamp and tun mount points, so it must
        // match a vehicle case such as "grab".
        truckName = transform.name;

        TruckInfo curTruckInfo = GameData.Instance.curTruckInfo;
        // Body colour comes first, wheels next, then the tun and lamp prefabs, which are added
        // under bones and do not touch the slot sprites.
        ChangeBodyColor(curTruckInfo.bodyColor);
        ChangeWheel(curTruckInfo.wheelNumber, curTruckInfo.wheelStyle);
        AddTun(curTruckInfo.tun);
        AddLamp(curTruckInfo.lamp);
    }

    void Update()
    {
        
    }

    /// <summary>
    /// Walks every Slot under Armature/slots and each direct child of it; every child needs a
    /// SpriteRenderer with a sprite, since the name is read unguarded. A missing Armature/slots
    /// skips the whole recolour.
    /// </summary>
    void ChangeBodyColor(string colorName)
    {
        Transform slots = transform.Find("Armature/slots");
        if (slots != null)
        {
            Slot[] slotList = slots.GetComponentsInChildren<Slot>();
            foreach (var slot in slotList)
            {
                foreach (Transform child in slot.transform)
                {
                    SpriteRenderer sr = child.GetComponent<SpriteRenderer>();
                    if (sr.sprite.name.Contains("gray"))
                    {
                        Debug.Log("sr[j].sprite.name: " + sr.sprite.name);
                        string skinName1 = sr.sprite.name.Replace("gray", colorName);
                        Debug.Log("skinName1: " + skinName1);
                        skinName1 = skinName1.Replace(truckName + tailName + "_", "");
                        Debug.Log("skinName2: " + skinName1);
                        string skinPath = "Image/TrunkSkin/" + truckName + "/" + skinName1;
                        Sprite spr = Resources.Load<Sprite>(skinPath);
                        // The renderer still receives the null result, so a part whose coloured
                        // sprite is missing shows no sprite.
                        if (spr == null)
                        {
                            Debug.LogError("skinPath: " + skinPath);
                        }
                        sr.sprite = spr;
                    }
                }
            }
        }
    }

    /// <summary>
    /// An empty wheelNumber keeps the stock wheels, and wheelStyle adds an optional suffix: "3"
    /// with "b" loads "Image/TrunkSkin/decorate/wheel_3_b", and "3" with "" loads "wheel_3". Only
    /// the first child of each wheel slot is changed, and absent slots are skipped.
    /// </summary>
    void ChangeWheel(string wheelNumber, string wheelStyle)
    {
        if (wheelNumber.Length > 0)
        {
            Transform slots = transform.Find("Armature/slots");
            Transform wheel_a = slots.Find("wheel_a") == null ? null : slots.Find("wheel_a").GetChild(0);
            Transform wheel_b = slots.Find("wheel_b") == null ? null : slots.Find("wheel_b").GetChild(0);
            Transform wheel_c = slots.Find("wheel_c") == null ? null : slots.Find("wheel_c").GetChild(0);
            string skinName = "Image/TrunkSkin/decorate/wheel_" + wheelNumber;
            if (wheelStyle.Length > 0)
            {
                skinName += "_" + wheelStyle;
            }
            if (wheel_a != null)
            {
                wheel_a.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(skinName);
            }
            if (wheel_b != null)
            {
                wheel_b.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(skinName);
            }
            if (wheel_c != null)
            {
                wheel_c.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(skinName);
            }
        }
    }

    /// <summary>
    /// An empty name adds no lamp. Lamp prefabs load from Prefabs/Lamp/, and a vehicle name with no
    /// case below leaves the new instance unparented at the scene root.
    /// </summary>
    void AddLamp(string lampName)
    {
        if (lampName.Length <= 0) return;

        Transform org = Resources.Load<Transform>("Prefabs/Lamp/" + lampName);
        lamp = Instantiate<Transform>(org);

        string truckName = transform.name;
        switch (truckName)
        {
            case "bulldozer":   //推土机
                // Assigning parent keeps the world pose, so local position and rotation are set
                // afterwards to place the lamp in the bone's space.
                lamp.parent = transform.Find("Armature/root/bone/gray_bulldozer_2/1");
                lamp.localPosition = new Vector3(0.2169997f, -0.00800065f, 0);
                lamp.localRotation = Quaternion.Euler(0, 0, -17.953f);
                break;
            case "dumper":     //自卸卡车
                lamp.parent = transform.Find("Armature/root/bone/gray_dumper_3/1");
                lamp.localPosition = new Vector3(0.107f, 0f, 0);
                lamp.localRotation = Quaternion.Euler(0, 0, -35.575f);
                break;
            case "excavator":   //挖掘机
                lamp.parent = transform.Find("Armature/root/gray_excavator_5/gray_excavator_6/1");
                lamp.localPosition = new Vector3(0.08f, 0.047f, 0);
                lamp.localRotation = Quaternion.Euler(0, 0, -33.57f);
                break;
            case "forklift":    //叉车
                lamp.parent = transform.Find("Armature/root/bone/gray_forklift_1/forklift_1/1");
                lamp.localPosition = new Vector3(0.144f, 0.037f, 0f);
                lamp.localRotation = Quaternion.Euler(0, 0, -36.733f);
                break;
            case "concrete":    //混凝土
                lamp.parent = transform.Find("Armature/root/gray_concrete_4/gray_concrete_41/2");
                lamp.localPosition = new Vector3(0.191f, 0.015f, 0f);
                lamp.localRotation = Quaternion.Euler(0, 0, -384.441f);
                break;
            case "grab":        //抓斗
                lamp.parent = transform.Find("Armature/root/gray_grab_4/gray_grab_1/1");
                lamp.localPosition = new Vector3(0.144f, 0.037f, 0f);
                lamp.localRotation = Quaternion.Euler(0, 0, -40.51f);
                break;
            case "wheel":       //夹轮器
                lamp.parent = transform.Find("Armature/root/bone/gray_wheel_2/gray_wheel_6/1");
                lamp.localPosition = new Vector3(0.144f, 0.037f, 0f);
                lamp.localRotation = Quaternion.Euler(0, 0, -33.57f);
                break;
            case "wrecking":    //破拆机
                lamp.parent = transform.Find("Armature/root/bone/gray_wrecking_7/1");
                lamp.localPosition = new Vector3(0.157f, -0.032f, 0f);
                lamp.localRotation = Quaternion.Euler(0, 0, -35.22f);
                break;
            case "back": //自走式液压折叠后臂架举升机
                lamp.parent = transform.Find("Armature/root/yellow_back_2/yellow_back_5/yellow_back_4/lamp_1");
                lamp.localPosition = new Vector3(0.102f, -0.031f, 0);
                lamp.localRotation = Quaternion.Euler(0, 0, -47.512f);
                break;
            case "crane":   //起重机
                lamp.parent = transform.Find("Armature/root/crane_3/gray_crane_1/1");
                lamp.localPosition = new Vector3(0.125f, 0.023f, 0f);
                lamp.localRotation = Quaternion.Euler(0, 0, -397.581f);
                break;
            case "driller": // 凿岩机
                lamp.parent = transform.Find("Armature/root/bone/gray_driller_2/bone1");
                lamp.localPosition = new Vector3(0.05921006f, 0.01483056f, 0f);
                lamp.localRotation = Quaternion.Euler(0f, 0f, -86.679f);
                break;
        }
    }

    /// <summary>
    /// Uses the same vehicle names as AddLamp, but a different bone per vehicle, as with "tun_a"
    /// for "back".
    /// </summary>
    void AddTun(string tunName)
    {
        // An empty name means no exhaust, and ShowSmoke then returns early. Unlike lamps, tun
        // prefabs load straight from Prefabs/.
        if (tunName.Length <= 0) return;

        Transform org = Resources.Load<Transform>("Prefabs/" + tunName);
        tun = Instantiate<Transform>(org);

        string truckName = transform.name;
        switch (truckName)
        {
            case "bulldozer":   //推土机
                // As with the lamp, position and rotation are applied after reparenting, so they
                // are local to the bone.
                tun.parent = transform.Find("Armature/root/bone/gray_bulldozer_2/bone1");
                tun.localPosition = new Vector3(0.062f, 0.079f, 0);
                tun.localRotation = Quaternion.Euler(0, 0, -84.343f);
                break;
            case "dumper":     //自卸卡车
                tun.parent = transform.Find("Armature/root/bone/gray_dumper_3/2");
                tun.localPosition = new Vector3(0.144f, 0.037f, 0);
                tun.localRotation = Quaternion.Euler(0, 0, -93.75201f);
                break;
            case "excavator":   //挖掘机
                tun.parent = transform.Find("Armature/root/gray_excavator_5/gray_excavator_6/gray_excavator_3/2");
                tun.localPosition = new Vector3(0.156f, 0.064f, 0);
                tun.localRotation = Quaternion.Euler(0, 0, -90.218f);
                break;
            case "forklift":    //叉车
                tun.parent = transform.Find("Armature/root/bone/gray_forklift_1/2");
                tun.localPosition = new Vector3(0.144f, 0.037f, 0f);
                tun.localRotation = Quaternion.Euler(0, 0, -93.75201f);
                break;
            case "concrete":    //混凝土
                tun.parent = transform.Find("Armature/root/gray_concrete_4/gray_concrete_41/1");
                tun.localPosition = new Vector3(0.152f, 0.122f, 0f);
                tun.localRotation = Quaternion.Euler(0, 0, -84.343f);
                break;
            case "grab":        //抓斗
                tun.parent = transform.Find("Armature/root/gray_grab_4/gray_grab_1/2");
                tun.localPosition = new Vector3(0.144f, 0.037f, 0f);
                tun.localRotation = Quaternion.Euler(0, 0, -93.75201f);
                break;
            case "wheel":       //夹轮器
                tun.parent = transform.Find("Armature/root/bone/gray_wheel_2/2");
                tun.localPosition = new Vector3(0.144f, 0.037f, 0f);
                tun.localRotation = Quaternion.Euler(0, 0, -93.75201f);
                break;
            case "wrecking":    //破拆机
                tun.parent = transform.Find("Armature/root/bone/gray_wrecking_7/2");
                tun.localPosition = new Vector3(0.144f, 0.037f, 0f);
                tun.localRotation = Quaternion.Euler(0, 0, -93.75201f);
                break;
            case "back": //自走式液压折叠后臂架举升机
                tun.parent = transform.Find("Armature/root/yellow_back_2/yellow_back_5/tun_a");
                tun.localPosition = new Vector3(0.162f, 0.013f, 0);
                tun.localRotation = Quaternion.Euler(0, 0, -120.605f);
                break;
            case "crane":   //起重机
                tun.parent = transform.Find("Armature/root/crane_3/gray_crane_1/gray_crane_5/gray_crane_11/2");
                tun.localPosition = new Vector3(0.09f, 0.09f, 0);
                tun.localRotation = Quaternion.Euler(0, 0, -84.343f);
                break;
            case "driller": // 凿岩机
                tun.parent = transform.Find("Armature/root/bone/gray_driller_2/2");
                tun.localPosition = new Vector3(0.127f, 0.079f, 0f);
                tun.localRotation = Quaternion.Euler(0f, 0f, -95.75201f);
                break;
        }
    }

    /// <summary>
    /// Idle (eNormal) uses gravityX 0 with 30 particles. Running on flat road uses -500 with 30,
    /// upward uses -500 with 80, and downward uses -800 with 30. Each change is pushed with
    /// UpdateParticles before Play.
    /// </summary>
    public void ShowSmoke(){
        // Smoke needs a "smokeLittle" child under the tun prefab; without one, state changes have
        // no visible effect.
        if (tun == null || tun.Find("smokeLittle") == null) return;

        Particle2DSystem psNormal = tun.Find("smokeLittle").GetComponent<Particle2DSystem>();
        switch (trunkState){
            case TrunkState.eNone:
                psNormal.Stop(false);
                break;
            case TrunkState.eNormal:
                    psNormal.configValues.gravityX = 0;
                    psNormal.configValues.maxParticles = 30;
                    psNormal.UpdateParticles();
                    psNormal.Play();
                break;
            case TrunkState.eRunning:
                switch (roadState)
                {
                    case RoadState.eFlat:
                        psNormal.configValues.gravityX = -500f;
                        psNormal.configValues.maxParticles = 30;
                        psNormal.UpdateParticles();
                        psNormal.Play();
                        break;
                    case RoadState.eUpward:
                        psNormal.configValues.gravityX = -500f;
                        psNormal.configValues.maxParticles = 80;
                        psNormal.UpdateParticles();
                        psNormal.Play();
                        break;
                    case RoadState.eDownward:
                        psNormal.configValues.gravityX = -800f;
                        psNormal.configValues.maxParticles = 30;
                        psNormal.UpdateParticles();
                        psNormal.Play();
                        break;
                }
                break;
        }
    }
}
