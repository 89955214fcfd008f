/*
 * Plays a scripted press, drag and release along way points. Each frame it moves the hand along
 * the path, raycasts for the nearest collider under it, and sends that object enter/exit, down,
 * drag or hold, over, up and up-as-button messages. One play lasts pressDelay + moveTime +
 * releaseDelay seconds. After playCount plays, or when TutorialFinished is called, it releases any
 * press, hides the hand and raises OnTutorialFinished. Without way points, it only tracks the
 * hand's screen position. The last awakened handler is the static instance.
 */
using UnityEngine;

/// <summary>
/// The tutorial hand of a mini-game: it presses at the first way point, drags through the others and releases at the last,
/// sending the objects under it the same messages as InputManager does for a finger, then the tutorial is finished.
/// </summary>
public class TutorialHandHandler : MonoBehaviour
{
    public delegate void TutorialFinishedEvent();

    public static TutorialHandHandler instance;

    public event TutorialFinishedEvent OnTutorialFinished;

    public bool isActive;

    /// <summary>
    /// Updated every active frame; the raycast and the drag-or-hold test read it.
    /// </summary>
    public Vector2 handScreenPosition;

    // the hand sprite (optional), moved along the way points
    public Transform hand;

    // where the hand presses, drags through and releases (world positions, read at the start of each play)
    public Transform[] wayPoints;

    // camera of the mini-game (default: the camera showing the first way point)
    public Camera handCamera;

    public float pressDelay = 0.5f;

    public float moveTime = 1.5f;

    public float releaseDelay = 0.5f;

    // how many times the move is shown before the tutorial is finished (0: until TutorialFinished is called)
    public int playCount = 1;

    /// <summary>
    /// Way point positions copied at the start of each play, so moving the way points mid-play does
    /// not change the path. Stays null until the first play.
    /// </summary>
    private Vector3[] points;

    private float playTime;

    /// <summary>
    /// Completed plays, which are not reset between plays.
    /// </summary>
    private int plays;

    private bool pressed;

    private bool released;

    private GameObject pressedObject;

    private GameObject overedObject;

    private Vector2 lastPressedPosition;

    private void Awake()
    {
        instance = this;
        isActive = true;
    }

    private void OnDestroy()
    {
        if (ReferenceEquals(instance, this))
        {
            instance = null;
        }
    }

    private void Update()
    {
        if (!isActive)
        {
            return;
        }
        if (wayPoints == null || wayPoints.Length == 0)
        {
            if (hand != null)
            {
                handScreenPosition = GetCamera().WorldToScreenPoint(hand.position);
            }
            return;
        }
        if (points == null)
        {
            StartPlay();
        }
        playTime += Time.deltaTime;
        // Time is shifted by pressDelay, so the hand waits on the first point until the press.
        Vector3 position = GetHandPosition(playTime - pressDelay);
        handScreenPosition = GetCamera().WorldToScreenPoint(position);
        if (hand != null)
        {
            // Keeps the hand's own z, so only x and y follow the path.
            hand.position = new Vector3(position.x, position.y, hand.position.z);
        }
        GameObject under = GetObjectUnderHand();
        // Enter and exit are sent on every change of the object under the hand, before and during
        // the press alike.
        if (under != overedObject)
        {
            Send(overedObject, "OnMouseExitFromIM");
            overedObject = under;
            Send(overedObject, "OnMouseEnterFromIM");
        }
        if (playTime < pressDelay)
        {
            return;
        }
        // Press phase: the first frame past pressDelay sends down to the object under the hand.
        // Later frames send drag when the screen position changed, otherwise hold, always to the
        // pressed object.
        if (playTime < pressDelay + moveTime)
        {
            if (!pressed)
            {
                pressed = true;
                pressedObject = under;
                lastPressedPosition = handScreenPosition;
                Send(pressedObject, "OnMouseDownFromIM");
            }
            else
            {
                bool moved = handScreenPosition != lastPressedPosition;
                lastPressedPosition = handScreenPosition;
                Send(pressedObject, moved ? "OnMouseDragFromIM" : "OnMouseHoldFromIM");
                // Over goes to the object under the hand, which may differ from the pressed one.
                if (moved && under != null && under == overedObject)
                {
                    Send(under, "OnMouseOverFromIM");
                }
            }
            return;
        }
        // Released once, on the first frame past the move, against whatever is under the hand at
        // that moment.
        if (!released)
        {
            released = true;
            Release(under);
        }
        if (playTime >= pressDelay + moveTime + releaseDelay)
        {
            plays++;
            // A playCount of 0 never finishes here, so the plays loop; a playCount of 2 finishes
            // at the end of the second play.
            if (playCount > 0 && plays >= playCount)
            {
                TutorialFinished();
            }
            else
            {
                // Restarting re-reads the way points and clears the press state, while plays keeps
                // counting.
                StartPlay();
            }
        }
    }

