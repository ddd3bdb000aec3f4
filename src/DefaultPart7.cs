using UnityEngine;

public class DefaultPart7 : MonoBehaviour
{
    public Bones2D.Armature armatureSnowMan;
    public Transform snowManTrigger;

    // Start is called before the first frame update
    void Start()
    {
        var te = snowManTrigger.GetComponent<TriggerEvent>();
        te.onTriggerEnter2D += OnTriggerEnter2D;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OnTriggerEnter2D(TriggerEvent te, Collider2D collider)
    {
        // The trigger stays enabled, so the snowman replays its animation on each entry by the
        // Skin.
        if (te.transform == snowManTrigger && collider.gameObject.GetComponent<Skin>() != null)
        {
            // Plays the jump sound together with the snowman animation.
            AudioPlayer.Instance.PlaySound("jump");
            armatureSnowMan.animator.Play("newAnimation");
        }
    }
}
