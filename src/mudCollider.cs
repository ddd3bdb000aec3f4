/*
 * Mud that stays invisible until the water tool's "blow" object overlaps it. While overlapped it
 * is fully opaque with its Animator running; on exit it is hidden and its Animator stopped again.
 */
using UnityEngine;
using DG.Tweening;

public class mudCollider : MonoBehaviour
{

    void Start()
    {
        GetComponent<UnityEngine.UI.Image>().color = new Color32(255, 255, 255, 0);
    }
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.transform.name == "blow")
        {
            GetComponent<UnityEngine.UI.Image>().color = new Color32(255, 255, 255, 255);
            transform.GetComponent<Animator>().enabled = true;
        }
    }
    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.transform.name == "blow")
        {
            GetComponent<UnityEngine.UI.Image>().color = new Color32(255, 255, 255, 0);
            transform.GetComponent<Animator>().enabled = false;
        }
    }
}
