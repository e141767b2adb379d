/*
 * Runs the screen shown before a level: the player picks a boost, browses hat bundles in a scroll
 * list, buys or equips them, then presses Play. Start wires the buttons and store events, reads a
 * saved flag to decide whether to run a first-time tutorial, and fills the accessory list. Each
 * selection goes through SetCurrentAccessoryBundle, which equips an owned bundle and otherwise
 * shows a price or the starter-pack button. The tutorial moves from the boost step to the hat step
 * (only if IsFirstHatPurchase holds) and then to the play step; OnPlay saves the flag and starts a
 * spiral fade that ends in loading the last selected level.
 */
using UnityEngine;
using System.Collections;

namespace ValroVio {
	/// <summary>
	/// Start fetches this component with GetComponent and subscribes to its swipe events, so the
	/// attribute keeps it present on the object.
	/// </summary>
	[RequireComponent(typeof(SwipeDetector))]
	public class PreGameMenu : ScreenController 
	{
		public UIButton playButton;
		public UIButton shieldButton;
		public UIButton magnetButton;
		public UIButton slowMotionButton;
		public UIButton shieldInfoButton;
		public UIButton magnetInfoButton;
		public UIButton slowMotionInfoButton;
		public UIButton hatBoostInfoButton;

		public UISprite infoPanel;
		public UILabel infoTitle;
		public UILabel infoDescription;
		public UISprite hatInfoPanel;

		public RotatableObject heroPreview;

		SwipeDetector swipeDetector;


		public ScrollList accessoryList;
		public UILabel hatBonusLabel;
		public UISprite hatBonusBoost;
		public GameObject hatBonusComponent;
		public UIButton buyHatButton;
		public GameObject lockedHat;
		public Transform hatPurchaseEffect;
		public UIButton starterPackButton;

		public GameObject boostTutorial;
		public GameObject hatTutorial;
		public GameObject playTutorial;

		/// <summary>
		/// Only Start sets this. It is true when a LevelManager exists and the saved flag is
		/// missing or zero. While it is true, magnet and slow-motion taps are ignored.
		/// </summary>
		bool isTutorial = false;
		/// <summary>
		/// OnPlay writes 1 under this PlayerPrefs key, and Start treats any value above 0 as a
		/// completed tutorial.
		/// </summary>
		string tutorialFlag = "CompletedBoostTutorial";

		/// <summary>
		/// Local z distance used by OnSelection. The old item moves by +ZoomOffset and the new one
		/// by -ZoomOffset; with the default, a new item at z 0 goes to z -200.
		/// </summary>
		public float ZoomOffset = 200.0f;

		void Awake() {
			PathologicalGames.PoolManager.Pools.Create("gear");
		}
		
		public override void Start ()
		{
			screenName = "PreGameMenu";
			base.Start();
			swipeDetector = GetComponent<SwipeDetector>();
			swipeDetector.OnSwipeProgress += OnSwipeMove;

			EventManager.OnCompletedEndFade += OnCompletedEndFade;

			EventDelegate.Add (playButton.onClick, OnPlay);
			EventDelegate.Add (shieldButton.onClick, OnShield);
			EventDelegate.Add (magnetButton.onClick, OnMagnet);
			EventDelegate.Add (slowMotionButton.onClick, OnSlowMotion);
			EventDelegate.Add (shieldInfoButton.onClick, OnShieldInfo);
			EventDelegate.Add (magnetInfoButton.onClick, OnMagnetInfo);
			EventDelegate.Add (slowMotionInfoButton.onClick, OnSlowMotionInfo);
			EventDelegate.Add (hatBoostInfoButton.onClick, OnHatBoostInfo);

			// Both info panels start fully transparent, and ShowPanel fades them in when asked.
			TweenAlpha.Begin (infoPanel.gameObject, 0, 0);
			TweenAlpha.Begin (hatInfoPanel.gameObject, 0, 0);

			if (LevelManager.Singleton != null) {
				// PlayerPrefs.GetInt returns 0 for a missing key, so a first launch starts the
				// tutorial. Without a LevelManager the tutorial never runs.
				bool completedBoostTutorial = (PlayerPrefs.GetInt(tutorialFlag) > 0);
				isTutorial = !completedBoostTutorial;
			}

			if (isTutorial) {
				StartBoostTutorial();
			}
			else {
				// Outside the tutorial the stored boost is restored, or Shield if there is no
				// GameManager. During the tutorial the boost is set by the Shield tap instead.
				SetBoost(GameManager.Singleton != null ? GameManager.Singleton.Boost : Powerup.PowerupType.Shield);
			}

			EventDelegate.Add (buyHatButton.onClick, OnBuyAccessoryBundle);
			EventDelegate.Add(starterPackButton.onClick, OnStarterPack);

			Soomla.Store.StoreEvents.OnGoodBalanceChanged += OnGoodBalanceChanged;

			// Both buttons start hidden. This must come before PopulateAccessories, whose call to
			// SetCurrentAccessoryBundle turns back on whichever button fits the shown bundle.
			buyHatButton.gameObject.SetActive(false);
			starterPackButton.gameObject.SetActive(false);

			accessoryList.OnSelection = OnSelection;

			PopulateAccessories();
		}

