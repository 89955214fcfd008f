/*
 * Makes a puzzle piece draggable, rotatable and snappable. Touch events from a DeviceInput
 * component move it and turn it in 45-degree steps. Each frame, Update animates the turn and
 * checks whether the piece is within DistanceToTarget of TargetPosition and within one degree of
 * TargetRotation (and, if required, next to a mounted neighbour). When it is, Update locks the
 * piece there, spawns a glow and notifies ParentHandler. Optional modes lift the piece above the
 * finger while dragging, return it to its start on release, keep it on screen, or fly it to the
 * target after a tap. Awake converts the pixel start and target positions to world units before
 * Start places the piece.
 */
using UnityEngine;
using System.Collections.Generic;
public class MoveObject : MonoBehaviour, IDeserialized
{
    //Для расчета обзора экрана
    const float MaxViewportX = 0.98f;
    const float MinViewportX = 0.02f;
    const float MaxViewportY = 0.98f;
    const float MinViewportY = 0.02f;

    public bool canRotate = true; //Можем ли мы вращать обьект
    public bool canMove = true; 
    /// <summary>
    /// Only has an effect when the object has a MeshCollider, from which Start builds boundRays.
    /// With no rays, HaveMountedAdjacents returns false and the piece cannot mount.
    /// </summary>
    public bool needAdjacentToMount = false; //Для этого обьекта надо чтобы соседи у него были смонтированы
    /// <summary>
    /// When set, a release sends the piece back to StartPosition, and MoveToViewZone returns at
    /// once.
    /// </summary>
    public bool moveBackAtStartPosition = false; //Этот обьект может вернуться в случае если его отпустили после того как он завелся
    /// <summary>
    /// When set, Update never marks the piece as mounted, however close it is to the target.
    /// </summary>
    public bool ignoreTargetPosition = false;
    public bool disableColliderOnTarget = true;
    [DoNotSerialize]
    public Vector2 StartPosition; //Началная позиция обьекта
    [DoNotSerialize]
    public Vector2 TargetPosition; //Позиция обьекта куда нужно перемещать
    /// <summary>
    /// Rotations are degrees around z. A quick tap turns the piece by -45, and drags snap it to
    /// multiples of 45.
    /// </summary>
    public float StartRotation = 0; //Угол обьекта при старте игры
    public float TargetRotation = 0; //Угол обьекта куда нужно поворачивать
    /// <summary>
    /// Depth applied by MoveToTargetPosition while flying. Update's lock step sets depth 21
    /// directly instead.
    /// </summary>
    public float TargetZ = 21.00f; //Положение обьекта при завершении
    /// <summary>
    /// Once true, the touch handlers and Update leave the piece alone. Only MoveToStartPosition
    /// clears it.
    /// </summary>
    public bool isTargetPosition = false;
    /// <summary>
    /// Overwritten in Awake from the Positioner size, so the inspector value is not kept.
    /// </summary>
    public float RotationDistance = 12;
    public float rotateDistanceSizeMultipler = 0.3f;
    /// <summary>
    /// Each of the three glow copies peaks at scale 1 + i * BloomDeltaSize, e.g. 1.0, 1.03 and 1.06
    /// with the default.
    /// </summary>
    public float BloomDeltaSize = 0.03f;
    [DoNotSerialize]
    public MoveObjectHandler ParentHandler; //Для событий

    /// <summary>
    /// World-space drag clamp for the piece centre, taken from the 2%/98% viewport corners.
    /// </summary>
    private float MaxX;
    private float MinX;
    private float MaxY;
    private float MinY;
    /// <summary>
    /// Release bounds used by MoveToViewZone: screen extents minus the renderer's extents relative
    /// to the pivot, so the whole sprite stays visible.
    /// </summary>
    private float ViewMaxX;
    private float ViewMinX;
    private float ViewMaxY;
    private float ViewMinY;
    public bool moveCenterOverFinger = false; //При зацепке обьекта будет немного сдвигаться вверх чтобы не перекрываться пальцем
    public bool useTapAndTap = false;
    /// <summary>
    /// Recomputed on every OnDown from the finger offset and the rotated mesh bounds.
    /// </summary>
    public float CenterOverFingerDistance = 10.0f; //Сдвиг вверх
    public float BoundOverFingerDistance = 0.5f; //Отступ края обьекта от пальца
    public float MoveOverFingerTime = 0.1f; //Время анимации
    /// <summary>
    /// Presses shorter than this count as taps. After this long, a held press also starts the lift
    /// over the finger.
    /// </summary>
    public float RotateByTapTimeout = 0.125f;
    /// <summary>
    /// World-unit distance the finger must travel from the press point before a release no longer
    /// counts as a tap.
    /// </summary>
    public float StartMoveMinDistance = 4f;
    [DoNotSerialize]
    public float DistanceToTarget = 15.0f; //Дистанция при которой начнется переход на абсолютный слой

