/*
 * Zooms a perspective camera by changing its field of view and pans it by rotating it, keeping the
 * rotation within angles derived from four corner points. InitialSetup measures the corners at the
 * narrowest field of view to get pixels per degree, then widens the field of view by minZoom to
 * set the maximum. Pinch or value zooms only set toFov. LateZoom applies toFov, corrects the
 * angle, recomputes zoom percent, pixel scale and angle limits, and raises the zoom event.
 * MoveImpl turns drags into degree deltas in lastTouchMetrics, which LateMove applies and clears.
 */
using System;
using UnityEngine;

[AddComponentMenu("Vampires/Zoomer/PerspectiveZoomer")]
public class PerspectiveCameraZoomer : CameraZoomer {
    /// <summary>
    /// fovMin is the most zoomed-in angle and fovMax the widest; InitialSetup widens fovMax after
    /// measuring.
    /// </summary>
    protected float fovMin;
    protected float fovMax;
    protected float fovCurrent;
    protected float toFov;
    /// <summary>
    /// Screen.height divided by the current field of view; converts pinch distances and drag pixels
    /// into degrees.
    /// </summary>
    [HideInInspector]
    protected float pixelsPerFov;

    /// <summary>
    /// Screen gaps between the corner points and the screen edges, measured at the widest field of
    /// view; UpdateAngleFromZoom rotates back when a corner crosses them.
    /// </summary>
    protected float DeltaWidthL;
    protected float DeltaWidthR;
    protected float DeltaHeightU;
    protected float DeltaHeightD;

    private Vector2 ResolutionShiftTouchPosition = Vector2.zero;
    /// <summary>
    /// Pinch midpoint relative to screen centre, divided by the sensitive area's size; steers
    /// rotation toward the pinch while zooming in.
    /// </summary>
    private Vector2 ResolutionNormalizedShiftTouchPosition = Vector2.zero;
    private Vector2 PixelPerFovAngle = Vector2.zero;
    private Vector2 currentAngle = Vector2.zero;
    /// <summary>
    /// Angle limits: [0] and [1] bound x (pitch) below and above, [2] and [3] bound y (yaw); each
    /// is kept between 0 and 360.
    /// </summary>
    private float[] maxAnglesDiffs = new float[4];

    public Vector2 RealAngle {
        get {
            // Maps Euler angles from 0–360 into −180–180, so 350 reads as −10.
            return new Vector2(camera.transform.localEulerAngles.x > 180 ? camera.transform.localEulerAngles.x - 360 : camera.transform.localEulerAngles.x,
                               camera.transform.localEulerAngles.y > 180 ? camera.transform.localEulerAngles.y - 360 : camera.transform.localEulerAngles.y);
        }   
    }

    #region Public interface

    protected override void InitialSetup() {
        camera.transparencySortMode = TransparencySortMode.Orthographic;

        fovMax = camera.fieldOfView;
		// Example: field of view 60 and maxZoom 200 give fovMin = 100 / 200 × 60 = 30.
		fovMin = 100f / maxZoom * fovMax;

        fovCurrent = fovMax;

        InitCorners();

        ResolutionShiftTouchPosition.x = Screen.width * 0.5f;
        ResolutionShiftTouchPosition.y = Screen.height * 0.5f;

        // Corners are measured at fovMin to find how much their span differs from the sensitive
        // area per degree; halving splits that between both sides.
        camera.fieldOfView = fovMin;
        float newPosition1_X = camera.WorldToScreenPoint(LeftTopPoint).x;
        float newPosition2_X = camera.WorldToScreenPoint(RightTopPoint).x;
        PixelPerFovAngle.Set((SensitiveArea.x - (newPosition2_X - newPosition1_X)) / (fovMax - fovMin), 0);

        float newPosition1_Y = camera.WorldToScreenPoint(LeftTopPoint).y;
        float newPosition2_Y = camera.WorldToScreenPoint(LeftBottomPoint).y;
        PixelPerFovAngle.Set(PixelPerFovAngle.x, (SensitiveArea.y - (newPosition2_Y - newPosition1_Y)) / (fovMax - fovMin));

        PixelPerFovAngle *= 0.5f;
        
        camera.fieldOfView = fovMax;

        toFov = fovMax;   
        // Measured at the original fovMax, before the widening below.
        pixelsPerFov = Screen.height / camera.fieldOfView;

        // Example: 60 with minZoom 80 gives 75. This becomes the new fovMax and counts as 100%
        // zoom.
        toFov = fovMax / (minZoom / 100f);
        camera.fieldOfView = toFov;
        fovCurrent = toFov;
        fovMax = toFov;
        currentZoom = 100f;

        // Gaps are taken at the widest view and serve as the reference edges while zoomed.
        DeltaWidthL = camera.WorldToScreenPoint(LeftTopPoint).x;
        DeltaWidthR = Screen.width - camera.WorldToScreenPoint(RightTopPoint).x;

        DeltaHeightU = Screen.height - camera.WorldToScreenPoint(RightTopPoint).y;
        DeltaHeightD = camera.WorldToScreenPoint(RightBottomPoint).y;

        zoomStartValue = fovCurrent;

        UpdateMoveAngles();
    }

