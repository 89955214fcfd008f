/*
 * Turns a desk's sheets by touch. A press stops running sheet tweens and records where the touch
 * and the sheet root started, a drag slides the root sideways, and a release pages on a quick
 * flick, pages when the root moved past half a sheet, or snaps back. Every decision reads shared
 * state on DeskObject.Instance. The spacing between the first two sheets is measured once and
 * cached for the drag and release limits. OnEnableInterface must hook the handlers, and Update
 * must find TouchCamera before drags can be converted to world units.
 */
using UnityEngine;

public class DeskObjectSheetTurning : MonoBehaviour
{
    protected bool isDown;

    protected float dragStartTime;

    protected Camera TextsCamera;

    protected Camera TouchCamera;

    protected Vector2 beginPositionOfTouch = Vector2.zero;

    protected Vector2 endPositionOfTouch = Vector2.zero;

    protected Vector2 lastPositionOfTouch = Vector2.zero;

    protected Vector2 beginPositionOfDesk = Vector2.zero;

    protected Vector2 endPositionOfDesk = Vector2.zero;

    protected Vector2 lastPositionOfDesk = Vector2.zero;
    
    protected DeviceInput deviceInput;

    /// <summary>
    /// -1 means the spacing is not measured yet; OnDown measures it once from sheets 0 and 1 and
    /// never refreshes it.
    /// </summary>
    private float DistanceBeetweenTwoSheets = -1f;

    public void OnEnableInterface()
    {
        if( deviceInput == null )
        {
            deviceInput = ( DeviceInput )gameObject.AddComponent( typeof( DeviceInput ) );
        }

        // Unsubscribing before subscribing keeps the handlers from being attached twice when
        // OnEnableInterface runs more than once.
        DisconnectMouseEvent();
        ConnectMouseEvent();
    }

    private void ConnectMouseEvent()
    {
        deviceInput.OnUp += this.OnUp;
        deviceInput.OnDown += this.OnDown;
        deviceInput.OnDrag += this.OnDrag;
        deviceInput.OnUpOutside += this.OnUpOutside;
    }

    private void DisconnectMouseEvent()
    {
        deviceInput.OnUp -= this.OnUp;
        deviceInput.OnDown -= this.OnDown;
        deviceInput.OnDrag -= this.OnDrag;
        deviceInput.OnUpOutside -= this.OnUpOutside;
    }

    public void OnUp( GameObject sender )
    {
        // While sheets are tweening or none hold objects, only the stored desk start position is
        // refreshed.
        if( DeskObject.Instance.SheetIsMove || DeskObject.Instance.Sheets.HowMuchObjects() == 0 )
        {
            this.beginPositionOfDesk = DeskObject.Instance.RootOfSheet.transform.position;
            return;
        }

        this.endPositionOfTouch = GlobalsBridge.Instance.InputManager.GetMousePosition( sender );
        // A release within 0.25 seconds of the press with any horizontal change is a flick: moving
        // left pages forward, moving right pages back.
        if( Time.realtimeSinceStartup - this.dragStartTime < 0.25f && this.endPositionOfTouch.x != this.beginPositionOfTouch.x )
        {
            if( this.endPositionOfTouch.x < this.beginPositionOfTouch.x )
            {
                DeskObject.Instance.ShowNextSheet();
            }
            else
            {
                DeskObject.Instance.ShowPrevSheet();
            }
            return;
        }
        else if( Vector2.Distance( this.beginPositionOfDesk, DeskObject.Instance.RootOfSheet.transform.position ) > this.DistanceBeetweenTwoSheets * 0.5f )
        {
            if( this.beginPositionOfDesk.x - DeskObject.Instance.RootOfSheet.transform.position.x < 0f )
            {
                DeskObject.Instance.ShowPrevSheet();
            }
            else
            {
                DeskObject.Instance.ShowNextSheet();
            }
            this.beginPositionOfDesk = DeskObject.Instance.RootOfSheet.transform.position;
        }
        else
        {
            DeskObject.Instance.ShowCurrentSheet();
        }

        this.beginPositionOfDesk = DeskObject.Instance.RootOfSheet.transform.position;
    }