		public override void OnDestroy()
		{
			EventManager.OnCompletedEndFade -= OnCompletedEndFade;
			Soomla.Store.StoreEvents.OnGoodBalanceChanged -= OnGoodBalanceChanged;
			base.OnDestroy();			
		}

		void OnEnable()
		{
			// StopCoroutine by name only works because ShowInfo and OnHatBoostInfo start these
			// coroutines by string name. Setting alpha to 0 right away means a re-enabled screen
			// shows no panel left mid-fade.
			StopCoroutine("ShowInfoPanel");
			TweenAlpha.Begin (infoPanel.gameObject, 0, 0);

			StopCoroutine("ShowHatInfoPanel");
			TweenAlpha.Begin (hatInfoPanel.gameObject, 0, 0);
		}

		void OnSwipeMove(Vector3 frameDelta) {
			// The swipe's horizontal frame delta turns the preview about the up axis with the sign
			// reversed; for example, x = 12 adds -12 degrees around y.
			heroPreview.AddDegrees(-Vector3.up * frameDelta.x);
		}
		
		void OnPlay() {
			// Playing marks the tutorial as done, whether or not it ran.
			PlayerPrefs.SetInt(tutorialFlag, 1);

			// Analytics
			TrackSelectedBoost ();

			playTutorial.SetActive(false);

			// Disabling the button stops a second tap from starting another fade.
			playButton.enabled = false;
			EventManager.TriggerBeginEndFade("spiral");
		}

		void TrackSelectedBoost ()
		{
			if(GameManager.Singleton != null && AnalyticsManager.Singleton != null) {
				AnalyticsManager.Singleton.LogEvent ("boost", "selected", GameManager.Singleton.Boost.ToString (), 1);
			}
		}
		
		/// <summary>
		/// The level load waits for the spiral fade begun in OnPlay.
		/// </summary>
		void OnCompletedEndFade() {
			if(LevelManager.Singleton != null) {
				LevelManager.Singleton.LoadLevel(LevelManager.Singleton.LastSelectedLevel, false);
			}
		}
		
		/// <summary>
		/// Shield is the only boost that works during the tutorial. Picking it moves the tutorial
		/// from the boost step to the hat step; outside the tutorial EndBoostTutorial does nothing.
		/// </summary>
		void OnShield() {
			BoostSelected(shieldButton, Powerup.PowerupType.Shield);
			EndBoostTutorial();
		}
		
		void OnMagnet() {
			if(isTutorial) {
				return;
			}
			BoostSelected(magnetButton, Powerup.PowerupType.Magnet);
		}
		
		void OnSlowMotion() {
			if(isTutorial) {
				return;
			}
			BoostSelected(slowMotionButton, Powerup.PowerupType.Slow);
		}

		void StartBoostTutorial()
		{
			boostTutorial.SetActive(true);
			
			// With magnet and slow motion disabled and Play and the info buttons hidden, tapping
			// Shield is the only way forward.
			magnetButton.enabled = false;
			slowMotionButton.enabled = false;
			
			playButton.gameObject.SetActive(false);
			shieldInfoButton.gameObject.SetActive(false);
			magnetInfoButton.gameObject.SetActive(false);
			slowMotionInfoButton.gameObject.SetActive(false);
		}
		
