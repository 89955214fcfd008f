/*
 * Each Update advances the counter twice, so the object shifts by (2,2) on the first frame, shifts
 * back on the ninth, and then repeats.
 */
using UnityEngine;
using System;

public class InventoryRandomMoverForParticles : MonoBehaviour
{
    public Vector3 centerValue = Vector3.zero;

    private Int32 counter = 0;
    private void Update()
    {
        if (counter++ % 9 == 0) { gameObject.transform.Translate(new Vector3(2.0f, 2.0f, 0.0f)); }
        if (counter++ % 17 == 0) { gameObject.transform.Translate(new Vector3(-2.0f, -2.0f, 0.0f)); counter = 0; }
    }
}
