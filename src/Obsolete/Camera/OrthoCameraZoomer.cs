using UnityEngine;
using System;

[AddComponentMenu("Vampires/Zoomer/OrthoZoomer")]
public class OrthoCameraZoomer : CameraZoomer
{
    // параметры ортопроекции
    protected float orthoMin, orthoMax, orthoCurrent;
    [HideInInspector]
    public	float toOrtho;
    protected Rect moveArea;

    // за сколько фреймов должны зумить / двигать камеру
    [HideInInspector]
    public	int HowMuchFramesIsLost = 1;

    // прошлая позиция камеры
    protected Vector3 oldPosition = Vector3.zero;
    protected Vector3 lastUnits = Vector3.zero;
    protected Vector3 currUnits = Vector3.zero;

    // центр между двух пальцев изменяет свои координаты, что бы зум был в нужном месте--- нужно их нормализовать
    protected Vector2 ResolutionShiftTouchPosition = Vector3.zero; // половина резолюции
    protected Vector2 ResolutionNormalizedShiftTouchPosition = Vector2.zero; // нормализованная
   
    // насколько смещается центр зума при 1 еденице  зума
    protected Vector3 centerOfZoomShift = Vector3.zero;

    protected override void InitialSetup()
    {
        orthoMax     = camera.orthographicSize;
        orthoCurrent = orthoMax;
        toOrtho      = orthoMax;
        // orthoMin is orthoMax scaled by 100/maxZoom, e.g. orthoMax 10 and maxZoom 200 give 5.
        // maxZoom must not be zero.
        orthoMin     = (100f/maxZoom)*orthoMax;

        // пойнт камеры
        oldPosition = cameraTransform.position;

        // Начальный пойнт зума
        ResolutionShiftTouchPosition.x = Screen.width * 0.5f;
        ResolutionShiftTouchPosition.y = Screen.height * 0.5f;

        // размеры области зума
        // Units здесь возвращаются в точках трансформации
        lastUnits = currUnits = CMHelper.returnSizeInUnitsFromPixelsInDepth(camera, SensitiveArea.x, SensitiveArea.y, 1) / screenRatio;
        
        // ВНИМАНИЕ ----  временно меняем ортоценность камеры
        camera.orthographicSize = orthoMin;
        // The camera is briefly set to the smallest size so this sample is taken at full zoom-in.
        // It must be restored before the orthoMax sample.
        Vector2 posInMinZoom = (Vector2)CMHelper.returnUnitsFromPixelsInDepth(camera, PositionOfSensitiveArea.x, PositionOfSensitiveArea.y, 1) / screenRatio;
        camera.orthographicSize = orthoMax;
        Vector2 posInMaxZoom = (Vector2)CMHelper.returnUnitsFromPixelsInDepth(camera, PositionOfSensitiveArea.x, PositionOfSensitiveArea.y, 1) / screenRatio;
        // World shift of the sensitive area's position per unit of orthographic size. It needs
        // orthoMax to differ from orthoMin, so maxZoom must not be 100.
        centerOfZoomShift = new Vector3((posInMaxZoom.x - posInMinZoom.x) / (orthoMax - orthoMin),
                                        (posInMaxZoom.y - posInMinZoom.y) / (orthoMax - orthoMin), 0);
        
        // запоминаем точки камеры
        InitCorners();

        // Widens the view to minZoom, e.g. size 10 and minZoom 50 give 20. orthoMin and
        // centerOfZoomShift keep the range measured above.
        toOrtho = orthoCurrent / (minZoom/100f);
        
        camera.orthographicSize = toOrtho;
        orthoCurrent = toOrtho;
        // From here on, 100% zoom means this widest size.
        orthoMax = toOrtho;
        currentZoom = 100f;

        // Called after the final size is set because the move area depends on the current
        // projection.
        UpdateMoveArea();
    }

