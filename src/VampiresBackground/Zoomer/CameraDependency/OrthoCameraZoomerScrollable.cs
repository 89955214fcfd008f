using UnityEngine;
using System;



public class OrthoCameraZoomerScrollable : OrthoCameraZoomer
{
    

    // Флаги направления скролинга
    Boolean IsMoveLeft, IsMoveRight, IsMoveTop, IsMoveBottom;

    public Boolean CanMove = true;

    // Объект нуждающийся в скролинге
    GameObject scrollObject;

    // Его позиция
    Vector3 screenPos;

    public override void Move(Vector2 position, Boolean UseSensitiveAreaRect)
    {
        // When CanMove is false, touch drags are dropped; scrolling in LateUpdate still runs.
        if (CanMove)
        {
            base.Move(position, UseSensitiveAreaRect);
        }
    }

    // Проверяем, нужен ли скролинг за объектом
    public void CheckScrollByObject(GameObject obj, Camera camera, Single distance)
    {
        // Stored even when null; null stops LateUpdate scrolling.
        this.scrollObject = obj;

        // Скорость нулевая на старте
        lastTouchMetrics = Vector2.zero;

        // Если объект определен --- проверям
        if (obj != null)
        {

            // Uses the camera passed in, which need not be this one.
            screenPos = camera.WorldToScreenPoint(obj.transform.position);

            this.IsMoveLeft = IsLeftSide((Vector2)screenPos, distance);
            this.IsMoveRight = IsRightSide((Vector2)screenPos, distance);
            this.IsMoveTop = IsTopSide((Vector2)screenPos, distance);
            this.IsMoveBottom = IsBottomSide((Vector2)screenPos, distance);


            // Проверяем все стороны
            if(this.IsMoveLeft)
            {
                lastTouchMetrics.x = -1;
            }
            if (this.IsMoveRight)
            {
                // If both left and right are flagged, right wins; bottom likewise wins over top.
                lastTouchMetrics.x = 1;
            }
            if (this.IsMoveTop)
            {
                lastTouchMetrics.y = 1;
            }
            if (this.IsMoveBottom)
            {
                lastTouchMetrics.y = -1;
            }
        }
        else // иначе сбрасываем все флаги
        {
            this.IsMoveLeft = this.IsMoveRight = this.IsMoveTop = this.IsMoveBottom = false;
        }
    }

    protected void LateUpdate()
    {
        // Если есть зум и есть объект для скролинга
        if (this.IsZoom == true & this.IsEnabled && scrollObject != null)
        {

            // Проверяем достиг ли объект границ
            this.IsMoveLeft = (this.IsContainLeftCamera() == true) ? false : IsMoveLeft;
            // A side stops once the scene edge shows. Only CheckScrollByObject sets it again.
            this.IsMoveRight = (this.IsContainRightCamera() == true) ? false : IsMoveRight;
            this.IsMoveTop = (this.IsContainTopCamera() == true) ? false : IsMoveTop;
            this.IsMoveBottom = (this.IsContainBottomCamera() == true) ? false : IsMoveBottom;


            // Если по крайней мере одна из сторон
            if (IsMoveLeft || IsMoveRight || IsMoveTop || IsMoveBottom)
            {
                // While any flag is set, the whole vector is applied one unit per frame in local
                // space, including an axis whose flag has cleared. The object moves by the negated
                // vector.
                cameraTransform.Translate( (Vector3) lastTouchMetrics);

                // Смещаем объект в обратную сторону
                scrollObject.transform.Translate((Vector3)(-lastTouchMetrics));
            }

        }
        
    }

    // Проверяет, достигли ли позиция левой границы
    // или позиция + offset
    protected Boolean IsLeftSide(Vector2 point, Single distance)
    {
        float offset = (Screen.width - SensitiveArea.x) / 2;
        // Same centred-area offset as IsContainLeftCamera, widened by distance.
        return (point.x - distance) < offset;
    }

    // Аналогичная проверка для правой границы
    protected Boolean IsRightSide(Vector2 point, Single distance)
    {
        float offset = (Screen.width - SensitiveArea.x) / 2;
        return (point.x + distance) > (Screen.width - offset);
    }

    // Для верхней границы
    protected Boolean IsTopSide(Vector2 point, Single distance)
    {
        return (point.y + distance) > (Screen.height);
    }

    // Для нижней границы
    protected Boolean IsBottomSide(Vector2 point, Single distance)
    {
        // Treats the sensitive area as anchored to the top of the screen.
        return (point.y - distance) < (Screen.height - SensitiveArea.y);
    }
}
