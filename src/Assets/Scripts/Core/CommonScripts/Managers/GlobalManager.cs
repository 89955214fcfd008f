using UnityEngine;

/// <summary>
/// A base MonoBehaviour for managers whose Init marks them as initialized and reports success.
/// </summary>
public class GlobalManager : MonoBehaviour
{
    protected bool initialized = false;
    public bool Initialized
    {
        set {initialized = value;}
        get {return initialized;}
    }
    
    /// <summary>
    /// Overrides can return false to report a failed Init.
    /// </summary>
    public virtual bool Init()
    {
        initialized = true;
        return true;
    }
}