    // метод зуммирующий
    protected override void ZoomImpl(Vector2 pos1, Vector2 pos2)
    {
        // Pinch input is ignored while zooming out.
        if (IsZoomingOut == false)
        {
            float dist = Vector2.Distance(pos1, pos2);
            // первоначальная инициализация
            if (zoomStartDistance == 0)
            {
                // A start distance of zero marks a new gesture, so the first call only records the
                // baseline.
                zoomStartDistance = dist;
                zoomStartValue = orthoCurrent;
            }

            // отмена зума, если тачь вышел за пределы окна
            if (!SensitiveAreaRect.Contains(pos1) || !SensitiveAreaRect.Contains(pos2))
            {
                // Runs after the baseline is taken, so a gesture that starts outside still records
                // its start.
                return;
            }

            // отмена зума, если насхал в зону  пенальти
            if (Mathf.Abs(dist - zoomStartDistance) < zoomDistanceTreshold * Platformer.CurRetinaScale)
            {
                // Dead zone: finger distance must change by more than the retina-scaled threshold
                // before zoom reacts.
                return;
            }

            if (zoomStartDistance <= dist)
            {
                // Size is inversely proportional to finger distance, with the threshold absorbed
                // so there is no jump out of the dead zone. Start 100, threshold 10, distance 150
                // gives 110/150 of the start size.
                toOrtho = zoomStartValue * ((zoomStartDistance + zoomDistanceTreshold * Platformer.CurRetinaScale) / dist);
            }
            else
            {
                toOrtho = zoomStartValue * ((zoomStartDistance - zoomDistanceTreshold * Platformer.CurRetinaScale) / dist);
            }

            if (toOrtho < orthoMin)
            {
                // Rebases the gesture at the limit, so reversing the pinch responds at once.
                zoomStartDistance = dist; // убираем лаги на следующем цыкле зума
                zoomStartValue = orthoMin;
                toOrtho = orthoMin;
                
            }
            else if (toOrtho > orthoMax)
            {
                zoomStartDistance = dist; // убираем лаги на следующем цыкле зума
                zoomStartValue = orthoMax;
                toOrtho = orthoMax;
            }
            else
            {
                // нормализуем
                Vector2 widthHeight = (pos1 + pos2) * 0.5f - ResolutionShiftTouchPosition;
                // Pinch midpoint relative to screen centre, normalised by the sensitive area size.
                // It is left unchanged when the size was clamped.
                ResolutionNormalizedShiftTouchPosition = new Vector2((widthHeight.x - PositionOfSensitiveArea.x) / SensitiveArea.x,
                                                        (widthHeight.y - PositionOfSensitiveArea.y) / SensitiveArea.y); 
            }

            // мува не нужна, мы зумим
            isMoveStarted = false;
            // Cancels any drag so LateMove does not pan during a pinch.
            IsMoving = false;
            isMoveStarted = false;
            IsZooming = true;
        }
    }

    // зумим до значения
    protected override void ZoomImpl(float zoomValue)
    {
        // zoomValue is a factor of orthoMax, e.g. 2 halves the size. Zero gives infinity, which
        // clamps to orthoMax.
        toOrtho = orthoMax / zoomValue;
        if (toOrtho < orthoMin)
        {
            zoomStartValue = orthoMin;
            toOrtho = orthoMin;
            
        }
        else if (toOrtho > orthoMax)
        {
            zoomStartValue = orthoMax;
            toOrtho = orthoMax;
        }
        else
        {
            // A programmatic zoom stays centred, with no pinch offset.
            ResolutionNormalizedShiftTouchPosition = Vector2.zero;
        }

        // мува не нужна, мы зумим
        isMoveStarted = false;
        IsMoving = false;
        isMoveStarted = false;
        IsZooming = true;
    }