		void EndBoostTutorial()
		{
			if(isTutorial) {
				boostTutorial.SetActive(false);
				StartHatTutorial();
			}
		}

		void StartHatTutorial()
		{
			// The hat step appears only when IsFirstHatPurchase holds; otherwise the tutorial goes
			// straight to the play step.
			if(IsFirstHatPurchase()) {
				hatTutorial.SetActive(true);
			}
			else {
				StartPlayTutorial();
			}
		}
		
		void EndHatTutorial()
		{
			if(isTutorial) {
				hatTutorial.SetActive(false);
				StartPlayTutorial();
			}
		}

		/// <summary>
		/// Returns false if either manager is missing, or as soon as any bundle counts as owned (it
		/// has no hat store good, or its balance is positive). Otherwise it returns true only if at
		/// least one unowned bundle is affordable. Example: A unowned and affordable and B unowned
		/// gives true; if B were owned, the result is false whatever A is.
		/// </summary>
		bool IsFirstHatPurchase()
		{
			if(AccessoriesManager.Singleton == null) {
				return false;
			}

			if(GameStore.Singleton == null) {
				return false;
			}

			int ownedCount = 0;
			bool canAfford = false;

			for(int i = 0; i < AccessoriesManager.Singleton.BundleCount; ++i)
			{
				AccessoryBundle bundle = AccessoriesManager.Singleton.GetAccessoryBundle(i);
				if(bundle != null) {
					Soomla.Store.VirtualGood vg = StorePackages.GetHat(bundle.storeId);
					if(vg == null || GameStore.Singleton.GetItemBalance(bundle.storeId) > 0) {
						++ownedCount;
						
						if(ownedCount >= 1) {
							return false;
						}
					}
					else if(GameStore.Singleton.CanAffordItem(bundle.storeId)) {
						canAfford = true;
					}
				}
			}

			return canAfford;
		}
		
		void StartPlayTutorial()
		{
			playButton.gameObject.SetActive(true);
			playTutorial.SetActive(true);
		}

		/// <summary>
		/// Each boost info panel is placed 0.25 world units to the right of its button.
		/// </summary>
		void OnShieldInfo() { ShowInfo(shieldInfoButton.transform.position + 0.25f * Vector3.right, Powerup.PowerupType.Shield); }
		void OnMagnetInfo() { ShowInfo(magnetInfoButton.transform.position + 0.25f * Vector3.right, Powerup.PowerupType.Magnet); }
		void OnSlowMotionInfo() { ShowInfo(slowMotionInfoButton.transform.position + 0.25f * Vector3.right, Powerup.PowerupType.Slow); }
		
		void ShowInfo(Vector3 pos, Powerup.PowerupType type) { 
			// Stopping the running show first means a repeat tap shows the new text for the full
			// cycle.
			StopCoroutine("ShowInfoPanel");

			string title = "";
			string description = "";
			// Boost types not listed below fall back to the shield keys.
			switch(type) {
			case Powerup.PowerupType.Boots:
				title = "JumpLabel";
				description = "JumpDescription";
				break;
			case Powerup.PowerupType.Slow:
				title = "SlowMotionLabel";
				description = "SlowMotionDescription";
				break;
			case Powerup.PowerupType.Magnet:
				title = "MagnetLabel";
				description = "MagnetDescription";
				break;
			case Powerup.PowerupType.Shield:
			default:
				title = "ShieldLabel";
				description = "ShieldDescription";
				break;
			}
			
			infoTitle.text = SmartLocalization.LanguageManager.Instance.GetTextValue(title);
			infoDescription.text = SmartLocalization.LanguageManager.Instance.GetTextValue(description);
			
			infoPanel.transform.position = pos;
			StartCoroutine("ShowInfoPanel"); 
		}
		