    [DoNotSerialize]
    public GameObject Highlight; //Подсветка
    [DoNotSerialize]
    public bool isMovingToTarget;
    [DoNotSerialize]
    public bool isMovingOverFinger; //Обьект в состоянии поднятия/опускания
    [DoNotSerialize]
    public bool isOverFinger; //Обьект поднят вверх
    [DoNotSerialize]
    public bool isSnaped; //Обьект притянулся к магнитику (вечно шарик)
    [DoNotSerialize]
    public bool isMouseDown;

    private Vector3 prevMousePos;
    private Vector3 startMousePos;
    private Vector3 currMousePos;
    private float prevMouseRot;
    /// <summary>
    /// Unclamped desired position. Finger deltas are added to it, and only the copy written to the
    /// transform is clamped.
    /// </summary>
    private Vector3 destObjectPos;
    private Vector3 destObjectPosDelta;
    /// <summary>
    /// destObjectRot is the raw accumulated angle in 0..360. destObjectRotFixed is that angle
    /// rounded to the nearest multiple of 45, which the piece actually turns to.
    /// </summary>
    private float destObjectRot;
    private float destObjectRotFixed;
    private Quaternion destQuaternion;
    private Quaternion prevQuaternion;
    private Vector3 deltaMouseObjectPos;
    private Camera mCamera;
    /// <summary>
    /// When true, drags turn the piece around destObjectPos instead of moving it, and the lift over
    /// the finger is skipped.
    /// </summary>
    private bool isRotation;
    private bool isFocused;
    private float StartLayerDepth;
    /// <summary>
    /// Progress of the current snap slerp from 0 to 1. A value of 1 or more means idle. With
    /// RotLerpMult 5, a turn takes about 0.2 s.
    /// </summary>
    float RotLerpTime = 1.0f;
    float RotLerpMult = 5.0f;

    /// <summary>
    /// Edge rays in mesh-local space, each with an origin at an edge midpoint and an outward face
    /// normal, built in Start and cast by HaveMountedAdjacents.
    /// </summary>
    List<Ray> boundRays = new List<Ray>();

    private bool isMoving;

    public SoundObject moveSound;
    public SoundObject rotateSound;

    private GameObject ConfirmParticles;
    private GameObject StartPositionShadow;

    /// <summary>
    /// Set by a quick tap in tap-and-tap mode. The piece pulses in scale until OnTouchEnded or a
    /// lift clears the flag.
    /// </summary>
    private bool isTaped;
    private float TapTimeStamp;
    private float MouseDownTime;
    void Awake()
    {
        // Camera.main must exist here. Every later conversion from screen to world goes through
        // this camera.
        mCamera = Camera.main;
        Vector2 max = mCamera.ViewportToWorldPoint(new Vector2(MaxViewportX, MaxViewportY));
        Vector2 min = mCamera.ViewportToWorldPoint(new Vector2(MinViewportX, MinViewportY));
        MaxX = max.x;
        MinX = min.x;
        MaxY = max.y;
        MinY = min.y;

        // World point of the top-right pixel. The code uses -screen.x and -screen.y as the left
        // and bottom edges, treating the view as centred on the world origin.
        Vector2 screen = mCamera.ScreenToWorldPoint(new Vector2(mCamera.pixelWidth, mCamera.pixelHeight));
        max = renderer.bounds.max-transform.position;
        min = renderer.bounds.min-transform.position;
        ViewMaxX = screen.x - max.x;
        ViewMinX = -screen.x - min.x;
        // Pads the vertical bounds by at least 25 units on top and 35 below. For example, a sprite
        // reaching 10 above its pivot still uses 25.
        ViewMaxY = screen.y-Mathf.Max(max.y,25f);
        ViewMinY = -screen.y-Mathf.Min(min.y,-35f);

        StartPosition = CMHelper.returnUnitsFromPixelsInDepth(mCamera, StartPosition.x, StartPosition.y,transform.position.z);
        TargetPosition = CMHelper.returnUnitsFromPixelsInDepth(mCamera, TargetPosition.x, TargetPosition.y, transform.position.z);

        transform.rotation = Quaternion.Euler(0, 0, StartRotation);
        // Seeds the snapped angle so the first rotation drag compares against the real starting
        // step.
        destObjectRotFixed = StartRotation;

        // Example: a multiplier of 0.3 with UnitySize (40, 60) gives 0.3 * 50 = 15.
        RotationDistance = rotateDistanceSizeMultipler * ((GetComponent<Positioner>().UnitySize.x + GetComponent<Positioner>().UnitySize.y)/2.0f);
        StartLayerDepth = GetComponent<Positioner>().depthLayer;
        isMovingToTarget = false;
        isMouseDown = false;
    }