    // зум совершается в апдейте,  после апдейта  велосити и мува от контролера
    // это  сделано для расчета последнего хинта
    protected override void LateZoom()
    {
        if (IsZooming && IsEnabled)
        {
           
            // The camera only changes when the target size differs.
            if (camera.orthographicSize != toOrtho)
            {
                // включаем зум
                camera.orthographicSize = toOrtho;

                // смотрим насколько изменилась ортогонал
                float deltaOrto = camera.orthographicSize - orthoCurrent;
                orthoCurrent = camera.orthographicSize;

                // Zooming stops once the size reaches orthoMax.
                IsZooming = camera.orthographicSize < orthoMax && camera.orthographicSize >= orthoMin;

                lastUnits = currUnits;
                // Visible size of the sensitive area in world units at the new size. The
                // difference from the last value drives the shift toward the pinch point.
                currUnits = CMHelper.returnSizeInUnitsFromPixelsInDepth(camera, SensitiveArea.x, SensitiveArea.y, 0) / screenRatio;
                Vector2 unitsDif = (Vector2)(currUnits - lastUnits);

                // при измении на 1 юнит ортопроекции, мы смещаемся
                Vector2 moveDelta = new Vector2(Mathf.Abs(unitsDif.x) * ResolutionNormalizedShiftTouchPosition.x, Mathf.Abs(unitsDif.y) * ResolutionNormalizedShiftTouchPosition.y); // маштабируем

                // обновляем зону возможного смещения
                UpdateMoveArea();

                Vector3 shift = cameraTransform.position;
                // приближаемся
                if (deltaOrto < 0)
                {
                    // When zooming in, the camera moves toward the pinch point plus the fixed
                    // centre shift per unit of size change.
                    Vector3 shiftingToZoomCenter = cameraTransform.position;

                    shiftingToZoomCenter += new Vector3(moveDelta.x, moveDelta.y, 0) + centerOfZoomShift * Mathf.Abs(deltaOrto);

                    // избегаем в не сдвижимую зону
                    shift = ClampCameraPosition(shiftingToZoomCenter);
                }
                else // отдаляемся
                {
                    // замедлаем камеру, что бы не проходила мимо
                    float moveDelation = deltaOrto * Vector3.Distance(cameraTransform.position, oldPosition) / ( orthoMax - orthoCurrent + 1);
                    // When zooming out, the camera returns toward its setup position. The +1 keeps
                    // the divisor non-zero at orthoMax. Delta 1, distance 4, remaining 3 gives a
                    // step of 1; at the limit the step is the full distance.
                    shift = ClampCameraPosition(Vector3.MoveTowards(cameraTransform.position, oldPosition, moveDelation));
                }

                cameraTransform.position = shift;

                // maxZoom приходиться на orthoMax
                currentZoom = (orthoMax / orthoCurrent) * 100;
                
                // Listeners get the raw sizes, not the percentage.
                RaiseZoomEvent(orthoCurrent, orthoMin, orthoMax);
               

            }
        }
    }

    // метод обновляет зону перемещения
    protected void UpdateMoveArea()
    {
        // The camera is moved to the origin so the screen corners give offsets from the camera
        // position. It is restored after.
        Vector3 oldPos = cameraTransform.position;
        //временно убираем смещение
        cameraTransform.position = new Vector3(0, 0, oldPos.z);

        Vector3 LeftBottomPointScreen = camera.ScreenToWorldPoint(new Vector3(SensitiveAreaRect.xMin, SensitiveAreaRect.yMin, transform.position.z));
        Vector3 RightTopPointScreen = camera.ScreenToWorldPoint(new Vector3(SensitiveAreaRect.xMax, SensitiveAreaRect.yMax, transform.position.z));

        // Span of camera x positions that keep the sensitive area inside the scene corners.
        float hMove = RightTopPoint.x - RightTopPointScreen.x + Mathf.Abs(LeftBottomPoint.x - LeftBottomPointScreen.x);
        float vMove = RightTopPoint.y - RightTopPointScreen.y + Mathf.Abs(LeftBottomPoint.y - LeftBottomPointScreen.y);

        moveArea = new Rect(LeftBottomPoint.x - LeftBottomPointScreen.x, LeftBottomPoint.y - LeftBottomPointScreen.y, hMove, vMove);

        // возвращаем камеру
        cameraTransform.position = oldPos;
    }

