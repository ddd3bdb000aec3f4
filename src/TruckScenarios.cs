/*
 * Base for the minigame scenarios. It holds the DriveScene reference and shared reward helpers: a
 * camera-relative flying coin, two coroutine coin animations, and a check for whether a collider
 * belongs to the truck. Subclasses call CollectCoins and IsColliderTruck from their own step
 * logic.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;
using UnityEngine.SceneManagement;

public class TruckScenarios : MonoBehaviour 
{
    public DriveScene driveScene;
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    Transform coinPrefab;
    Transform goldPos;

    /// <summary>
    /// The coin is a child of the main camera, and every point is converted to camera-local space,
    /// so its path holds while the camera moves. Timeline: 0.5 s jump to a random offset while
    /// scaling from 0 to 1, 0.5 s pause, then the sound, which is coin1 when coinSoundName is null
    /// or empty. Next is a 1 s flight to gold/pos while shrinking, and then one gold is added, the
    /// coin is destroyed and the gold page is refreshed.
    /// </summary>
    protected virtual void CollectCoins(string coinSoundName = "")
    {
        coinPrefab = Resources.Load<Transform>("Prefabs/Coin/coin1");
        goldPos = GameObject.Find("gold").transform.Find("pos");

        var coin = UnityEngine.Object.Instantiate(coinPrefab);
        coin.parent = Camera.main.transform;
        coin.gameObject.SetActive(true);
        coin.localPosition = Camera.main.transform.InverseTransformPoint(driveScene.GetTruck().position);
        coin.localScale = new Vector3(0f, 0f, 0f);

        var seq = DOTween.Sequence();

        var startPos = coin.position + new Vector3(Random.Range(0f, 1f), Random.Range(0f, 1f), 1f);
        startPos = Camera.main.transform.InverseTransformPoint(startPos);
        seq.Append(coin.DOLocalJump(startPos, 1, 1, 0.5f)).Join(coin.DOScale(1f, 0.5f));
        seq.AppendInterval(0.5f);
        seq.AppendCallback(() => 
        {
            AudioPlayer.Instance.PlaySound(string.IsNullOrEmpty(coinSoundName) ? "coin1" : coinSoundName);
        });

        var endPos = Camera.main.transform.InverseTransformPoint(goldPos.position);
        seq.Append(coin.DOLocalMove(endPos, 1f)).Join(coin.DOScale(0, 1f));
        seq.AppendCallback(() => 
        {
            GameData.Instance.AddGoldNum(1);
            Destroy(coin.gameObject);

            UIManager.instance.ShowGoldPage(GameObject.Find("Canvas").transform);
        });
    }

    /// <summary>
    /// Gold is added before any animation. The UI coin waits 2 s, then shrinks and flies to
    /// gold/pos over 2 s before it is destroyed. The trailing 8 s wait only delays the end of the
    /// coroutine.
    /// </summary>
    IEnumerator GetGoldAnimation()
    {
        GameData.Instance.AddGoldNum(1);

        var go = UIManager.instance.ShowCoin(GameObject.Find("Canvas").transform);

        AudioPlayer.Instance.PlaySound("coin");

        yield return new WaitForSeconds(2f);

        go.transform.Find("coin").DOScale(0.01f, 2f).SetEase(Ease.InBack);
        go.transform.Find("coin").DOMove(GameObject.Find("gold/pos").transform.position, 2f).SetEase(Ease.InBack).OnComplete(() =>
        {
            GameObject.DestroyImmediate(go);

            UIManager.instance.ShowGoldPage(this.transform);
        });

        yield return new WaitForSeconds(8f);
    }

    /// <summary>
    /// Same flow as GetGoldAnimation, but the coin sits under this object and the level-up page
    /// shows when it lands. The Start scene loads 10 s after the coroutine begins (2 s + 8 s).
    /// </summary>
    IEnumerator PlayEndGameAnimation()
    {
        GameData.Instance.AddGoldNum(1);

        var go = UIManager.instance.ShowCoin(this.transform);

        AudioPlayer.Instance.PlaySound("coin");

        yield return new WaitForSeconds(2f);

        go.transform.Find("coin").DOScale(0.01f, 2f).SetEase(Ease.InBack);
        go.transform.Find("coin").DOMove(GameObject.Find("gold/pos").transform.position, 2f).SetEase(Ease.InBack).OnComplete(() =>
        {
            GameObject.DestroyImmediate(go);

            UIManager.instance.ShowGoldPage(this.transform);
            UIManager.instance.ShowLevelUpInCanvas(this.transform);
        });
        
        yield return new WaitForSeconds(8f);

        SceneManager.LoadScene("Start");
    }

    /// <summary>
    /// True when the collider's object or one of its ancestors has a Skin component.
    /// </summary>
    protected bool IsColliderTruck(Collider2D collider)
    {
        if (collider.gameObject.GetComponent<Skin>() != null || collider.gameObject.GetComponentInParent<Skin>() != null)
        {
            return true;
        }

        return false;
    }
}
