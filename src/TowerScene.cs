/*
 * Recolours the tower at scene start: three tower sprites are loaded from
 * "Animation/tower/<bodyColor>_tower_N", where bodyColor comes from the current truck and N is 1,
 * 4 or 2 to match each part.
 */
using UnityEngine;

public class TowerScene : MonoBehaviour 
{
    public Transform tower;
	// Use this for initialization
	void Start () 
    {
        tower.Find("gray_tower_1").GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Animation/tower/" + GameData.Instance.curTruckInfo.bodyColor + "_tower_1");
        tower.Find("gray_tower_4").GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Animation/tower/" + GameData.Instance.curTruckInfo.bodyColor + "_tower_4");
        tower.Find("LineMask/tower_1/gray_tower_2").GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Animation/tower/" + GameData.Instance.curTruckInfo.bodyColor + "_tower_2");
	}
	
	// Update is called once per frame
	void Update () 
    {
		
	}
}