    /// <summary>
    /// diff is negative when the view narrows. It then rotates toward the pinch point in proportion
    /// to the change and checks every corner against its reference gap. A crossing is converted to
    /// degrees and added back; a later corner on the same axis overwrites an earlier one's shift.
    /// When widening, the angle is pulled toward zero. Example: x angle 4 at fov 71 with fovMax 75
    /// gives a stretch of 4 and rotY = −8 / 4 = −2, before diff is added. Within one degree of
    /// fovMax the angle resets to zero.
    /// </summary>
    private void UpdateAngleFromZoom() {
        float diff = camera.fieldOfView - fovCurrent;
        float zoomDiff = camera.fieldOfView - fovCurrent;

        fovCurrent = camera.fieldOfView;

        if (diff < 0) {
            currentAngle += new Vector2(ResolutionNormalizedShiftTouchPosition.y * zoomDiff, -ResolutionNormalizedShiftTouchPosition.x  * zoomDiff);

            Quaternion rotation = Quaternion.Euler(currentAngle);
            cameraTransform.localRotation = rotation;

            bool isBeyond = false;
            Vector2 shift = Vector2.zero;

            if (camera.WorldToScreenPoint(LeftTopPoint).x > DeltaWidthL) {
                float holeWidth = camera.WorldToScreenPoint(LeftTopPoint).x - DeltaWidthL;
                shift = new Vector2(holeWidth, shift.y);
                isBeyond = true;
            }
            if (camera.WorldToScreenPoint(RightTopPoint).x < Screen.width - DeltaWidthR) {
                float holeWidth = camera.WorldToScreenPoint(RightTopPoint).x - (Screen.width - DeltaWidthR);
                shift = new Vector2(holeWidth, shift.y);
                isBeyond = true;
            }

            if (camera.WorldToScreenPoint(LeftTopPoint).y < Screen.height - DeltaHeightU) {
                float holeHeight = camera.WorldToScreenPoint(LeftTopPoint).y - (Screen.height - DeltaHeightU);
                shift = new Vector2(shift.x, holeHeight);
                isBeyond = true;
            }
            if (camera.WorldToScreenPoint(RightTopPoint).y < Screen.height - DeltaHeightU) {
                float holeHeight = camera.WorldToScreenPoint(RightTopPoint).y - (Screen.height - DeltaHeightU);
                shift = new Vector2(shift.x, holeHeight);
                isBeyond = true;
            }

            if (camera.WorldToScreenPoint(LeftBottomPoint).x > DeltaWidthL) {
                float holeWidth = camera.WorldToScreenPoint(LeftBottomPoint).x - DeltaWidthL;
                shift = new Vector2(holeWidth, shift.y);
                isBeyond = true;
            }
            if (camera.WorldToScreenPoint(RightBottomPoint).x < Screen.width - DeltaWidthR) {
                float holeWidth = camera.WorldToScreenPoint(RightBottomPoint).x - (Screen.width - DeltaWidthR);
                shift = new Vector2(holeWidth, shift.y);
                isBeyond = true;
            }

            if (camera.WorldToScreenPoint(LeftBottomPoint).y > DeltaHeightD) {
                float holeHeight = camera.WorldToScreenPoint(LeftBottomPoint).y - DeltaHeightD;
                shift = new Vector2(shift.x, holeHeight);
                isBeyond = true;
            }
            if (camera.WorldToScreenPoint(RightBottomPoint).y > DeltaHeightD) {
                float holeHeight = camera.WorldToScreenPoint(RightBottomPoint).y - DeltaHeightD;
                shift = new Vector2(shift.x, holeHeight);
                isBeyond = true;
            }

            if (isBeyond) {
                Vector2 holeAngle = new Vector2(shift.x / PixelPerFovAngle.x, shift.y / PixelPerFovAngle.y);
                currentAngle += new Vector2(-holeAngle.y, holeAngle.x);
            }
        } else {
            float fov_stretch = fovMax - camera.fieldOfView;
            if (fov_stretch > 1) {
                Vector3 realAngle = RealAngle;

                float rotY = (-realAngle.x * 2) / (fovMax - camera.fieldOfView);
                float rotX = (-realAngle.y * 2) / (fovMax - camera.fieldOfView);

                currentAngle += new Vector2(rotY + diff, rotX);
            } else {
                currentAngle = Vector2.zero;
            }
        }
        ClampCurrentAngle();
    }
    #endregion

