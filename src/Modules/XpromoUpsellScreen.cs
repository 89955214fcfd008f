// ***********************************  XPROMO UPSELL SCREEN  *********************************** //

// Upsell screen: FreemiumManager and GlobalsBridge name the type and its delegate; nothing in the game creates one.

public class XpromoUpsellScreen : XpromoDemo
{
    public delegate void OnDestroyedDelegate();
}