    // метод, вычисляющий перемещение камеры, по вхождении в  сенситив зону,  что для ортогонала почти не изменяеться
    protected override void MoveImpl(Vector2 position, Boolean UseSensitiveArea = true)
    {
        if (IsEnabled)
        {
            // есть ли возможность двигаться
            if (Mathf.Approximately(CurrentZoom, 100f) && moveArea.width <= 0.0001f && moveArea.height <= 0.0001f)
            {
                // At 100% zoom with an empty move area there is nothing to pan.
                return;
            }

            // проверяем шоб движение в сенситив зону было да и сама зона есть
            if (UseSensitiveArea && !SensitiveAreaRect.Contains(position))
            {
                // Leaving the sensitive area ends the drag; re-entering must pass the dead zone
                // again.
                isMoveStarted = false;
                IsMoving = false;
                return;
            }

            // начало
            if (isMoveStarted == false)
            {
                // Vector2.zero stands for no previous position, so a touch exactly at the origin
                // counts as none.
                if (lastMovePosition == Vector2.zero)
                {
                    lastMovePosition = position;
                }

                // проверка на пенальти
                float dist = Vector2.Distance(position, lastMovePosition);
                // The dead zone only applies to touch; hints start moving at once.
                if (UseSensitiveArea && Mathf.Abs(dist) < zoomDistanceTreshold)
                {
                    return;
                }
                // Rebases so the first moving frame does not jump by the dead-zone distance.
                lastMovePosition = position;

                isMoveStarted = true;

                RaiseStartMoveEvent(position);
            }

            // просчитываем и готовим перемещение
            if (Vector2.Distance(lastMovePosition, position) > 1)
            {
                // новая позиция
                Vector2 delta = lastMovePosition - position;
                // Moves of 1 pixel or less skip this block and leave lastMovePosition alone, so
                // they add up until they exceed 1.
                lastMovePosition = position;

                // Delta is last minus current, so the camera moves against the finger.
                lastTouchMetrics = (Vector2)(CMHelper.returnSizeInUnitsFromPixelsInDepth(camera, delta.x, delta.y, 0) / screenRatio);

                IsMoving = true;
            }

        }
    }

    // позиция шифта приходить от ивента
    public override void MoveFromHint(Vector2 position)
    {
        // false skips both the sensitive-area check and the dead zone.
        Move(position, false);
    }

    // находится ли граница сцены внутри видимой зоны камеры
    public Boolean IsContainTopCamera()
    {
        // True when the scene's top edge shows inside the sensitive area.
        if (camera.WorldToScreenPoint(LeftTopPoint).y < SensitiveAreaRect.yMax)
        {
            return true;
        }
        return false;
    }
    public Boolean IsContainBottomCamera()
    {
        if (camera.WorldToScreenPoint(LeftBottomPoint).y > SensitiveAreaRect.yMin)
        {
            return true;
        }
        return false;
    }
    public Boolean IsContainLeftCamera()
    {
        // Assumes the sensitive area is centred horizontally; width 1024 and area 800 give 112.
        float offset = (Screen.width - SensitiveArea.x) / 2;
        if (camera.WorldToScreenPoint(LeftTopPoint).x >= offset)
        {
            return true;
        }
        return false;
    }
    public Boolean IsContainRightCamera()
    {
        float offset = (Screen.width - SensitiveArea.x) / 2;
        if (camera.WorldToScreenPoint(RightTopPoint).x <= Screen.width - offset)
        {
            return true;
        }
        return false;
    }

    // после метода Update все методы Move вернут результат
    // в зависимости от того просчет хинта или движения, будет том или иной велосити
    protected override void LateMove()
    {
        if (IsMoving && IsEnabled)
        {
            // The offset is applied once, then cleared, so one move never repeats over frames.
            cameraTransform.position = ClampCameraPosition(new Vector3(cameraTransform.position.x + lastTouchMetrics.x, cameraTransform.position.y + lastTouchMetrics.y, cameraTransform.position.z));
            
            // отстряхиваемся
            lastTouchMetrics = Vector2.zero;
        }
    }

    // ограничиваем позицию камеры зоной перемещения
    protected Vector3 ClampCameraPosition(Vector3 newPosition)
    {
        if (!moveArea.Contains(newPosition))
        {
            // z passes through unchanged.
            return new Vector3(Mathf.Clamp(newPosition.x, moveArea.x, moveArea.xMax), Mathf.Clamp(newPosition.y, moveArea.y, moveArea.yMax), newPosition.z);
        }

        return newPosition;
    }
}
