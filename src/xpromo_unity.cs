//  XPromo 3.3.0 Unity3D Module ( Release )

using UnityEngine;


using System.Collections.Generic;
using System.Runtime.InteropServices;


// ******************************** STATIC FUNCTIONS ********************************
public class xpromo : MonoBehaviour
{
    //Core Functions
    [DllImport("xpromo_unity")]
    private static extern bool xpromoInitialize(string _ClientID, string _XpromoArchive, string _UpsellArchive);

    [DllImport("xpromo_unity")]
    private static extern void xpromoShutdown();

    [DllImport("xpromo_unity")]
    private static extern void xpromoSuspend();

    [DllImport("xpromo_unity")]
    private static extern void xpromoResume();

    //CP Messages
    [DllImport("xpromo_unity")]
    private static extern void xpromoReport(string _Str);

    [DllImport("xpromo_unity")]
    private static extern void xpromoTellAFriend();

    [DllImport("xpromo_unity")]
    private static extern void xpromoSignUp();

    //UI
    [DllImport("xpromo_unity")]
    private static extern int xpromoCreateMoreGamesUI();

    [DllImport("xpromo_unity")]
    private static extern int xpromoCreateLandingPageUI();

    [DllImport("xpromo_unity")]
    private static extern int xpromoCreateUpsellScreenUI(string _Path);

    [DllImport("xpromo_unity")]
    private static extern void xpromoRenderUI(int _UI);

    [DllImport("xpromo_unity")]
    private static extern int xpromoGetUIState(int _UI);

    [DllImport("xpromo_unity")]
    private static extern bool xpromoSetUIState(int _UI, int _State);

    [DllImport("xpromo_unity")]
    private static extern bool xpromoDestroyUI(int _UI);


    [DllImport("xpromo_unity")]
    private static extern void xpromoOnPointerPressed(int _UI, int _X, int _Y);

    [DllImport("xpromo_unity")]
    private static extern void xpromoOnPointerReleased(int _UI, int _X, int _Y);

    [DllImport("xpromo_unity")]
    private static extern void xpromoOnPointerMoved(int _UI, int _X, int _Y);


    [DllImport("xpromo_unity")]
    private static extern bool xpromoOnKeyPressed(int _UI, int _KeyCode);

    [DllImport("xpromo_unity")]
    private static extern bool xpromoOnKeyReleased(int _UI, int _KeyCode);


    //Graphics
    [DllImport("xpromo_unity")]
    private static extern void xpromoFillTextureData(System.IntPtr _Data);

    //Options
    [DllImport("xpromo_unity")]
    private static extern void xpromoAllowNPOT(bool _AllowNPOT);

