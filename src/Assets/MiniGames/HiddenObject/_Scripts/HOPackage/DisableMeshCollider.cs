/*
 * Disables the collider on this object once, when it starts.
 */
using UnityEngine;

public class DisableMeshCollider : MonoBehaviour
{
    private void Start()
    {
        this.GetComponent<Collider>().enabled = false;
    }
}
