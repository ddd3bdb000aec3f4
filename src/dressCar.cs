/*
 * Applies customization choices to a car UI object by swapping sprites on its named children: the
 * "color" group, the "wheel" group, and the "lamp" and "tun" images. Each setter builds a
 * Resources path from its argument and loads a Sprite into UI Image components. For wheels, lamps
 * and tuning parts, isbigCar picks the big or small folder. SetCarTun also removes an existing
 * child of "tun" and asks UIManager to show a particle effect at an offset position. Leaving a 2D
 * trigger with an object named "spray" sets isSprayColor.
 */
using UnityEngine;

public class dressCar : MonoBehaviour {
	
    /// <summary>
    /// Base folder for color sprites; SetCarColor extends it with the object's name, but only while
    /// it still equals this exact base string.
    /// </summary>
    private string texPath ="Image/ChooseCar/";
    private string colorTex = string.Empty;
    public bool isbigCar = true;
    public bool isSprayColor;
	// Use this for initialization
	void Start () {
				
	}

    /// <summary>
    /// Only children of "color" whose names are one character long get a sprite. For an object
    /// "car1", colorType "red" and child "a", the path is "Image/ChooseCar/car1/red_car1_a".
    /// </summary>
    public void SetCarColor(string colorType)
    {
        // The name is appended on the first call only, because afterwards texPath no longer
        // matches the base. Later calls reuse the extended path even if the object is renamed.
        if(texPath=="Image/ChooseCar/")
        {
            texPath = texPath + transform.name + "/";
        }
        int childNum=transform.Find("color").childCount;
        for (int i = 0; i < childNum; i++)
        {
            string childName = transform.Find("color").GetChild(i).name;
            if(childName.Length==1)
            {
                colorTex = texPath + colorType + "_" + transform.name + "_" + childName;
                transform.Find("color").GetChild(i).GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>(colorTex);
            }
        }
        
    }

    public void SetCarWheel(string wheelType)
    {
        // An empty string or "0" means no wheel choice, so the current wheel sprites stay as they
        // are.
        if(wheelType==string.Empty||wheelType=="0")
        {
            return;
        }
        // One sprite is loaded and then assigned to every child of "wheel".
        Sprite wheelSprite;
        if(isbigCar)
        {
            wheelSprite = Resources.Load<Sprite>("Image/ChooseCar/big/wheel_" + wheelType);
        }
        else
        {
            wheelSprite = Resources.Load<Sprite>("Image/ChooseCar/small/wheel_" + wheelType);
        }

        int wheelNum =transform.Find("wheel").childCount;
        for(int i=0;i<wheelNum;i++)
        {
            transform.Find("wheel").GetChild(i).GetComponent<UnityEngine.UI.Image>().sprite = wheelSprite;
        }
    }

    public void SetCarLamp(string lampType)
    {
        // An empty type leaves the lamp untouched, including its active state and animator.
        if(lampType==string.Empty)
        {
            return;
        }
        if (isbigCar)
        {
            transform.Find("lamp").GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("Image/ChooseCar/big/" + lampType);
            transform.Find("lamp").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("lamp").GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("Image/ChooseCar/small/" + lampType);
            transform.Find("lamp").gameObject.SetActive(true);
        }
        // Cross-fades the "lamp/animator" Animator to a state that shares the lamp type's name,
        // with a short 0.01 normalized transition.
        transform.Find("lamp/animator").GetComponent<Animator>().CrossFade(lampType, 0.01f);
    }

    public void SetCarTun(string tuntype)
    {
        if(tuntype==string.Empty)
        {
            return;
        }
        if (isbigCar)
        {
            transform.Find("tun").GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("Image/ChooseCar/big/" + tuntype);
            transform.Find("tun").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("tun").GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>("Image/ChooseCar/small/" + tuntype);
            transform.Find("tun").gameObject.SetActive(true);
        }

       

        // Only the first child of "tun" is destroyed, and Unity's Destroy takes effect at the end
        // of the frame. The child still exists while the new effect is requested below.
        if (transform.Find("tun").childCount > 0)
        {
            Destroy(transform.Find("tun").GetChild(0).gameObject);
        }

        Vector3 pos = transform.Find("tun").position;
        
        // Each known type gets its own offset from the "tun" position, with z forced to -10.
        // "tun_a" uses ShowParticle, while "tun_b" and "tun_c" use ShowParticle3D. Any other type
        // changes the sprite and spawns no effect.
        switch(tuntype)
        {
            case "tun_a":
                pos = new Vector3(pos.x-10,pos.y+10,-10);
                UIManager.instance.ShowParticle(transform.Find("tun"), pos, "Particle/Prefab/"+tuntype);
                break;
            case "tun_b":
                pos = new Vector3(pos.x - 10, pos.y + 5, -10);
                UIManager.instance.ShowParticle3D(transform.Find("tun"), pos, "Particle/Prefab/" + tuntype);
                break;
            case "tun_c":
                pos = new Vector3(pos.x, pos.y+20, -10);
                UIManager.instance.ShowParticle3D(transform.Find("tun"), pos, "Particle/Prefab/" + tuntype);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The flag is only ever set to true in this class and is never cleared here.
    /// </summary>
    void OnTriggerExit2D(Collider2D collision)
    {
        if(collision.transform.name=="spray")
        {
            isSprayColor = true;
        }
    }
}