    void Start ()
    {
	    // Sets only x and y, keeping the depth the object already has.
	    SetPosition(StartPosition);
	    transform.rotation = Quaternion.Euler(0, 0, StartRotation);

	    Transform HighlightObject = transform.FindChild("Highlight");
	    if (HighlightObject != null)
		    Highlight = HighlightObject.gameObject;
        HighlightObject = transform.FindChild("StartPositionShadow");
        if (HighlightObject != null)
            StartPositionShadow = HighlightObject.gameObject;

        // A piece whose start already equals its target is mounted from the outset and reported
        // with both OnTarget flags false.
        if (StartPosition == TargetPosition && StartRotation == TargetRotation)
        {
            isTargetPosition = true;
            if (ParentHandler != null)
                ParentHandler.OnTarget(this, false, false);
        }

        if (needAdjacentToMount && GetComponent<MeshCollider>() != null)
        {
            Mesh m = this.GetComponent<MeshCollider>().sharedMesh;

            // Steps through triangles three indices at a time and compares each triangle's normal
            // with the next one. Two equal normals are taken as one flat side quad. The bound i <
            // Length - 5 keeps i + 5 in range. For example, with 12 indices, i = 0, 3 and 6 are
            // tested.
            for (int i = 0; i < m.triangles.Length; i+= 3)
            {
                if (i < m.triangles.Length - 5)
                {
                    Vector3 m1 = Vector3.Cross(m.vertices[m.triangles[i + 1]] - m.vertices[m.triangles[i + 0]], m.vertices[m.triangles[i + 2]] - m.vertices[m.triangles[i + 1]]).normalized;
                    Vector3 m2 = Vector3.Cross(m.vertices[m.triangles[i + 4]] - m.vertices[m.triangles[i + 3]], m.vertices[m.triangles[i + 5]] - m.vertices[m.triangles[i + 4]]).normalized;
                    if (m1 == m2)
                    {
                        Vector3 averageBound = Vector3.zero;
                        for (int o = i; o < i + 6; o++)
                        {
                            averageBound += m.vertices[m.triangles[o]];
                        }
                        // Averages the six indexed vertices, so shared corners count twice. Only
                        // quads centred on z = 0 are kept as edge rays.
                        averageBound /= 6.0f;
                        if (averageBound.z == 0)
                            boundRays.Add(new Ray(averageBound, m1));
                    }
                }
            }
        }

        // The unsubscribe in OnDestroy checks the same flag, so the flag must not change between
        // Start and destruction.
        if (useTapAndTap)
            GlobalsBridge.Instance.InputManager.OnTouchEnded += OnTouchEnded;

       

        if (GetComponent<tk2dSpritePositioner>() != null)
            GetComponent<tk2dSpritePositioner>().enabled = false;

        // Adds DeviceInput when missing. Release is taken from OnUpOutside only.
        DeviceInput input = GetComponent<DeviceInput>();
        if (input == null)
            input = gameObject.AddComponent<DeviceInput>();
        input.OnDown += OnDown;
        input.OnUpOutside += OnUp;
        input.OnDrag += OnDrag;
    }