		/// <summary>
		/// Each panel has its own named wrapper, so StopCoroutine for one panel never cuts off the
		/// other.
		/// </summary>
		IEnumerator ShowInfoPanel() { return ShowPanel(infoPanel); }
		IEnumerator ShowPanel(UISprite panel) 
		{ 
			// Fades in over 0.125 s, waits 2 s from the start, then fades out over 0.125 s. If the
			// panel has a TweenScale, it replays from the beginning each time.
			TweenScale scale = panel.GetComponent<TweenScale>();
			if(scale != null) {
				scale.ResetToBeginning();
				scale.PlayForward();
			}
			
			TweenAlpha.Begin(panel.gameObject, 0.125f, 1);
			yield return new WaitForSeconds(2.0f);
			
			TweenAlpha.Begin(panel.gameObject, 0.125f, 0);
		}

		void OnHatBoostInfo()
		{
			StopCoroutine("ShowHatInfoPanel");
			// The hat info panel is placed 0.25 to the left of its button and 0.4 below it.
			hatInfoPanel.transform.position = hatBoostInfoButton.transform.position + 0.25f * Vector3.left + 0.4f * Vector3.down; 
			StartCoroutine("ShowHatInfoPanel"); 
		}
		
		IEnumerator ShowHatInfoPanel() { return ShowPanel(hatInfoPanel); }
		
		void BoostSelected(UIButton button, Powerup.PowerupType type) {
			SetBoost(type);
		}
		
		/// <summary>
		/// Stores the boost in GameManager when one exists and lights one glow: alpha 1 on the
		/// matching button and 0 on the others. A type other than these three leaves all glows off.
		/// Each button needs a child named glow.
		/// </summary>
		void SetBoost(Powerup.PowerupType type) {
			if(GameManager.Singleton != null) {
				GameManager.Singleton.Boost = type;
			}
			shieldButton.transform.FindChild("glow").GetComponent<UISprite>().alpha = (type == Powerup.PowerupType.Shield) ? 1 : 0;
			magnetButton.transform.FindChild("glow").GetComponent<UISprite>().alpha = (type == Powerup.PowerupType.Magnet) ? 1 : 0;
			slowMotionButton.transform.FindChild("glow").GetComponent<UISprite>().alpha = (type == Powerup.PowerupType.Slow) ? 1 : 0;
		}

		void OnSelection(int oldSelectionIndex, int newSelectionIndex) {
			// Zoom away the old one
			if(oldSelectionIndex >= 0 && oldSelectionIndex < accessoryList.cachedTransform.childCount) {
				Transform oldAccessory = accessoryList.cachedTransform.GetChild(oldSelectionIndex);
				if(oldAccessory != null) {
					TweenPosition.Begin(oldAccessory.gameObject, 0, oldAccessory.localPosition + ZoomOffset * Vector3.forward);
				}
			}

			// Zoom in the new one
			if(newSelectionIndex >= 0 && newSelectionIndex < accessoryList.cachedTransform.childCount) {
				Transform newAccessory = accessoryList.cachedTransform.GetChild(newSelectionIndex);
				if(newAccessory != null) {
					TweenPosition.Begin(newAccessory.gameObject, 0, newAccessory.localPosition - ZoomOffset * Vector3.forward);

					// Show the accessory bundle.
					SetCurrentAccessoryBundle(newSelectionIndex);
				}
			}
		}

		void PopulateAccessories() {
			if(AccessoriesManager.Singleton == null) {
				return;
			}

			// The equipped bundle becomes the first selection. If several are equipped the last
			// one wins, and if none is, the list starts at 0.
			int currentBundleIndex = 0;

			for(int i = 0; i < accessoryList.cachedTransform.childCount; ++i)
			{
				Transform child = accessoryList.cachedTransform.GetChild(i);
				// Children beyond BundleCount are hidden; for example, 6 children and 4 bundles
				// hides children 4 and 5.
				if(i < AccessoriesManager.Singleton.BundleCount) {
					AccessoryBundle bundle = AccessoriesManager.Singleton.GetAccessoryBundle(i);
					if(bundle != null) {
						// Spawn the hats on the head.
						for(int j = 0; j < bundle.accessories.Length; ++j)
						{
							Accessory accessory = bundle.accessories[j];
							if(accessory.type == Accessory.AccessoryType.Hat) {
								// Hats attach to the child named Head1; a list item without that
								// child gets no model.
								Transform att = child.FindChild("Head1");
								if(att != null) {
									Transform spawn = Instantiate(accessory.modelPrefab, att.position, att.rotation) as Transform;
									// The spawned hat is scaled to one and placed under the
									// attachment point. Its layers are then set to the
									// attachment's layer all the way down its hierarchy.
									spawn.localScale = Vector3.one;
									spawn.parent = att;
									TweenScale.Begin(spawn.gameObject, 0, Vector3.one);

									int layer = att.gameObject.layer;

									AccessoryAttachment.ChangeLayersRecursively(spawn, layer);
								}
							}
						}
					}
						
					if(bundle != null && bundle.equipped) {
						currentBundleIndex = i;
					}
					
					child.gameObject.SetActive(true);
				}
				else {
					child.gameObject.SetActive(false);
				}
			}

			// Items are laid out before scrolling to the start index, and the display is then set
			// for that bundle.
			accessoryList.PositionItems();
			accessoryList.ScrollTo(currentBundleIndex);
			SetCurrentAccessoryBundle(currentBundleIndex);
		}

