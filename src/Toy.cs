using UnityEngine;

/// <summary>
/// 玩具
/// </summary>
public class Toy : MonoBehaviour
{
    /// <summary>
    /// The index into the saved toy array; -1 means no id has been assigned yet.
    /// </summary>
    public int id = -1;
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
