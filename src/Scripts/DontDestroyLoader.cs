/*
 * Keeps its GameObject alive across scene loads from Start on, and destroys it on the next
 * LevelsManager level-loaded event when destroyOnLevelWasLoaded is set; OnDestroy unsubscribes.
 */
using System;
using UnityEngine;

public class DontDestroyLoader : MonoBehaviour
{
    public bool destroyOnLevelWasLoaded;

    private void Start()
    {
        UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
        LevelsManager.OnLevelLoaded += this.OnLevelLoaded;
    }

    private void OnLevelLoaded(LevelsManager.Level loadedLevel)
    {
        if (this.destroyOnLevelWasLoaded)
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
    }

    private void OnDestroy()
    {
        LevelsManager.OnLevelLoaded -= this.OnLevelLoaded;
    }
}