    private static int m_NextID = 1;
    private static Dictionary<int, Texture2D> m_Textures = new Dictionary<int, Texture2D>();
    /// <summary>
    /// This texture is created by the static initializer, on first use of the class.
    /// </summary>
    private static Texture2D m_SolidTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);

    private static Rect m_DstRect = new Rect();
    private static Rect m_SrcRect = new Rect();
    private static Color32 m_Color = new Color32();
    private static bool m_FadeEnable = false;
    private static float m_FadeFactor = 1.0f;

    /// <summary>
    /// Computed once from Screen.height when the class is first used. Later resolution changes only
    /// take effect through SetScaleFactor.
    /// </summary>
    private static float m_ScaleFactor = GetDefaultScaleFactor();

    public delegate void UpsellButtonHandler(string _buttonID);
    public static event UpsellButtonHandler OnUpsellButtonPressed = null;

    /// <summary>
    /// Gets xpromo internal Unity scaling factor
    /// </summary>
    /// <returns>The scaling factor used by xpromo</returns>
    public static float GetScaleFactor()
    {
        return m_ScaleFactor;
    }

    /// <summary>
    /// Sets xpromo internal Unity scaling factor
    /// </summary>
    /// <param name="_ScaleFactor">Scaling factor</param>
    public static void SetScaleFactor(float _ScaleFactor)
    {
        m_ScaleFactor = _ScaleFactor;
    }

    /// <summary>
    /// Gets the screen width
    /// </summary>
    /// <returns>The screen width</returns>
    public static int GetScreenWidth()
    {
        return Screen.width;
    }

    /// <summary>
    /// Gets the screen height
    /// </summary>
    /// <returns>The screen height</returns>
    public static int GetScreenHeight()
    {
        return Screen.height;
    }

    /// <summary>
    /// Initializes the xpromo module. Must be called first to use all other functions
    /// </summary>
    /// <param name="_ClientID">Client ID for Xpromo Contenders API</param>
    /// <param name="_XpromoArchive">Path to xpromo.zip, if empty default packages will be used</param>
    /// <param name="_UpsellArchive">Path to upsell.zip, if empty Upsell Screens will be disabled</param>
    /// <returns>true on success, false otherwise</returns>
    public static bool Initialize(string _ClientID, string _XpromoArchive, string _UpsellArchive)
    {
        // The solid texture is filled white and uploaded before the native module starts, because
        // DrawImage tints it for image 0.
        m_SolidTexture.SetPixel(0, 0, Color.white);
        m_SolidTexture.Apply();
        return xpromoInitialize(_ClientID, _XpromoArchive, _UpsellArchive);
    }

    /// <summary>
    /// Shuts down the xpromo module
    /// </summary>
    public static void Shutdown()
    {
        xpromoShutdown();
    }

    /// <summary>
    /// Suspends xpromo module
    /// </summary>
    public static void Suspend()
    {
        xpromoSuspend();
    }

    /// <summary>
    /// Resumes xpromo module
    /// </summary>
    public static void Resume()
    {
        xpromoResume();
    }

    /// <summary>
    /// Reports message to xpromo
    /// </summary>
    /// <param name="_Str">Message to report</param>
    public static void Report(string _Str)
    {
        xpromoReport(_Str);
    }

    /// <summary>
    /// Invokes the TAF screen
    /// </summary>
    public static void TellAFriend()
    {
        xpromoTellAFriend();
    }

    /// <summary>
    /// Invokes the signup screen
    /// </summary>
    public static void SignUp()
    {
        xpromoSignUp();
    }

    /// <summary>
    /// Creates MoreGames screen
    /// </summary>
    /// <returns>MoreGames UI ID</returns>
    public static int CreateMoreGamesUI()
    {
        return xpromoCreateMoreGamesUI();
    }

    /// <summary>
    /// Creates Interstitial Landing Page
    /// </summary>
    /// <returns>Interstitial UI ID</returns>
    public static int CreateLandingPageUI()
    {
        return xpromoCreateLandingPageUI();
    }

    /// <summary>
    /// Creates Upsell Screen
    /// </summary>
    /// <param name="_Path">Path to the xml script that defines a screen</param>
    /// <returns>Upsell Screen UI ID</returns>
    public static int CreateUpsellScreenUI(string _Path)
    {
        return xpromoCreateUpsellScreenUI(_Path);
    }

    /// <summary>
    /// Renders UI
    /// </summary>
    /// <param name="_UI">UI ID</param>
    public static void RenderUI(int _UI)
    {
        xpromoRenderUI(_UI);
    }

    /// <summary>
    /// Destroys UI
    /// </summary>
    /// <param name="_UI">UI ID</param>
    public static void DestroyUI(int _UI)
    {
        xpromoDestroyUI(_UI);
    }

    /// <summary>
    /// Gets the current state of the UI
    /// </summary>
    /// <param name="_UI">UI ID</param>
    /// <returns>UI state: Minimized, either Indeterminate or Maximized</returns>
    public static STATE GetUIState(int _UI)
    {
        // The native int is cast directly, so values other than 0, 50 and 100 produce unnamed
        // STATE values.
        return (STATE)xpromoGetUIState(_UI);
    }

    /// <summary>
    /// Sets the current state of the UI
    /// </summary>
    /// <param name="_UI">UI ID</param>
    /// <param name="_State">UI state: Minimized, either Indeterminate or Maximized</param>
    /// <returns>true on success, false otherwise</returns>
    public static bool SetUIState(int _UI, STATE _State)
    {
        return xpromoSetUIState(_UI, (int)_State);
    }

    public static void OnButtonPressed(string _ID)
    {
        // Nothing happens when no handler is subscribed.
        if (OnUpsellButtonPressed != null)
        {
            OnUpsellButtonPressed(_ID);
        }
    }

    /// <summary>
    /// Notifies xpromo that user pressed pointer (e.g. mouse)
    /// </summary>
    /// <param name="_UI">UI ID</param>
    /// <param name="_X">Pointer X position</param>
    /// <param name="_Y">Pointer Y position</param>
    public static void OnPointerPressed(int _UI, int _X, int _Y)
    {
        xpromoOnPointerPressed(_UI, _X, _Y);
    }

    /// <summary>
    /// Notifies xpromo that user released pointer
    /// </summary>
    /// <param name="_UI">UI ID</param>
    /// <param name="_X">Pointer X position</param>
    /// <param name="_Y">Pointer Y position</param>
    public static void OnPointerReleased(int _UI, int _X, int _Y)
    {
        xpromoOnPointerReleased(_UI, _X, _Y);
    }

    /// <summary>
    /// Notifies xpromo that user moved the pointer
    /// </summary>
    /// <param name="_UI">UI ID</param>
    /// <param name="_X">Pointer X position</param>
    /// <param name="_Y">Pointer Y position</param>
    public static void OnPointerMoved(int _UI, int _X, int _Y)
    {
        xpromoOnPointerMoved(_UI, _X, _Y);
    }

    /// <summary>
    /// Notifies xpromo that user pressed keyboard key
    /// </summary>
    /// <param name="_UI">UI ID</param>
    /// <param name="_KeyCode">Key Code</param>
    /// <returns></returns>
    public static bool OnKeyPressed(int _UI, int _KeyCode)
    {
        return xpromoOnKeyPressed(_UI, _KeyCode);
    }

    /// <summary>
    /// Notifies xpromo that user released keyboard key
    /// </summary>
    /// <param name="_UI">UI ID</param>
    /// <param name="_KeyCode">Key Code</param>
    public static bool OnKeyReleased(int _UI, int _KeyCode)
    {
        return xpromoOnKeyReleased(_UI, _KeyCode);
    }

    /// <summary>
    /// Creates image for internal 2d rendering in xpromo
    /// </summary>
    /// <param name="_Width">Width of the image</param>
    /// <param name="_Height">Height of the image</param>
    /// <returns></returns>
    public static int CreateImage(int _Width, int _Height)
    {
        Texture2D Tex = new Texture2D(_Width, _Height, TextureFormat.ARGB32, false);
        Color32[] Col = Tex.GetPixels32();
        // The pixel array is pinned so the native side can write into it at a fixed address. The
        // handle is freed only after the pixels have been copied back and uploaded.
        GCHandle Data = GCHandle.Alloc(Col, GCHandleType.Pinned);
        xpromoFillTextureData(Data.AddrOfPinnedObject());
        Tex.SetPixels32(Col);
        Tex.Apply();
        Data.Free();

        // IDs start at 1 and only grow. This keeps 0 free for the solid fill in DrawImage and
        // means IDs are never reused.
        m_Textures.Add(m_NextID, Tex);
        return m_NextID++;
    }

    /// <summary>
    /// Destroys image
    /// </summary>
    /// <param name="_Image"></param>
    public static void DestroyImage(int _Image)
    {
        // The dictionary indexer throws KeyNotFoundException for an unknown or already destroyed
        // ID. The texture is shrunk to 0x0 before it is dropped from the table.
        Texture2D Tex = m_Textures[_Image];
        Tex.Resize(0, 0, TextureFormat.ARGB32, false);
        m_Textures.Remove(_Image);
    }

    /// <summary>
    /// Draws image
    /// </summary>
    /// <param name="_Image">Image ID to draw</param>
    /// <param name="_ScaleX">Scale factor along X axis</param>
    /// <param name="_ScaleY">Scale factor along Y axis</param>
    /// <param name="_TransX">Translation factor along X axis</param>
    /// <param name="_TransY">Translation factor along Y axis</param>
    /// <param name="_SrcX">Source X (window) coordinate</param>
    /// <param name="_SrcY">Source Y (window) coordinate</param>
    /// <param name="_Width">Window Width</param>
    /// <param name="_Height">Window Height</param>
    /// <param name="_Color">Color and alpha</param>
    public static void DrawImage(int _Image, float _ScaleX, float _ScaleY, float _TransX, float _TransY, int _SrcX, int _SrcY, int _Width, int _Height, uint _Color)
    {
        // Every draw overwrites GUI.matrix and GUI.color, replacing whatever earlier GUI code set.
        GUI.matrix = Matrix4x4.TRS(new Vector3(_TransX, _TransY, 0.0f), Quaternion.identity, new Vector3(_ScaleX, _ScaleY, 1.0f));

        // _Color is packed as ARGB, one byte per channel from the high byte down. For example,
        // 0x80FF0000 gives a=128, r=255, g=0, b=0.
        m_Color.a = (byte)(_Color >> 24);
        m_Color.r = (byte)(_Color >> 16);
        m_Color.g = (byte)(_Color >> 8);
        m_Color.b = (byte)(_Color);

        if (m_FadeEnable)
        {
            // Fading scales only red, green and blue toward black; alpha is kept.
            m_Color.r = (byte)(m_Color.r * m_FadeFactor);
            m_Color.g = (byte)(m_Color.g * m_FadeFactor);
            m_Color.b = (byte)(m_Color.b * m_FadeFactor);
        }

        GUI.color = m_Color;

        m_DstRect.Set(0, 0, _Width, _Height);

        // Image 0 means no texture. The area is filled with the 1x1 white texture tinted by
        // GUI.color.
        if (_Image != 0)
        {
            Texture2D Tex = m_Textures[_Image];
            float TexWidth = Tex.width;
            float TexHeight = Tex.height;

            // The source rect starts at the bottom edge of the requested area and has a negative
            // height, which flips the image vertically. For a 256x256 texture with SrcY 0 and
            // Height 64, y starts at 0.25 with height -0.25.
            m_SrcRect.Set(_SrcX / TexWidth, (_SrcY + _Height) / TexHeight,
                          _Width / TexWidth, -_Height / TexHeight);

            GUI.DrawTextureWithTexCoords(m_DstRect, Tex, m_SrcRect);
        }
        else
        {
            m_SrcRect.Set(0, 0, 1, 1);
            GUI.DrawTextureWithTexCoords(m_DstRect, m_SolidTexture, m_SrcRect);
        }
    }

    /// <summary>
    /// Enables fading
    /// </summary>
    /// <param name="_Fade">Fade factor (in 0..1 range)</param>
    public static void EnableFade(float _Fade)
    {
        // The factor stays in effect for every DrawImage call until DisableFade runs.
        m_FadeFactor = _Fade;
        m_FadeEnable = true;
    }

    /// <summary>
    /// Disables fading
    /// </summary>
    public static void DisableFade()
    {
        m_FadeEnable = false;
        m_FadeFactor = 1.0f;
    }

    /// <summary>
    /// Allows to use images with non-power of two size
    /// </summary>
    /// <param name="_AllowNPOT">Allow or disable non-power of two size images</param>
    public static void AllowNPOT(bool _AllowNPOT)
    {
        xpromoAllowNPOT(_AllowNPOT);
    }

    private static float GetDefaultScaleFactor()
    {
        // The bounds are strict. A height of 800 gives 2.0, 801 gives 3.0, and 320 or less gives
        // 1.0.
        if (Screen.height > 1200)
        {
            return 4.0f;    // 2400
        }
        else if (Screen.height > 800)
        {
            return 3.0f;    // 1600
        }
        else if (Screen.height > 600)
        {
            return 2.0f;    // 960
        }
        else if (Screen.height > 320)
        {
            return 1.5f;
        }
        else
        {
            return 1.0f;
        }
    }

    /// <summary>
    /// These values cross the native boundary as plain ints, so they must keep their numbers.
    /// </summary>
    public enum STATE
    {
        Minimized = 0,
        Indeterminate = 50,
        Maximized = 100
    };
}
