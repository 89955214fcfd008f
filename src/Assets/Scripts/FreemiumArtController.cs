/*
 * Shows the Freemium object when the game is purchased and the NotFreemium object otherwise. It
 * applies the current state one frame after Start. If the game is not yet purchased, it also
 * listens for the purchase event until the level ends.
 */
using UnityEngine;
using System.Collections;

public class FreemiumArtController : MonoBehaviour 
{
    public GameObject Freemium;
    public GameObject NotFreemium;
    
    void Start()
    {
        if (!GlobalsBridge.Instance.FreemiumManager.IsPurchased())
        {
            LevelsManager.OnLevelEnding += OnLevelEnding;
            GlobalsBridge.Instance.FreemiumManager.OnGameWasPurchased += OnGameWasPurchased;
        }
        // Runs even when the game is already purchased, so the art is always set once at the end
        // of the first frame.
        StartCoroutine("WaitOneFrameOnGameWasPurchased");
    }
    private IEnumerator WaitOneFrameOnGameWasPurchased()
    {
        yield return new WaitForEndOfFrame();
        OnGameWasPurchased();
    }
    
    public void OnGameWasPurchased()
    {
        OnGameWasPurchased(GlobalsBridge.Instance.FreemiumManager.IsPurchased());
    }
    
    public void OnGameWasPurchased(bool result)
    {
        if (result)
        {
            Freemium.SetActive(true);
            NotFreemium.SetActive(false);
        }
        else
        {
            Freemium.SetActive(false);
            NotFreemium.SetActive(true);
        }
    }

    void OnLevelEnding()
    {
        // Both subscriptions are dropped together, and only once the level ends.
        LevelsManager.OnLevelEnding -= OnLevelEnding;
        GlobalsBridge.Instance.FreemiumManager.OnGameWasPurchased -= OnGameWasPurchased;
    }
}