    void OnDown(GameObject sender)
    {
        // Mounted or disabled pieces skip all of this, but isMouseDown and isFocused are still set
        // below.
        if (!isTargetPosition && enabled)
        {
            // Focus is reported before the solved check, so a solved puzzle still receives
            // OnSetFocus.
            if (ParentHandler != null)
				    ParentHandler.OnSetFocus(this);

		    if ((ParentHandler != null && ParentHandler.isSolved) || mCamera == null)
			    return;

            //Возвращает обьект на поверхность
            SetDepth(9.0f);

            //Записываем начальные координаты обьекта, чтобы потом совершать над ним операции
		    destObjectPos =  transform.position;
		    destObjectRot =  transform.eulerAngles.z;

		    //Считаем положение коснувшегося обьект касания (независимо от углов и поворота)
		    Vector2 pointerPos = GlobalsBridge.Instance.InputManager.GetMousePosition(gameObject);
		    // Uses the piece's distance from the camera as screen depth, so the finger point lands
		    // on the piece's own z plane.
		    startMousePos = mCamera.ScreenToWorldPoint(new Vector3(pointerPos.x, pointerPos.y, transform.position.z - mCamera.transform.position.z));
		    currMousePos = startMousePos;
		    prevMousePos = startMousePos;

		    //Расчитывваем начальный разворт обьекта
		    deltaMouseObjectPos = prevMousePos - destObjectPos;
		    // Finger angle around the piece centre. Rotation drags add the change of this angle to
		    // destObjectRot.
		    prevMouseRot = Mathf.Atan2(deltaMouseObjectPos.y, deltaMouseObjectPos.x) * Mathf.Rad2Deg;

            if (Highlight != null)
                iTween.ColorTo(Highlight, iTween.Hash("a", 1.0f, "time", 0.25f));
            if (StartPositionShadow != null)
                iTween.ColorTo(StartPositionShadow, iTween.Hash("a", 0.0f, "time", 0.25f));

            float angle = transform.rotation.eulerAngles.z*Mathf.Deg2Rad;
            Bounds bounds = GetComponent<MeshFilter>().mesh.bounds;
            // Lift height is the padding plus the finger's vertical offset from the centre plus
            // the rotated half-size. At angle 0, with padding 0.5, finger 3 below the centre and
            // extents.y 10, the result is 0.5 - 3 + 10 = 7.5.
            this.CenterOverFingerDistance = this.BoundOverFingerDistance + (startMousePos.y - destObjectPos.y) +
                            Mathf.Abs((bounds.extents.x - bounds.center.x* Mathf.Sin(angle))*Mathf.Sin(angle)) +
                            Mathf.Abs((bounds.extents.y - bounds.center.y*Mathf.Cos(angle))*Mathf.Cos(angle));
            MouseDownTime = Time.time;
        }
        isMouseDown = true;
        isFocused = true;
    }

    void OnUp(GameObject sender)
    {
        if (!isTargetPosition && enabled)
        {
            if ((ParentHandler != null && ParentHandler.isSolved) || mCamera == null)
			    return;

		    Vector2 pointerPos = GlobalsBridge.Instance.InputManager.GetMousePosition(gameObject);
		    currMousePos = mCamera.ScreenToWorldPoint(new Vector3(pointerPos.x, pointerPos.y, transform.position.z - mCamera.transform.position.z));

            // A release this close to the press point counts as a tap rather than a move.
            if ((currMousePos-startMousePos).magnitude < StartMoveMinDistance && !isTargetPosition)
            {
                // A quick tap while no snap is running turns the piece 45 degrees down. For
                // example, 0 becomes -45, then 315, which snaps to 315.
                if (canRotate && RotLerpTime >= 1.0f && (Time.time - MouseDownTime <= RotateByTapTimeout))
                {
                    destObjectRot -= 45;
                    if (destObjectRot < 0)
                        destObjectRot += 360;
                    destObjectRotFixed = Mathf.RoundToInt(destObjectRot / 45.0f) * 45.0f;

                    prevQuaternion = transform.rotation;
                    destQuaternion = Quaternion.Euler(0, 0, destObjectRotFixed);
                    RotLerpTime = 0;
                }
                // In tap-and-tap mode, the piece starts a scale pulse and waits for a later touch
                // end to decide where to go.
                if ( useTapAndTap && Time.time - MouseDownTime <= RotateByTapTimeout)
                {
                    this.isTaped = true;
                    this.TapTimeStamp = Time.time;
                    iTween.Stop(gameObject);
                    iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one * 1.1f, "time", 0.5f, "easetype", iTween.EaseType.easeInOutSine, "looptype", iTween.LoopType.pingPong));
                }
            }