		/// <summary>
		/// A bundle counts as unlocked when it has no hat store good or the player owns at least
		/// one, and an unlocked bundle is equipped at once. A locked bundle is checked against the
		/// starter pack. If it is outside the pack, its price and its star or gem icon come from
		/// its virtual-item purchase type. The buy button shows only for locked bundles outside the
		/// starter pack, and the starter-pack button only for locked bundles inside it.
		/// </summary>
		void SetCurrentAccessoryBundle(int bundleIndex) {
			if(AccessoriesManager.Singleton == null) {
				return;
			}

			AccessoryBundle bundle = AccessoriesManager.Singleton.GetAccessoryBundle(bundleIndex);
			if(bundle != null) {
				bool isLocked = true;
				bool isSoftCurrency = true;
				bool isStarterPack = false;
				Soomla.Store.VirtualGood virtualGood = StorePackages.GetHat(bundle.storeId);
				if(virtualGood == null || GameStore.Singleton.GetItemBalance(bundle.storeId) > 0) {
					isLocked = false;
					
					EquipBundle(bundleIndex);
				}
				else {
					// Check if it's part of the starter pack.
					StoreBundle starterPack = StorePackages.STARTER_PACK_BUNDLE;
					// The starter pack check runs only for locked bundles, so an owned bundle
					// never shows the starter-pack button.
					for(int i = 0; i < starterPack.ItemCount; ++i)
					{
						if(starterPack.itemId[i] == bundle.storeId) {
							isStarterPack = true;
							break;
						}
					}
					
					if(!isStarterPack) {
						Soomla.Store.PurchaseWithVirtualItem purchWithVirtual = (Soomla.Store.PurchaseWithVirtualItem)virtualGood.PurchaseType;
						if(purchWithVirtual != null && purchWithVirtual.Amount > 0) {
							string targetItemID = purchWithVirtual.TargetItemId;
							// Any paying currency other than currency_star is shown with the gem
							// icon.
							isSoftCurrency = (targetItemID == "currency_star");
		
							string finalCost = ""+purchWithVirtual.Amount;
							buyHatButton.transform.FindChild("price").GetComponent<UILabel>().text = finalCost;
							buyHatButton.transform.FindChild("star").gameObject.SetActive(isSoftCurrency);
							buyHatButton.transform.FindChild("gem").gameObject.SetActive(!isSoftCurrency);
						}
					}

					AccessoriesManager.TriggerAccessoryBundlePreviewed (bundle.id);
				}

				// Show/hide bonus icons and label
				bool showBonusIcon = (bundle.bonus > 0);
				hatBonusComponent.SetActive(showBonusIcon);
				if(showBonusIcon) {
					hatBonusLabel.text = "+"+bundle.bonus;
					if(bundle.bonusType == Powerup.PowerupType.Magnet) {
						hatBonusBoost.spriteName = "Icon_magnet";
					}
					else if(bundle.bonusType == Powerup.PowerupType.Shield) {
						hatBonusBoost.spriteName = "Icon_shield";
					}
					else if(bundle.bonusType == Powerup.PowerupType.Slow) {
						hatBonusBoost.spriteName = "Icon_Spring";
					}

					TweenScale tweenScale = hatBonusComponent.GetComponent<TweenScale>();
					if(tweenScale != null) {
						tweenScale.ResetToBeginning();
						tweenScale.PlayForward();
					}
				}

				UISprite sprite = hatBonusComponent.GetComponent<UISprite>();
				if(sprite != null) {
					// Locked bundles use the Button_Glow sprite and unlocked ones use Button_Buy.
					sprite.spriteName = isLocked ? "Button_Glow" : "Button_Buy";
				}

				lockedHat.SetActive(isLocked);

				TweenScale tween = lockedHat.GetComponent<TweenScale>();
				if(tween != null) {
					tween.ResetToBeginning();
					tween.PlayForward();
				}

				starterPackButton.gameObject.SetActive(isStarterPack);
				buyHatButton.gameObject.SetActive(isLocked && !isStarterPack);
			}
		}

