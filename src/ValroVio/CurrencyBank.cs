/*
 * Shows one store currency balance on a label and opens that currency's purchase screen from a
 * button. When the store reports a balance change for this currency, the label counts from the
 * shown value to the new balance, one unit per tick, and the label jiggles when the count
 * finishes.
 */
using UnityEngine;
using Soomla.Store;

namespace ValroVio
{
public class CurrencyBank : MonoBehaviour
{
    public enum CurrencyType { HardCurrency, SoftCurrency }
    
    public CurrencyType currency;
    public UIButton buyCurrencyButton;
    public UILabel currencyLabel;
    
    /// <summary>
    /// current is the value shown on the label; target is the balance the count moves toward.
    /// </summary>
    int current;
    int target;
    
    public bool initializeAtStart = true;
    public float countDelay = 0.5f;
    public float countRate = 0.01f;
    
    string CurrencyId
    {
        get
        {
            switch ( currency )
            {
                case CurrencyType.HardCurrency:
                    return "currency_gem";
                case CurrencyType.SoftCurrency:
                    return "currency_star";
            }
            // Any other enum value maps to no item id.
            return null;
        }
    }

    void Start()
    {
        EventDelegate.Add( buyCurrencyButton.onClick, OnBuyCurrency );
        // This handler is removed again in OnDestroy.
        StoreEvents.OnCurrencyBalanceChanged += onCurrencyBalanceChanged;
        if ( initializeAtStart )
        {
            current = GameStore.Singleton.GetItemBalance( CurrencyId );
            currencyLabel.text = current.ToString();
        }
    }
    
    void OnDestroy()
    {
        StoreEvents.OnCurrencyBalanceChanged -= onCurrencyBalanceChanged;
    }
    
    /**
     * Manually sets a value without the counting effect.
     */
    public void SetValue( int value )
    {
        // This does not cancel a running count, so the next CountCurrency tick moves on toward
        // target from this value.
        current = value;
        currencyLabel.text = value.ToString();
    }
    
    void OnBuyCurrency()
    {
        switch( currency )
        {
            case CurrencyType.HardCurrency:
                ScreenManager.PushScreen( "PurchaseHardMenu" );
                break;
            case CurrencyType.SoftCurrency:
                ScreenManager.PushScreen( "PurchaseSoftMenu" );
                break;
        }
    }

    void onCurrencyBalanceChanged( VirtualCurrency virtualCurrency, int balance, int amountAdded )
    {
        if ( virtualCurrency.ItemId == CurrencyId )
        {
            target = GameStore.Singleton.GetItemBalance( CurrencyId );
            // A running count is cancelled first so that repeated changes never run two loops;
            // each change restarts counting after countDelay.
            CancelInvoke( "CountCurrency" );
            InvokeRepeating( "CountCurrency", countDelay, countRate );
        }
    }
    
    void CountCurrency()
    {
        if ( current == target )
        {
            JiggleItem jiggleable = currencyLabel.GetComponent<JiggleItem>();
            if ( jiggleable != null )
            {
                jiggleable.Jiggle();
            }
            CancelInvoke( "CountCurrency" );
            return;
        }
        // The count moves one unit per tick. For example, with current 10 and target 13 it takes
        // three ticks, and the fourth tick finds them equal, jiggles the label and stops.
        float sign = Mathf.Sign( target - current );
        current += (int)sign;
        currencyLabel.text = current.ToString();
    }
}
} // namespace ValroVio
