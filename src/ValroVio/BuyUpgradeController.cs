using UnityEngine;

using Soomla;
using Soomla.Store;

namespace ValroVio
{
    /// The BuyUpgradeController (for objects that use upgrades, like Cannon & MiniBaby) consists of
    ///  • buyButton for the user to upgrade
    ///  • the powerup enum for the upgrade the user can buy
    ///  • A reference to a union of maximized children that only show when all upgrades are completed
	public class BuyUpgradeController : MonoBehaviour
    {
        
        // Other members
        public UIButton buyButton;
        public UISlider progress;
        public UILabel priceLabel;

        public Powerup.PowerupType type;
        public Transform maximized;

        public Transform canAffordBg;

        public Transform upgradeEffect;

        private int level = 0;
        private bool isShown = false;

        // Set our initial state and register our buy and upgrade delegates
        void Start () {

            // Subscribed to static store events here and removed in OnDestroy; these pairs must
            // stay matched or the events keep a reference to a destroyed object.
            StoreEvents.OnItemPurchased += onItemPurchased;
            StoreEvents.OnCurrencyBalanceChanged += onCurrencyBalanceChanged;

            EventDelegate.Add(buyButton.onClick, OnBuy);

            ShowButton(true);
        }

        public void OnDestroy() {
            StoreEvents.OnItemPurchased -= onItemPurchased;
            StoreEvents.OnCurrencyBalanceChanged -= onCurrencyBalanceChanged;
        }

        void OnEnable()
        {
            // Refreshes on enable only after ShowButton(true), so a hidden controller does no
            // work.
            if(isShown)
            {
                UpdateUpgradeLevel();
            }
        }

        // Primary method to show upgrades
        public void ShowButton(bool show)
        {
            // isShown gates refreshes from OnEnable and balance changes.
            isShown = show;
            buyButton.gameObject.SetActive(show);
            // maximized is shown and hidden together with the buy button.
            maximized.gameObject.SetActive(show);

            if(show == true)
            {
                UpdateUpgradeLevel();
            }
        }
    	
        private void UpdateUpgradeLevel()
        {
            // The level is the number of this boost's upgrades owned, in order.
            VirtualGood[] upgrades = StorePackages.GetUpgrades(type);
            level = 0;
            while(level < upgrades.Length && GameStore.Singleton.GetItemBalance(upgrades[level].ItemId) > 0)
            {
                level++;
            }
            progress.value = (float)level / upgrades.Length;

            bool isMaximized = level >= upgrades.Length;
            buyButton.gameObject.SetActive(!isMaximized);
            maximized.gameObject.SetActive(isMaximized);
            if(!isMaximized)
            {
                priceLabel.text = ((PurchaseWithVirtualItem)upgrades[level].PurchaseType).Amount.ToString();
                canAffordBg.gameObject.SetActive(CanAffordUpgrade());
            }
        }

        private void OnBuy() {
            if(CanAffordUpgrade())
            {
                GameStore.Singleton.BuyItem(NextUpgrade().ItemId, "upgrade");
            }
        }

        // Listen for any store events related to Purchasable Item changes
        private void onItemPurchased(Soomla.Store.PurchasableVirtualItem pvi, string payload)
        {
            VirtualGood next = NextUpgrade();
            if(next != null && pvi.ItemId == next.ItemId)
            {
                UpdateUpgradeLevel();
                EventManager.TriggerBoostUpgraded(type, level);
            }
        }

        // Same but for currency balance changes
        private void onCurrencyBalanceChanged(Soomla.Store.VirtualCurrency virtualCurrency, int balance, int amountAdded)
        {
            // Balance changes while hidden are ignored; the next ShowButton(true) or OnEnable
            // refreshes instead.
            if(isShown)
            {
                UpdateUpgradeLevel();
            }
        }

        private bool CanAffordUpgrade()
        {
            VirtualGood next = NextUpgrade();
            return next != null && GameStore.Singleton.CanAffordItem(next.ItemId);
        }

        // The upgrade the buy button sells: the first one not owned, or null once maximized.
        private VirtualGood NextUpgrade()
        {
            VirtualGood[] upgrades = StorePackages.GetUpgrades(type);
            return level < upgrades.Length ? upgrades[level] : null;
        }
    }
}