    public virtual void OnDown( GameObject sender )
    {
        if( !DeskObject.Instance.SheetIsMove && DeskObject.Instance.Sheets.HowMuchObjects() > 0 )
        {
            // With one sheet or none there is nothing to page, so the handlers stay unhooked until
            // OnEnableInterface runs again.
            if( DeskObject.Instance.Sheets.Sheets().Count <= 1 )
            {
                DisconnectMouseEvent();
                return;
            }

            if( this.DistanceBeetweenTwoSheets == -1f )
            {
                GameObject sheetGameObject = DeskObject.Instance.Sheets.SheetGO( 0 );
                GameObject sheetGameObject2 = DeskObject.Instance.Sheets.SheetGO( 1 );
                this.DistanceBeetweenTwoSheets = Vector3.Distance( sheetGameObject.transform.position, sheetGameObject2.transform.position );
            }

            DeskObject.Instance.StopItweens();
        }

        // These start values are recorded even when the guard above fails.
        this.beginPositionOfTouch = GlobalsBridge.Instance.InputManager.GetMousePosition( sender );
        this.endPositionOfTouch = this.beginPositionOfTouch;
        this.dragStartTime = Time.realtimeSinceStartup;
        this.beginPositionOfDesk = DeskObject.Instance.RootOfSheet.transform.position;
        this.lastPositionOfDesk = this.beginPositionOfDesk;
        this.lastPositionOfTouch = this.endPositionOfTouch;

    }

    public virtual void OnDrag( GameObject sender )
    {
        if( DeskObject.Instance.SheetIsMove || DeskObject.Instance.Sheets.HowMuchObjects() == 0 )
        {
            return;
        }

        this.DragSubstrateContainer( GlobalsBridge.Instance.InputManager.GetMousePosition( sender ) );
    }

    public virtual void OnUpOutside( GameObject sender )
    {
        if( DeskObject.Instance.SheetIsMove || DeskObject.Instance.Sheets.HowMuchObjects() == 0 )
        {
            return;
        }

        if( DeskObject.Instance.Sheets.IsSheetCollected( DeskObject.Instance.CurrentSheet ) )
        {
            DeskObject.Instance.ShowFirstUncrossed();
        }
        else
        {
            DeskObject.Instance.ShowCurrentSheet();
        }
    }

    private void DragSubstrateContainer( Vector2 xy )
    {
        // The pixel delta is converted to world units at depth 1 through TouchCamera and divided
        // by the retina scale before the root is moved.
        if( xy.x != this.lastPositionOfTouch.x )
        {
            float num = xy.x - this.lastPositionOfTouch.x;
            float num2 = CMHelper.returnUnitsFromPixelsInDepth( TouchCamera, num, 1f ) / Platformer.CurRetinaScale;
            GameObject sheetGameObject = DeskObject.Instance.Sheets.SheetGO( DeskObject.Instance.Sheets.FirstUnCollected() );
            GameObject sheetGameObject2 = DeskObject.Instance.Sheets.SheetGO( DeskObject.Instance.Sheets.LastUnCollected() );
            // Dragging is allowed only when the first and last uncollected sheets are at different
            // positions. Each direction stops once the leading sheet passes half a spacing beyond
            // world x 0, so the row cannot be pulled far past its end.
            if( Vector3.Distance( sheetGameObject.transform.position, sheetGameObject2.transform.position ) > 0f )
            {
                if( num2 > 0f )
                {
                    if( sheetGameObject.transform.position.x < this.DistanceBeetweenTwoSheets * 0.5f )
                    {
                        DeskObject.Instance.RootOfSheet.transform.Translate( new Vector3( num2, 0f, 0f ) );
                    }
                }
                else
                {
                    if( sheetGameObject2.transform.position.x > -this.DistanceBeetweenTwoSheets * 0.5f )
                    {
                        DeskObject.Instance.RootOfSheet.transform.Translate( new Vector3( num2, 0f, 0f ) );
                    }
                }
            }
        }
        // Updated even when nothing moved, so the next delta starts from this point.
        this.lastPositionOfTouch = xy;
    }

    public void Update()
    {
        // TouchCamera is looked up once, and only after AHint.instance exists.
        if( this.TouchCamera == null && AHint.instance != null )
        {
            this.TouchCamera = WindowsManager.GetCameraThatContainsObject( base.gameObject );
        }
    }
}
