/*
 * Exposes one iTweenEvent field and has no logic of its own.
 */
using UnityEngine;

public class LaboratoryGenerator : MonoBehaviour
{
    public iTweenEvent tween;
}
