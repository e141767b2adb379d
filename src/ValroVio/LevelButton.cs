/*
 * Drives one level-select entry. It shows the level's title, medal requirements and earned medals,
 * collection status, locked or unlocked visuals and the unlock price, and it offers buying an
 * unlock or opening a preview. OnDisable hides every optional piece, so each OnEnable starts
 * hidden and RefreshButton turns on only the pieces that fit the current lock state. A refresh on
 * enable happens only once the store is initialized. Clicking the entry broadcasts its level id.
 */
using UnityEngine;
using System.Collections.Generic;
using Soomla;
using Soomla.Store;

namespace ValroVio
{
public class LevelButton : MonoBehaviour
{
    /// <summary>
    /// The key for every LevelManager lookup, the unlock item lookup, the preview and the selection
    /// event.
    /// </summary>
    public string levelId;
    public string youTubeVideoId;
    
    public UILabel title;
    
    public UISprite lockedSprite;
    public GameObject lockedObject;
    public UIButton buyUnlockButton;
    public UILabel buyUnlockLabel;
    
    public UIButton previewButton;
    
    /// <summary>
    /// Matched by index with the array from GetCollectablesFound.
    /// </summary>
    public GameObject[] collectionItems;
    public GameObject unlockEffect;
    
    // Stats
    public Transform collectablesRequiredRoot;
    public Transform masteryRoot;    
    public Transform collectionRoot;
    public Transform collectionOn;
    public Transform collectionOff;
    /// <summary>
    /// Indexed 0 to 2 as bronze, silver and gold; UpdateStats reads three entries directly whenever
    /// masteryRoot is set.
    /// </summary>
    public List<Transform> medalsMissing = new List<Transform>();
    public List<Transform> medalsEarned = new List<Transform>();
    public List<UILabel> medalLabels = new List<UILabel>();
    
    /// <summary>
    /// The handlers are added once and are not removed in OnDisable.
    /// </summary>
    void Start()
    {
        if ( buyUnlockButton != null )
        {
            EventDelegate.Add( buyUnlockButton.onClick, OnBuyUnlock );
        }
        if ( previewButton != null )
        {
            EventDelegate.Add( previewButton.onClick, OnPreview );
        }
    }
    
    /// <summary>
    /// These pieces come back only through UpdateState or the OnEnable override.
    /// </summary>
    void OnDisable()
    {
        if ( lockedSprite != null )
        {
            NGUITools.SetActive( lockedSprite.gameObject, false );
        }
        if ( lockedObject != null )
        {
            NGUITools.SetActive( lockedObject.gameObject, false );
        }
        if ( buyUnlockButton != null )
        {
            NGUITools.SetActive( buyUnlockButton.gameObject, false );
        }
        if ( previewButton != null )
        {
            NGUITools.SetActive( previewButton.gameObject, false );
        }
        if ( masteryRoot != null )
        {
            NGUITools.SetActive( masteryRoot.gameObject, false );
        }
        if ( collectionRoot != null )
        {
            NGUITools.SetActive( collectionRoot.gameObject, false );
        }
        if ( collectablesRequiredRoot != null )
        {
            NGUITools.SetActive( collectablesRequiredRoot.gameObject, false );
        }
    }
    
    void OnEnable()
    {
        // Without an initialized store nothing is refreshed here; RefreshButton is public, so it
        // can be called again later.
        if ( GameStore.storeControllerInitialized )
        {
            RefreshButton();
        }
        // This runs after the refresh, so on the first level it overrides UpdateState turning the
        // mastery display on.
        if ( LevelManager.Singleton != null && LevelManager.Singleton.IsOnFirstLevel && masteryRoot != null )
        {
            masteryRoot.gameObject.SetActive( false );
        }
    }
    
    public void RefreshButton()
    {
        UpdateUnlockPrice();
        UpdateStats();
        // UpdateState runs last, so its visibility choices are final.
        UpdateState();
    }
    
    void UpdateStats()
    {
        if ( LevelManager.Singleton == null )
        {
            return;
        }
        LevelDescription desc = LevelManager.Singleton.GetLevelDescription( levelId );
        if ( desc != null )
        {
            if ( title != null )
            {
                title.text = SmartLocalization.LanguageManager.Instance.GetTextValue( desc.displayName );
            }
            
            if ( masteryRoot != null )
            {
                medalLabels[0].text = desc.bronzeStarRequirement.ToString();
                medalLabels[1].text = desc.silverStarRequirement.ToString();
                medalLabels[2].text = desc.goldStarRequirement.ToString();
               
                LevelManager.LevelMastery earnedMastery = LevelManager.Singleton.GetMastery( levelId );
                for ( int m = 0; m < 3; ++m )
                {
                    // A medal counts as earned when its index is at or below the mastery value.
                    // For example, mastery cast to 1 shows bronze and silver as earned and gold as
                    // missing.
                    bool earned = m <= (int)earnedMastery;
                    medalsEarned[m].gameObject.SetActive( earned );
                    medalsMissing[m].gameObject.SetActive( !earned );
                }
            }
            if ( collectionRoot != null && collectionOn != null && collectionOff != null )
            {
                string collectables = LevelManager.Singleton.GetStatString( LevelManager.LevelMetric.Collectables, levelId );
                // The collection shows as complete only when the stat string's length equals the
                // level's collectableCount. For example, a count of 3 with a string of length 3
                // turns collectionOn on.
                if ( collectables.Length == desc.collectableCount )
                {
                    collectionOn.gameObject.SetActive( true );
                    collectionOff.gameObject.SetActive( false );
                }
                else
                {
                    collectionOn.gameObject.SetActive( false );
                    collectionOff.gameObject.SetActive( true );
                }
            }
            // This runs only for levels that need collectables; items past the end of the found
            // array are hidden.
            if ( collectionItems != null && desc.collectablesRequired > 0 )
            {
                bool[] collected = LevelManager.Singleton.GetCollectablesFound();
                for ( int i = 0; i < collectionItems.Length; ++i )
                {
                    collectionItems[i].SetActive( i < collected.Length && collected[i] );
                }
            }   
        }
    }
    