    #region Internal methods
    protected override void LateZoom() {
        // Acts only while a new target differs from the camera's field of view.
        if (IsZooming && IsEnabled && toFov != camera.fieldOfView) {
            camera.fieldOfView = toFov;

            UpdateAngleFromZoom();

            IsZooming = (camera.fieldOfView > fovMax && camera.fieldOfView <= fovMin);

            Vector3 angles = new Vector3(currentAngle.x, currentAngle.y, 0);
            Quaternion rotation = Quaternion.Euler(angles);

            cameraTransform.localRotation = rotation;

            // Example: fovMax 75 at fovCurrent 37.5 gives 200%.
            currentZoom = fovMax / fovCurrent * 100;
            pixelsPerFov = Screen.height / fovCurrent;

            UpdateMoveAngles();

            RaiseZoomEvent(fovCurrent, fovMin, fovMax);
        }
    }

    protected override void LateMove() {
        if (IsMoving) {
            // lastTouchMetrics is in degrees; horizontal drag turns yaw and vertical drag turns
            // pitch. Clearing it below stops one drag from applying twice.
            Vector3 tmp = (Vector3)lastTouchMetrics;

            if (tmp.magnitude > 0) {
                currentAngle -= new Vector2(tmp.y, -tmp.x);

                ClampCurrentAngle();
                Quaternion rotation = Quaternion.Euler(currentAngle);
                cameraTransform.localRotation = rotation;
            }

            lastTouchMetrics = Vector2.zero;
        }
    }
    #endregion

    #region Messages from CameraInputController
    protected override void ZoomImpl(Vector2 pos1, Vector2 pos2) {
        if (!IsZoomingOut) {
            // The first call stores the base distance and field of view. Later calls act only with
            // both touches in the sensitive area and beyond the threshold.
            float currentDistance = Vector2.Distance(pos1, pos2);

            // Если не задано начальное расстояние
            if (zoomStartDistance == 0) {
                zoomStartDistance = currentDistance;
                zoomStartValue = fovCurrent;
            } else if (SensitiveAreaRect.Contains(pos1) && SensitiveAreaRect.Contains(pos2)) {
                // Фильтруем изменения по порогу
                if (Mathf.Abs(currentDistance - zoomStartDistance) < zoomDistanceTreshold) return;
                // Масштабируем экран
                // Если идет сведение пальцев, то....
                if (zoomStartDistance <= currentDistance) {
                    // Spreading the fingers narrows the view. Adding back the threshold removes
                    // the dead zone, so the zoom does not jump. Example: base fov 60, base
                    // distance 200, threshold × scale 20, current 300 and pixelsPerFov 10 give 60
                    // + (220 − 300) / 10 = 52.
                    toFov = zoomStartValue + (zoomStartDistance + zoomDistanceTreshold * Platformer.CurRetinaScale - currentDistance) / pixelsPerFov;
                }
                else { // Если идет растягивания пальцев..
                    toFov = zoomStartValue + (zoomStartDistance - zoomDistanceTreshold * Platformer.CurRetinaScale - currentDistance) / pixelsPerFov;
                }

                if (toFov < fovMin) {
                    // Clamping re-bases the start, so reversing the pinch responds at once instead
                    // of first travelling back to the limit.
                    zoomStartDistance = currentDistance;
                    zoomStartValue = fovMin;
                    toFov = fovMin;
                } else if (toFov > fovMax) {
                    zoomStartDistance = currentDistance;
                    zoomStartValue = fovMax;
                    toFov = fovMax;
                } else {
                    Vector2 midPos = (pos1 + pos2) * 0.5f - ResolutionShiftTouchPosition;
                    ResolutionNormalizedShiftTouchPosition = new Vector2((midPos.x - PositionOfSensitiveArea.x) / SensitiveArea.x, (midPos.y - PositionOfSensitiveArea.y) / SensitiveArea.y);
                }

                isMoveStarted = false;
                IsMoving = false;
                isMoveStarted = false;

                IsZooming = true;
            }
        }
    }

