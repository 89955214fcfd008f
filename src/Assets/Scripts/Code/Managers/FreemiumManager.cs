using UnityEngine;
using System;

/// <summary>
/// Freemium manager gives access to different types of xpromo messages and upsell window
/// </summary>
public class FreemiumManager : GlobalManager
{
    protected XpromoUpsellScreen upsellScreen;
    protected XpromoMoreGames moreGamesButton;
    protected GUISkin buttonSkin;

    // Заголовки кнопок на диалоге с оцениванием игрушки
    protected string[] rateButtons = { "Later", "Rate" };
    protected bool isPurchased;
    protected string  pID = "YOUR_PRODUCT_ID";
    protected string UDID = string.Empty; 
    protected string BUNDLE_ID = string.Empty; 
    protected string ASIN = "YOUR_ASIN"; 

    // какой-то хэндлер начал инициализацию работы с андроид-маркетом
    static public bool IsWaitingForPurchase = false;

    public delegate void OnGameWasPurchasedDelegate(bool result);
    
    // вызывается при успешной покупке игры
    public event OnGameWasPurchasedDelegate OnGameWasPurchased;

    /// <summary>
    /// Runs once; later calls return true without repeating the setup, so Apsalar is added only
    /// once.
    /// </summary>
    public override bool Init()
    {
        if (initialized)
        {
            return true;
        }
        // Index 0 is the Later title and index 1 the Rate title, matching the array's order.
        rateButtons[0] = LocalizationStringMounter.GetRightName("G_RateLaterButton");
        rateButtons[1] = LocalizationStringMounter.GetRightName("G_RateRateButton"); 
        

        UDID = AndroidNativeAPI.getUDID();
        BUNDLE_ID = AndroidNativeAPI.getBundleID();
        gameObject.AddComponent<Apsalar>();
        Apsalar.SendEvent("Start");
        isPurchased = GetPurchase();


        return base.Init();
    }
    //RATE IT BEGIN
    public void ShowRateMeDialog()
    {
        // After Later is pressed, the dialog is suppressed for that location. Levels without a
        // location index never suppress it.
        if (IsLaterPressed() == true)
        {
            return;
        }
        StrategyVampiresWindowsMgrType.ShowWindowFromPrefab("RateItDialog", "Prefabs/Interface/RateItDialog");
    }

    public void OnRateButtonClicked()
    {
        var link = "https://play.google.com/store/apps/details?id=" + BUNDLE_ID;
        Application.OpenURL(link);
        XpromoDemo.Log("sys('" + link + "')");
        GlobalsBridge.Instance.Settings.wasRated = true;
    }

    public void OnLaterButtonClicked()
    {
        SetLaterPressed(true);
    }

    /// <summary>
    /// Maps the lowercased current level name to an index into rateItDialogLaterPressed, so that
    /// array needs at least four entries. Any other name gives -1, which callers treat as having no
    /// stored flag.
    /// </summary>
    int LocationID()
    {
        string locName = GlobalsBridge.Instance.LevelsManager.CurLevel.GetName();
        
        // compare with Levels names probably from settings
        switch (locName.ToLower())
        {
            case "cemetery":
                return 0;
            case "centerstreet":
                return 1;
            case "thelake":
                return 2;
            case "lawrencehouse":
                return 3;

            default:
                return -1;
        }
    }

    bool IsLaterPressed()
    {
        int locationID = LocationID();
        
        if (locationID == -1)
        {
            return false;
        }

        return GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.rateItDialogLaterPressed[locationID];
    }

    void SetLaterPressed(bool pressed)
    {
        int locationID = LocationID();

        if (locationID == -1)
        {
            return;
        }

        GlobalsBridge.Instance.PlayersManager.Players.CurrentPlayer.save.rateItDialogLaterPressed[locationID] = pressed;
    }
    //RATE ME END
    
    //PURCHASE BEGIN
    // Вызывается один раз, когда необходимо начать все время крутить уведомления о upsell и more
    public void ShowUpsellScreen(XpromoUpsellScreen.OnDestroyedDelegate OnUpsellDestroyed)
    {
    }

    #region realisation

    // пользователь нажал на кнопку "Купить за 4 бакса"
    public void Purchase()
    {
    }

    void RaiseOnGameWasPurchased(bool result)
    {
        // Cleared before the handlers run, so a handler may start another purchase.
        IsWaitingForPurchase = false;

        if (OnGameWasPurchased != null)
        {
            OnGameWasPurchased(result);
        }
    }

    // Пользователь купил игру - восстановить, сохранить и пригласить заходить снова
    public void RestorePurchase()
    {
            IsWaitingForPurchase = true;
            #endregion
    }

    // сохранить покупку
    void SavePurchase()
    {
        isPurchased = true;
    }

    // получить покупку
    bool GetPurchase()
    {
        return true;
    }

    public bool IsPurchased()
    {
        bool result = GetPurchase();

        return result;
    }
}