		/// <summary>
		/// Every bundle is unequipped before the chosen one is equipped, so only bundleIndex is
		/// left equipped.
		/// </summary>
		void EquipBundle(int bundleIndex) {
			if(AccessoriesManager.Singleton == null) {
				return;
			}

			for(int i = 0; i < AccessoriesManager.Singleton.BundleCount; ++i)
			{
				AccessoriesManager.Singleton.EquipAccessoryBundle(i, false);
			}
			
			AccessoriesManager.Singleton.EquipAccessoryBundle(bundleIndex, true);
		}

		void OnStarterPack() {
			ScreenManager.PushScreen("StarterPackMenu");
		}

		void OnBuyAccessoryBundle() {
			if(AccessoriesManager.Singleton == null) {
				return;
			}

			// The list selection is used directly as the bundle index, the same mapping
			// PopulateAccessories builds.
			AccessoryBundle bundle = AccessoriesManager.Singleton.GetAccessoryBundle(accessoryList.CurrentSelection);
			if(bundle != null) {
				Soomla.Store.VirtualGood virtualGood = StorePackages.GetHat(bundle.storeId);
				Soomla.Store.PurchaseWithVirtualItem purchWithVirtual = (Soomla.Store.PurchaseWithVirtualItem)virtualGood.PurchaseType;
				if(purchWithVirtual != null && purchWithVirtual.Amount > 0) {
					string targetItemID = purchWithVirtual.TargetItemId;
					bool isSoftCurrency = (targetItemID == "currency_star");

					// Check if user has enough money to purchase.
					int balance = GameStore.Singleton.GetItemBalance(targetItemID);
					// If the player has too little of the paying currency, the matching currency
					// shop opens instead; for example, a price of 150 with 100 stars pushes
					// PurchaseSoftMenu.
					if(balance < purchWithVirtual.Amount) {
						if(isSoftCurrency) {
							ScreenManager.PushScreen("PurchaseSoftMenu");
						}
						else {
							ScreenManager.PushScreen("PurchaseHardMenu");
						}
					}
					else {
						GameStore.Singleton.BuyItem(virtualGood.ItemId, "accessory");
					}
				}
			}
		}

		/// <summary>
		/// Balance changes for items that match no bundle's storeId are ignored. For the first
		/// matching bundle, this ends the hat tutorial step, redraws the display (with a positive
		/// balance the bundle now counts as owned and is equipped), reports the purchase and spawns
		/// the effect at the lock icon.
		/// </summary>
		void OnGoodBalanceChanged(Soomla.Store.PurchasableVirtualItem pvi, int balance, int amountAdded)
		{
			if(AccessoriesManager.Singleton == null) {
				return;
			}

			for(int i = 0; i < AccessoriesManager.Singleton.BundleCount; ++i)
			{
				AccessoryBundle bundle = AccessoriesManager.Singleton.GetAccessoryBundle(i);
				if(bundle != null && bundle.storeId == pvi.ItemId) {
					EndHatTutorial();
					
					// The buy button is hidden first; SetCurrentAccessoryBundle then sets it again
					// from the bundle's lock state.
					buyHatButton.gameObject.SetActive(false);
					SetCurrentAccessoryBundle(i);
					
					AccessoriesManager.TriggerAccessoryBundlePurchased(bundle.id);
					
					// Spawn particle
					if(hatPurchaseEffect != null) {
						Instantiate(hatPurchaseEffect, lockedHat.transform.position, Quaternion.identity);
					}
					break;
				}
			}
		}
	}
}
