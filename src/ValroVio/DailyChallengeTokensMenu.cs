/*
 * Lets the player earn daily challenge tokens by watching a rewarded video. Start wires the
 * buttons and subscribes to store and Chartboost video events, which OnDestroy removes. A
 * completed video grants one token through GameStore, and dismissing the video closes the screen.
 */
using UnityEngine;
using Soomla;
using Soomla.Store;

namespace ValroVio
{
	public class DailyChallengeTokensMenu : ScreenController
	{
		#region inspector
		public UIButton closeButton;
		public UIButton rewardedVideoButton;
		#endregion
		
		public override void Start ()
		{
			screenName = "DailyChallengeTokens";
			
			base.Start();

			StoreEvents.OnItemPurchased += OnItemPurchased;
			ChartboostSDK.Chartboost.didCompleteRewardedVideo += DidCompleteRewardedVideo;
			ChartboostSDK.Chartboost.didDismissRewardedVideo += DidDismissRewardedVideo;
			
			EventDelegate.Add(rewardedVideoButton.onClick, OnRewardedVideo);
			EventDelegate.Add(closeButton.onClick, CloseScreen);
		}
		
		public void OnEnable()
		{
			// With no video ready, the button's collider is turned off, the button is set to
			// disabled and faded to 0.75 alpha at once, and a video is requested for caching.
			if(!AdManager.HasRewardedVideo())
			{
				rewardedVideoButton.GetComponent<Collider>().enabled = false;
				rewardedVideoButton.state = UIButtonColor.State.Disabled;
				TweenAlpha.Begin(rewardedVideoButton.gameObject, 0.0f, 0.75f);
				AdManager.CacheRewardedVideo();
			}
		}
		
		public override void OnDestroy ()
		{
			StoreEvents.OnItemPurchased -= OnItemPurchased;
			ChartboostSDK.Chartboost.didCompleteRewardedVideo -= DidCompleteRewardedVideo;
			ChartboostSDK.Chartboost.didDismissRewardedVideo -= DidDismissRewardedVideo;
			
			base.OnDestroy();
		}
		
		void OnRewardedVideo()
		{
			AdManager.ShowRewardedVideo();
		}
		
		void DidCompleteRewardedVideo(ChartboostSDK.CBLocation location, int reward)
		{
			// One token is granted whatever reward value or location the video reports.
			GameStore.Singleton.GiveItem(StorePackages.TOKEN_CURRENCY_ITEM_ID, 1, "rewarded-video");
		}
		
		void DidDismissRewardedVideo(ChartboostSDK.CBLocation location)
		{
			CloseScreen();
		}
		
		public void OnItemPurchased(PurchasableVirtualItem pvi, string payload)
		{
			VirtualCurrencyPack currencyPack = pvi as VirtualCurrencyPack;
			if (currencyPack != null)
			{
			}
		}
	}
}