            // A tapped piece stays where it is, so none of the release moves below are applied.
            if (!isTargetPosition && !isTaped)
            {
                if (moveBackAtStartPosition)
                {
                    MoveToStartPosition();
                    SetDepth(StartLayerDepth);
                    // MoveObjectBackToFingerFinish calls MoveToViewZone, which returns early in
                    // this mode, so only the lift flags are reset.
                    if (moveCenterOverFinger && !isRotation)
                        MoveObjectBackToFingerFinish();
                }
                else
                {
                    // Released pieces rest at depth 10. Pieces held during a drag sit at 9, and
                    // mounted pieces sit at 21.
                    SetDepth(10f);
                    if (moveCenterOverFinger && !isRotation && isOverFinger)
                        MoveObjectBackToFinger();
                    else
                        MoveToViewZone();
                }
            }
			if (Highlight != null)
				iTween.ColorTo(Highlight, iTween.Hash("a", 0.0f, "time", 0.5f));
			if (ParentHandler != null)
				ParentHandler.OnLostFocus(this);
        }

        // Cleared on every release, even for mounted pieces, so Update stops trying to lift.
        isMouseDown = false;
        isFocused = false;
        isMoving = false;
    }

    void OnDrag(GameObject sender)
    {
	    if ((ParentHandler != null && ParentHandler.isSolved) || mCamera == null)
		    return;

	    Vector2 pointerPos = GlobalsBridge.Instance.InputManager.GetMousePosition(gameObject);
	    currMousePos = mCamera.ScreenToWorldPoint(new Vector3(pointerPos.x, pointerPos.y, transform.position.z - mCamera.transform.position.z));

        if (!isTargetPosition && enabled)
        {
            // With the lift enabled, drags do nothing until the piece is lifted or lifting.
            if (moveCenterOverFinger == false || isOverFinger || isMovingOverFinger)
            {
                //Проверка что указатель сдвинулся
                if (currMousePos != prevMousePos)
                {
                    //Если мы вращаем обьект то генерируем событие
                    if (isRotation)
                    {
                        // Example: destObjectRot 100 with the finger angle moving from 10 to 40
                        // gives 130, which rounds to 3 * 45 = 135.
                        deltaMouseObjectPos = currMousePos - destObjectPos;

                        float mouseRot = Mathf.Atan2(deltaMouseObjectPos.y, deltaMouseObjectPos.x) * Mathf.Rad2Deg;

                        //Добавляем угол из текущего поворота
                        destObjectRot += (mouseRot - prevMouseRot);
                        if (destObjectRot < 0)
                            destObjectRot += 360;
                        if (destObjectRot > 360)
                            destObjectRot -= 360;

                        float RotFixed = Mathf.RoundToInt(destObjectRot / 45.0f) * 45.0f;

                        // Rounding 359 gives 360, which is folded back to 0 so it matches the 0
                        // step.
                        if (RotFixed >= 360)
                            RotFixed -= 360;

                        //Если угол попал на переделы поворачиваем
                        if (RotFixed != destObjectRotFixed)
                        {
                            prevQuaternion = transform.rotation;
                            destQuaternion = Quaternion.Euler(0, 0, RotFixed);
                            RotLerpTime = 0;
                            if (rotateSound != null)
                                rotateSound.Stop();
                        }
                        destObjectRotFixed = RotFixed;
                        // prevMouseRot advances every move, so each frame adds only the
                        // incremental angle.
                        prevMouseRot = mouseRot;
                    }
                    //Иначе двигаем текущий обьект
                    else if (canMove)
                    {
                        // The desired position follows the finger without clamping, so the piece
                        // resumes tracking once the finger returns inside the bounds.
                        destObjectPos += currMousePos-prevMousePos;

                        // During the lift, the tween callback writes the position from
                        // destObjectPos plus the offset, so the position is not set here.
                        if (!isMovingOverFinger)
                        {
                            //Ограничения обьекта
                            Vector3 destObjectPosStored = destObjectPos;
                            destObjectPosStored.x = Mathf.Min(destObjectPosStored.x, MaxX);
                            destObjectPosStored.x = Mathf.Max(destObjectPosStored.x, MinX);
                            destObjectPosStored.y = Mathf.Min(destObjectPosStored.y, MaxY);
                            destObjectPosStored.y = Mathf.Max(destObjectPosStored.y, MinY);

                            transform.position = destObjectPosStored;
                        }
                        if (ParentHandler != null)
                        {

                            // OnStartMove fires once per drag, on the first frame whose movement
                            // exceeds 0.5 units. isMoving is reset on release or on a frame with
                            // no movement.
                            if ((currMousePos - prevMousePos).magnitude > 0.5f && isMoving == false)
                            {
                                isMoving = true;
                                ParentHandler.OnStartMove(this);
                            }
                            ParentHandler.OnMove(this);
                        }
                        prevMousePos = currMousePos;
                    }
                }
                else
                {
                    if (isMoving)
                        isMoving = false;
                }
            }
        }
    }
    private void OnTouchEnded(int fingerID, Vector2 position, GameObject lastObject)
    {
        
        if (isTaped)
        {
            // Touch ends within 0.25 s of the tap are ignored.
            if (Time.time - this.TapTimeStamp > 0.25f)
            {
                if ((ParentHandler != null && ParentHandler.isSolved) || mCamera == null)
                    return;

                isTaped = false;
                iTween.Stop(gameObject);
                gameObject.transform.localScale = Vector3.one;

                Vector2 convPos = mCamera.ScreenToWorldPoint(new Vector3(position.x, position.y, transform.position.z - mCamera.transform.position.z));

                // Flies to the target only when the touch ended near TargetPosition. Otherwise the
                // pulse just stops.
                if ((convPos - TargetPosition).magnitude <= this.DistanceToTarget)
                    MoveToTargetPosition();
            }
        }
    }
    void Update ()
    {
        // Nothing runs while the piece is mounted or during a lift or drop animation.
        if (!isTargetPosition && !isMovingOverFinger)
        {
            float TrueRotation = transform.eulerAngles.z;

            //Матем. позиция обьекта относительно целевой позиции
            Vector2 RelativePosition = (Vector2)transform.position;
            //Анимация вращения к определённой позиции

            //Поворачиваем обьект

            if (RotLerpTime < 1.0f)
            {
                // RotLerpTime is exactly 0 only on the first frame of a snap, so OnRotate fires
                // once per step.
                if (RotLerpTime == 0 && ParentHandler != null)
                    ParentHandler.OnRotate(this);
                RotLerpTime += Time.deltaTime*RotLerpMult;
                transform.rotation = Quaternion.Slerp(prevQuaternion, destQuaternion, RotLerpTime);
            }
            if (moveCenterOverFinger && isMouseDown && isFocused && !isRotation && !isOverFinger && !isMovingOverFinger)
            {
                // The lift starts once the press has been held past the tap timeout or the finger
                // has moved far enough.
                if (Time.time - MouseDownTime > RotateByTapTimeout || (currMousePos - startMousePos).magnitude >= StartMoveMinDistance)
                    MoveObjectOverFinger();
            }

            //Если обьект близко к целевому перемещаем на целевую позицию
            if ((RelativePosition - TargetPosition).magnitude < DistanceToTarget)
            {
                //Если обьект еще не целевом положением перемещается к ней
                if (Mathf.Abs(Mathf.DeltaAngle(TrueRotation, TargetRotation)) < 1)
                {
                    //Если нужно просто проверяем смонтированость соседних обьектов
                    if (!needAdjacentToMount || HaveMountedAdjacents())
                    {
                        //Если все условия выполнены - обьект смонтирован
                        if (!ignoreTargetPosition && !isMovingToTarget)
                        {
                            isTargetPosition = true;

                            // Stops tweens, including the tap pulse, before snapping to the exact
                            // target position, depth and angle.
                            iTween.Stop(gameObject);
                            if (ParentHandler != null)
                                ParentHandler.SetObjectBack(this);

                            SetPosition(TargetPosition);
                            SetDepth(21f);
                            transform.rotation = Quaternion.Euler(0, 0, TargetRotation);

                            if (disableColliderOnTarget)
                            collider.enabled = false;

                            // БЛУМ 
                            GameObject lightTemplate = GameObject.Find("lightTemplate");

                            if (lightTemplate != null)
                            {
                                int blumCount = 3;

                                float deltaSizeAnim = BloomDeltaSize;
                                for (int i = 0; i < blumCount; i++)
                                {
                                    // Each glow copy is placed 15 units lower in z than the piece,
                                    // with the same rotation.
                                    GameObject lightObject = (GameObject)Instantiate(lightTemplate, transform.position - new Vector3(0, 0, 55 - 40), transform.rotation);

                                    tk2dSprite lightSprite = lightObject.GetComponent<tk2dSprite>();
                                    // Picks the glow sprite whose name matches this piece's sprite
                                    // texture name.
                                    lightSprite.spriteId = lightSprite.GetSpriteIdByName(GetComponent<tk2dSprite>().GetSpriteTextureName());
                                    Color lightColor = lightSprite.color;
                                    lightColor.a = 0;
                                    lightSprite.color = lightColor;
                                    iTween.ColorTo(lightObject, iTween.Hash("a", 0.5f, "easetype", iTween.EaseType.easeInCubic, "time", 0.5f));
                                    iTween.ColorTo(lightObject, iTween.Hash("a", 0.0f, "easetype", iTween.EaseType.easeInCubic, "time", 1.0f, "delay", 1f));
                                    iTween.ScaleTo(lightObject, iTween.Hash("scale", new Vector3(1f + deltaSizeAnim * i, 1f + deltaSizeAnim * i, 1.0f), "easetype", iTween.EaseType.easeInOutSine, "time", 1.0f));
                                    iTween.ScaleTo(lightObject, iTween.Hash("scale", new Vector3(1f, 1f, 1.0f), "easetype", iTween.EaseType.easeInOutSine, "time", 1.0f, "delay", 1.0f));

                                    // Each copy fades in over 0.5 s, fades out from 1 s to 2 s,
                                    // and is destroyed after 3 s.
                                    Destroy(lightObject, 3.0f);
                                }
                            }

                            if (ParentHandler != null)
                            {
                                if (Highlight != null && ParentHandler.SetHighlightOnTarget == false)
                                    iTween.ColorTo(Highlight, iTween.Hash("a", 0.0f, "time", 0.5f));

                                ParentHandler.OnTarget(this);
                            }
                        }
                    }
                }
            }
        }
    }
    void OnDestroy()
    {
        if (useTapAndTap)
            GlobalsBridge.Instance.InputManager.OnTouchEnded -= OnTouchEnded;
    }
    void OnDrawGizmos()
    {
        foreach (Ray ray in boundRays)
        {
            // A Vector4 built from a Vector3 has w = 0, so the matrix applies only rotation and
            // scale. The position is added separately.
            Debug.DrawRay((Vector3)(this.transform.localToWorldMatrix * (Vector4)ray.origin) + transform.position, ray.direction, Color.red);
        }
    }
    

    //Проверяет смонтированость обьекта
    bool HaveMountedAdjacents()
    {
        foreach (Ray ray in boundRays)
        {
            Vector3 origin = (Vector3)(this.transform.localToWorldMatrix * (Vector4)ray.origin) + transform.position;
            // Rays are cast at depth 21, where mounted pieces sit, so only mounted neighbours can
            // be hit.
            origin.z = 21;
            // Casts 2 units along each edge normal and returns true at the first other mounted
            // MoveObject. Empty boundRays yield false.
            RaycastHit[] hits = Physics.RaycastAll(origin, ray.direction, 2);
            foreach (RaycastHit hit in hits)
            {
                if (hit.collider != this.collider)
                {
                    MoveObject moveObj = hit.collider.GetComponent<MoveObject>();
                    if (moveObj != null && moveObj.isTargetPosition == true)
                        return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Instant variant of the lift that moves the transform and destObjectPos together, clamped to
    /// the top drag bound.
    /// </summary>
    void MoveObjectOverFingerImmediate()
    {
        if (isTaped)
        {
            isTaped = false;
            iTween.Stop(gameObject);
            gameObject.transform.localScale = Vector3.one;
        }

        Vector3 newHeight = transform.position;
        newHeight.y += CenterOverFingerDistance;
        newHeight.y = Mathf.Min(newHeight.y, MaxY);
        transform.position = newHeight;
        destObjectPos = newHeight;
        isOverFinger = true;
    }
    void MoveObjectOverFinger()
    {
        isMovingOverFinger = true;
        if (isTaped)
        {
            isTaped = false;
            iTween.Stop(gameObject);
            gameObject.transform.localScale = Vector3.one;
        }
        // iTween calls the update and complete methods by name, so renaming them breaks the lift.
        iTween.ValueTo(gameObject, iTween.Hash(
        "from", 0.0f,
        "to", CenterOverFingerDistance,
        "time", MoveOverFingerTime,
        "easetype", iTween.EaseType.easeInOutSine,
        "onupdate", "MoveObjectOverFingerUpdate",
        "oncomplete", "MoveObjectOverFingerFinish"));
    }
    void MoveObjectOverFingerUpdate(float offsetY)
    {
        // Offsets from destObjectPos rather than the transform, so drag deltas added during the
        // lift combine with the rising offset.
        Vector3 newHeight = destObjectPos;
        newHeight.y += offsetY;
        newHeight.y = Mathf.Min(newHeight.y, MaxY);
        transform.position = newHeight;
    }
    void MoveObjectOverFingerFinish()
    {
        isMovingOverFinger = false;
        isOverFinger = true;
        // Commits the full lift into destObjectPos. If the finger was lifted meanwhile, the piece
        // drops straight back.
        destObjectPos.y += CenterOverFingerDistance;
        destObjectPos.y = Mathf.Min(destObjectPos.y, MaxY);
        transform.position = destObjectPos;

        if (isMouseDown == false)
            MoveObjectBackToFinger();
    }
    void MoveObjectBackToFinger()
    {
        //Оптимизация от сдвигов на 1 пиксель
        if (!isTargetPosition && !isSnaped && (currMousePos - startMousePos).magnitude < 1.5f)
        {
            isMovingOverFinger = true;
            // Animates y only. Reaching the end calls MoveObjectBackToFingerFinish, which clears
            // the flags and applies MoveToViewZone.
            iTween.MoveTo(gameObject, iTween.Hash("y", destObjectPos.y - CenterOverFingerDistance, "time", MoveOverFingerTime, "easetype", iTween.EaseType.easeInOutSine, "oncomplete", "MoveObjectBackToFingerFinish"));
        }
        else
            MoveObjectBackToFingerFinish();
    }
    void MoveObjectBackToFingerFinish()
    {
        isMovingOverFinger = false;
        isOverFinger = false;
        MoveToViewZone();
    }
    /// <summary>
    /// Этот метод перемещает предмет в позицию внутри экрана
    /// </summary>
    void MoveToViewZone()
    {
        if (moveBackAtStartPosition) { return; }

        Vector3 currentPos = transform.position;
        Vector3 movePos = currentPos;

        // Example: with ViewMaxX 100, a piece released at x = 120 glides back to 100 over 0.2 s.
        // Pieces already inside start no tween.
        movePos.x = Mathf.Clamp(movePos.x, ViewMinX, ViewMaxX);
        movePos.y = Mathf.Clamp(movePos.y, ViewMinY, ViewMaxY);

        if (movePos != currentPos)
            iTween.MoveTo(gameObject, iTween.Hash("position", movePos, "time", 0.2, "easetype", iTween.EaseType.easeInOutSine));
    }

    /// <summary>
    /// Перемещает обьект обратно к его начальной позиции
    /// </summary>
    public void MoveToStartPosition()
    {
        // Resets position, rotation and the mounted flag. The current depth and collider state are
        // kept.
        SetPosition(StartPosition);
        transform.rotation = Quaternion.Euler(0, 0, StartRotation);
        isTargetPosition = false;
        iTween.Stop(gameObject);
        if (StartPositionShadow != null)
            iTween.ColorTo(StartPositionShadow, iTween.Hash("a", 1.0f, "time", 0.25f));
    }
    /// <summary>
    /// Перемещает обьект к его целевой позиции
    /// </summary>
    public void MoveToTargetPosition()
    {
        // Already mounted pieces are left alone.
        if (isTargetPosition)
            return;
        
        float waittime = 0;

        iTween.Stop(gameObject);
        if (canRotate)
        {
            // Compares raw angles, so a TargetRotation of -90 against eulerAngles 270 still starts
            // the 0.5 s turn.
            if (transform.eulerAngles.z != TargetRotation)
            {
                iTween.RotateTo(gameObject, iTween.Hash("z", TargetRotation, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuad));
                waittime += 0.5f;
            }
        }
        if (canMove)
        {     
            isMovingToTarget = true;
            SetDepth(TargetZ);
            // The move waits for the turn to finish, then flies for 1 s. Update locks the piece
            // after the finish callback.
            iTween.MoveTo(gameObject, iTween.Hash("x", TargetPosition.x, "y", TargetPosition.y, "time", 1f, "delay", waittime, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "MoveToTargetPositionFinish"));
        }

        if (StartPositionShadow != null)
            iTween.ColorTo(StartPositionShadow, iTween.Hash("a", 0.0f, "time", 0.25f));
    }
    void MoveToTargetPositionFinish()
    {
        isMovingToTarget = false;
        SetPosition(TargetPosition);
    }
    /// <summary>
    /// Changes z only. SetPosition below changes x and y only, so the two can be combined freely.
    /// </summary>
    public void SetDepth(float depth)
    {
        Vector3 nPos = transform.position;
        nPos.z = depth;
        transform.position = nPos;
    }
    public void SetPosition(Vector2 pos2d)
    {
        Vector3 nPos = transform.position;
        nPos.x = pos2d.x;
        nPos.y = pos2d.y;
        transform.position = nPos;
    }
    /// <summary>
    /// Restores a loaded mounted state. Pieces whose start equals their target are skipped, since
    /// Start already reports them.
    /// </summary>
    public void Deserialized()
    {
        if (isTargetPosition)
        {
            if (ParentHandler != null && (StartPosition != TargetPosition || StartRotation != TargetRotation))
                ParentHandler.OnTarget(this, false, false);
            if (collider != null && disableColliderOnTarget)
                this.collider.enabled = false;
        }
    }
}