    public virtual void TutorialFinished()
    {
        // The isActive guard makes repeat calls do nothing, so OnTutorialFinished fires at most
        // once.
        if (!isActive)
        {
            return;
        }
        if (pressed && !released)
        {
            released = true;
            // A press still held is released against null, so only OnMouseUpFromIM is sent, never
            // up-as-button.
            Release(null);
        }
        Send(overedObject, "OnMouseExitFromIM");
        overedObject = null;
        isActive = false;
        if (hand != null)
        {
            hand.gameObject.SetActive(false);
        }
        if (OnTutorialFinished != null)
        {
            OnTutorialFinished();
        }
    }

    private void StartPlay()
    {
        points = new Vector3[wayPoints.Length];
        for (int i = 0; i < wayPoints.Length; i++)
        {
            points[i] = wayPoints[i].position;
        }
        playTime = 0f;
        pressed = false;
        released = false;
        pressedObject = null;
    }

    private void Release(GameObject under)
    {
        if (pressedObject == null)
        {
            return;
        }
        // Up-as-button needs the hand to end over the pressed object, like a click; up is sent
        // regardless.
        if (under != null && under == pressedObject)
        {
            Send(pressedObject, "OnMouseUpAsButtonFromIM");
        }
        Send(pressedObject, "OnMouseUpFromIM");
        pressedObject = null;
    }

    // position along the way points, time counted from the press
    private Vector3 GetHandPosition(float time)
    {
        // Before the press, or with a single way point, the hand sits on the first point.
        if (time <= 0f || points.Length == 1)
        {
            return points[0];
        }
        if (time >= moveTime)
        {
            return points[points.Length - 1];
        }
        float length = 0f;
        for (int i = 1; i < points.Length; i++)
        {
            length += Vector3.Distance(points[i - 1], points[i]);
        }
        // Distance grows linearly with time over the whole path. For example, points (0,0), (3,0),
        // (3,4) give a length of 7. At half of moveTime the distance is 3.5, which lands 0.5 into
        // the second segment, at (3,0.5).
        float distance = length * time / moveTime;
        for (int i = 1; i < points.Length; i++)
        {
            float segment = Vector3.Distance(points[i - 1], points[i]);
            // Zero-length segments are passed over, which avoids dividing by zero.
            if (distance <= segment && segment > 0f)
            {
                return Vector3.Lerp(points[i - 1], points[i], distance / segment);
            }
            distance -= segment;
        }
        return points[points.Length - 1];
    }

    private Camera GetCamera()
    {
        if (handCamera == null)
        {
            if (wayPoints != null && wayPoints.Length > 0 && wayPoints[0] != null)
            {
                // Looked up once and cached; if no camera shows the first way point, the main
                // camera is used.
                handCamera = WindowsManager.GetCameraThatContainsObject(wayPoints[0].gameObject);
            }
            if (handCamera == null)
            {
                handCamera = Camera.main;
            }
        }
        return handCamera;
    }

    // nearest collider under the hand, the hand itself left out
    private GameObject GetObjectUnderHand()
    {
        Camera cam = GetCamera();
        // RaycastAll returns hits in no set order, hence the search for the nearest.
        RaycastHit[] hits = Physics.RaycastAll(cam.ScreenPointToRay(handScreenPosition), cam.farClipPlane);
        GameObject nearest = null;
        float nearestDistance = float.MaxValue;
        for (int i = 0; i < hits.Length; i++)
        {
            // Colliders of the hand and its children are skipped, so the hand never covers its
            // target.
            if (hand != null && hits[i].transform.IsChildOf(hand))
            {
                continue;
            }
            if (hits[i].distance < nearestDistance)
            {
                nearestDistance = hits[i].distance;
                nearest = hits[i].collider.gameObject;
            }
        }
        return nearest;
    }

    private static void Send(GameObject target, string message)
    {
        if (target != null)
        {
            // DontRequireReceiver lets objects without a matching method ignore the message
            // instead of logging an error.
            target.SendMessage(message, SendMessageOptions.DontRequireReceiver);
        }
    }
}