    protected override void ZoomImpl(float zoomValue) {
        // zoomValue is a multiplier of the widest view, so 2 gives fovMax / 2. A centre shift of
        // zero zooms without turning.
        toFov = fovMax / zoomValue;

        if (toFov < fovMin) {
            zoomStartValue = fovMin;
            toFov = fovMin;
        } else if (toFov > fovMax) {
            zoomStartValue = fovMax;
            toFov = fovMax;
        } else {
            ResolutionNormalizedShiftTouchPosition = Vector2.zero;
        }

        IsZooming = true;
    }

    protected override void MoveImpl(Vector2 position, bool UseSensitiveArea = true) {
        if (IsEnabled) {
            // At 100% with every angle limit zero, there is nothing to pan.
            if (
                (CurrentZoom == 100f &&
                 Mathf.Approximately(maxAnglesDiffs[0], 0) && Mathf.Approximately(maxAnglesDiffs[1], 0) &&
                 Mathf.Approximately(maxAnglesDiffs[2], 0) && Mathf.Approximately(maxAnglesDiffs[3], 0))
               ) {
                return;
            }

            if (UseSensitiveArea && !SensitiveAreaRect.Contains(position)) {
                isMoveStarted = false;
                IsMoving = false;
                return;
            }

            if (!isMoveStarted) {
                // Zero marks an unset last position. A move begins only once the finger passes the
                // threshold, unless UseSensitiveArea is false.
                if (lastMovePosition == Vector2.zero)
                    lastMovePosition = position;

                float dist = Vector2.Distance(position, lastMovePosition);
                if (UseSensitiveArea && Mathf.Abs(dist) < zoomDistanceTreshold) return;

                lastMovePosition = position;

                isMoveStarted = true;
                RaiseStartMoveEvent(position);
            }

            // Steps of 3 pixels or less are ignored; larger ones become degrees via pixelsPerFov.
            if (Vector2.Distance(lastMovePosition, position) > 3.0f) {
                Vector2 diff = lastMovePosition - position;

                lastMovePosition = position;

                lastTouchMetrics = (Vector2)(diff / pixelsPerFov);

                IsMoving = true;
            }

        }
    }

    /// <summary>
    /// Each limit is the angle between forward and a corner projected onto one plane, minus half
    /// the current field of view. Vertical limits use fovCurrent and are scaled to 80%; horizontal
    /// limits use fovCurrent × aspect. Example: corner angle 40 at fov 60 gives (40 − 30) × 0.8 =
    /// 8. A negative result becomes 0, blocking panning on that side.
    /// </summary>
    private void UpdateMoveAngles() {
        Vector3 forward = new Vector3(0, 0, 1);

        Vector3 leftTop = new Vector3(0, LeftTopPoint.y, LeftTopPoint.z);
        float angleLeftTop = Vector3.Angle(forward, leftTop);
        maxAnglesDiffs[0] = (angleLeftTop - fovCurrent / 2) * 0.8f;

        Vector3 leftBottom = new Vector3(0, LeftBottomPoint.y, LeftBottomPoint.z);
        float angleLeftBottom = Vector3.Angle(forward, leftBottom);
        maxAnglesDiffs[1] = (angleLeftBottom - fovCurrent / 2) * 0.8f;

        Vector3 rightLeft = new Vector3(LeftBottomPoint.x, 0, LeftBottomPoint.z);
        float angleRightLeft = Vector3.Angle(forward, rightLeft);
        maxAnglesDiffs[2] = (angleRightLeft - fovCurrent * camera.aspect / 2);

        Vector3 rightRight = new Vector3(RightBottomPoint.x, 0, RightBottomPoint.z);
        float angleRightRight = Vector3.Angle(forward, rightRight);
        maxAnglesDiffs[3] = (angleRightRight - fovCurrent * camera.aspect / 2);


        for (int i = 0; i < maxAnglesDiffs.Length; i++) {
            maxAnglesDiffs[i] = Mathf.Clamp(maxAnglesDiffs[i], 0, 360);
        }
    }

    private void ClampCurrentAngle() {
        // x is kept within −[0]..[1] and y within −[2]..[3].
        currentAngle = new Vector2(
            Mathf.Clamp(currentAngle.x, -maxAnglesDiffs[0], maxAnglesDiffs[1]),
            Mathf.Clamp(currentAngle.y, -maxAnglesDiffs[2], maxAnglesDiffs[3])
            );
    }

    public override void MoveFromHint(Vector2 position) {
        // Forwards a hint position to the base Move with the flag false, the value that makes
        // MoveImpl skip its sensitive-area and start-threshold checks.
        Move(position, false);
    }
    #endregion
}