    void UpdateState()
    {
        if ( LevelManager.Singleton == null ) 
        {
            return;
        }
        LevelManager.LevelState lockState = LevelManager.Singleton.GetLockState( levelId );
        UIButton button = GetComponent<UIButton>();
        switch( lockState )
        {
            case LevelManager.LevelState.Locked:
                // With the collider disabled, a locked button stops receiving clicks.
                collider.enabled = false;
                if ( button != null ) 
                {
                    button.state = UIButtonColor.State.Disabled;
                }
                if ( lockedSprite != null ) 
                {
                    NGUITools.SetActive( lockedSprite.gameObject, true );
                }
                if ( lockedObject != null ) 
                {
                    NGUITools.SetActive( lockedObject.gameObject, true );
                }
                if ( collectablesRequiredRoot != null )
                {
                    NGUITools.SetActive( collectablesRequiredRoot.gameObject, true );
                }
                if ( previewButton != null )
                {
                    NGUITools.SetActive( previewButton.gameObject, true );
                }
                if ( masteryRoot != null )
                {
                    NGUITools.SetActive( masteryRoot.gameObject, false );
                }
                if ( collectionRoot != null )
                {
                    NGUITools.SetActive( collectionRoot.gameObject, false );
                }
                
                LevelDescription desc = LevelManager.Singleton.GetLevelDescription( levelId );
                if ( desc != null )
                {
                    string reqId = desc.requirementLevelId;
                    // The buy button shows only if the level needs no collectables and either has
                    // no requirement level or its requirement level is not locked. For example, a
                    // level whose requirement is still locked hides the button.
                    bool showUnlock = (reqId == string.Empty || LevelManager.Singleton.GetLockState( reqId ) != LevelManager.LevelState.Locked) && desc.collectablesRequired <= 0;
                    if ( buyUnlockButton != null )
                    {
                        NGUITools.SetActive( buyUnlockButton.gameObject, showUnlock );
                    }
                }

                break;
            // Completed, Unlocked and any other state are all handled as unlocked.
            case LevelManager.LevelState.Completed:
            case LevelManager.LevelState.Unlocked:
            default:
                collider.enabled = true;
                if ( button != null ) 
                {
                    button.state = UIButtonColor.State.Normal;
                }
                if ( lockedSprite != null ) 
                {
                    NGUITools.SetActive( lockedSprite.gameObject, false );
                }
                if ( lockedObject != null ) 
                {
                    NGUITools.SetActive( lockedObject.gameObject, false );
                }
                if ( buyUnlockButton != null )
                {
                    NGUITools.SetActive( buyUnlockButton.gameObject, false );
                }
                if ( previewButton != null )
                {
                    NGUITools.SetActive( previewButton.gameObject, false );
                }
                if ( masteryRoot != null )
                {
                    NGUITools.SetActive( masteryRoot.gameObject, true );
                }
                if ( collectionRoot != null )
                {
                    NGUITools.SetActive( collectionRoot.gameObject, true );
                }
                if ( collectablesRequiredRoot != null )
                {
                    NGUITools.SetActive( collectablesRequiredRoot.gameObject, false );
                }
                break;
        }
    }
    
    void UpdateUnlockPrice()
    {
        if ( LevelManager.Singleton == null )
        {
            return;
        }
        // If the unlock item is missing, the exception is logged and the label keeps its previous
        // text.
        try
        {
            int levelIndex = LevelManager.Singleton.GetLevelIndex( levelId );
            VirtualGood item = StorePackages.GetLevelUnlockItem( levelIndex );
            
            if ( item != null && buyUnlockLabel != null )
            {
                buyUnlockLabel.text = string.Format( "{0}", ((PurchaseWithVirtualItem)item.PurchaseType).Amount );
            }
        }
        catch ( VirtualItemNotFoundException ex )
        {
            Debug.Log( ex );
        }
    }
    
    void OnPreview()
    {
        LevelPreviewMenu.LevelId = levelId;
        ScreenManager.PushScreen("LevelPreviewMenu");
    }
    
    // buy key unlocks all levels in area not just our level
    void OnBuyUnlock()
    {
        // No refresh of this button follows a purchase here.
        if ( LevelManager.Singleton == null )
        {
            return;
        }
        
        int levelIndex = LevelManager.Singleton.GetLevelIndex( levelId );
        VirtualGood item = StorePackages.GetLevelUnlockItem( levelIndex );
        if ( item != null )
        {
            int balance = GameStore.Singleton.GetItemBalance( "currency_gem" );
            int price = ((PurchaseWithVirtualItem)item.PurchaseType).Amount;
            // If the balance is short, for example 40 gems against a price of 50, the
            // hard-currency purchase screen opens instead of buying.
            if ( balance < price )
            {
                ScreenManager.PushScreen( "PurchaseHardMenu" );
                return;
            }
            GameStore.Singleton.BuyItem( item.ItemId, "level-unlock" );
        }
    }

    void OnClick()
    {
        // This is the click on the entry itself, and it goes out through EventManager.
        EventManager.TriggerLevelSelected( levelId );
    }
}
} // namespace ValroVio
