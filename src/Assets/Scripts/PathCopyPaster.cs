/*
 * Unity component holding a source iTweenPath and a start and end node number, with no behaviour
 * of its own.
 */
using UnityEngine;

public class PathCopyPaster : MonoBehaviour
{
    public iTweenPath PasteFrom;
    public int StartNodeNumber = 1;
    public int EndNodeNumber = 100;
}
