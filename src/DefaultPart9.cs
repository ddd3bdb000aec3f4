/*
 * Ends the level: touching the gold coin flies it to the on-screen counter, credits one gold,
 * shows the gold page, starts looping end music and fireworks, and reveals the next button. Two
 * end triggers slow and then pause the drive. OnBtnNext shows an interstitial ad and loads
 * CleanCar, and OnDestroy stops the end music.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DefaultPart9 : TruckScenarios
{
    public Transform gold;
    public Transform beforeEndTrigger;
    public Transform endTrigger;

    public Transform btnNext;

    void Start()
    {
        var te = gold.GetComponent<TriggerEvent>();
        te.onTriggerEnter2D += OnTriggerEnter2D;
        var beforeEndEvent = beforeEndTrigger.GetComponent<TriggerEvent>();
        beforeEndEvent.onTriggerEnter2D += OnBeforeEnd;
        var endEvent = endTrigger.GetComponent<TriggerEvent>();
        endEvent.onTriggerEnter2D += OnBesideEnd;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Stops the looping map_end music that the coin sequence starts.
    /// </summary>
    private void OnDestroy()
    {
        AudioPlayer.Instance.StopMusicByPath("map_end");
    }

    public void OnTriggerEnter2D(TriggerEvent te, Collider2D collider)
    {
        if (te.transform == gold.transform && collider.gameObject.GetComponentInParent<Skin>() != null)
        {
            Debug.Log("road name: " + te.GetComponent<SpriteRenderer>().sprite.name);
            gold.GetComponent<Animator>().enabled = false;
            gold.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Prefabs/Coin/gold_5");
            Sequence seq = DOTween.Sequence();
            seq.AppendCallback(() => 
            {
                
            });

            AudioPlayer.Instance.PlaySound("coin1");

            Transform t = GameObject.Find("gold").transform.Find("pos");
            // The move and the shrink to zero run together for one second toward the pos child of
            // the object named gold. The following callback runs only once both finish.
            seq.Append(gold.DOMove(t.position, 1)).Join(gold.DOScale(0, 1));
            seq.AppendCallback(() =>
            {
                GameData.Instance.AddGoldNum(1);
                Destroy(gold.gameObject);
                UIManager.instance.ShowGoldPage(GameObject.Find("Canvas").transform);
                AudioPlayer.Instance.PlayMusic("map_end", 1f, true);
                for (int i = 0; i < 3; i++)
                {
                    // 放烟花
                    PlayParticles(i);
                }
                btnNext.gameObject.SetActive(true);
            });
            seq.AppendInterval(2);
            seq.AppendCallback(() => 
            {
            });
        }
    }

    public void PlayParticles(int idx)
    {
        // Firework idx plays 0.5 × idx seconds later under ParticlePos(idx + 1). For example, idx
        // 0 plays at once at ParticlePos1, and idx 2 plays after 1 second at ParticlePos3.
        ScheduleManager.Schedule(() => 
        {
            transform.Find("ParticlePos" + (idx + 1) + "/firework1").GetComponent<ParticleSystem>().Play();
        }, 0.5f * idx);
    }

    /// <summary>
    /// Unlike the gold handler, neither end handler checks which collider entered.
    /// </summary>
    public void OnBeforeEnd(TriggerEvent te, Collider2D collider)
    {
        driveScene.SlowDrive();
    }
    public void OnBesideEnd(TriggerEvent te, Collider2D collider)
    {
        driveScene.PauseDrive();
    }

    public void OnBtnNext()
    {
        ADManager.instance.ShowInterstitialVideoAd("categorypage");
        SceneManager.LoadScene("CleanCar");
    }
}
