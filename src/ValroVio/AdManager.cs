using UnityEngine;
using UnityEngine.Advertisements;

namespace ValroVio
{
	public class AdManager : MonoBehaviour
	{
		public string unityIOSVideoAdAppId;
		public string unityAndroidVideoAdAppId;
		public bool unityVideoAdTestMode;

		//the singleton field
		private static AdManager am;
		//the singleton accessor
		public static AdManager Singleton
		{
			get
			{
				return AdManager.am;
			}
			set
			{
				AdManager.am = value;
			}
		}

		//event fires when a  user has completed a reward video
		public delegate void DidCompleteRewardVideo();
		public static event DidCompleteRewardVideo OnDidCompleteRewardVideo;
		public static void TriggerDidCompleteRewardVideo()
		{
			if (OnDidCompleteRewardVideo != null)
			{
				OnDidCompleteRewardVideo();
			}
		}

		//event fires when a user doesn't complete a reward video
		public delegate void DidDismissRewardVideo();
		public static event DidDismissRewardVideo OnDidDismissRewardVideo;
		public static void TriggerDidDismissRewardVideo()
		{
			if (OnDidDismissRewardVideo != null)
			{
				OnDidDismissRewardVideo();
			}
		}

		//event fires when an interstitial has been displayed
		public delegate void DidDisplayInterstitial();
		public static event DidDisplayInterstitial OnDidDisplayInterstitial;
		public static void TriggerDidDisplayInterstitial()
		{
			if (OnDidDisplayInterstitial != null)
			{
				OnDidDisplayInterstitial();
			}
		}

		//event fires when an interstitial has been dismissed
		public delegate void DidDismissInterstitial();
		public static event DidDismissInterstitial OnDidDismissInterstitial;
		public static void TriggerDidDismissInterstitial()
		{
			if (OnDidDismissInterstitial != null)
			{
				OnDidDismissInterstitial();
			}
		}

		//initialize monetization SDKs
		void Awake()
		{
			if (UnityEngine.Advertisements.Advertisement.isSupported)
			{
				string appId = string.Empty;

#if UNITY_ANDROID
				appId = unityAndroidVideoAdAppId;
#elif UNITY_IOS || UNITY_IPHONE || UNITY_TVOS
				appId = unityIOSVideoAdAppId;
#endif
				UnityEngine.Advertisements.Advertisement.Initialize(appId, unityVideoAdTestMode);
			}

			ChartboostSDK.Chartboost.didCompleteRewardedVideo += this.ChartboostDidCompleteRewardVideo;
			ChartboostSDK.Chartboost.didDismissRewardedVideo += this.ChartboostDidDismissRewardedVideo;
			ChartboostSDK.Chartboost.didDismissInterstitial += this.ChartboostDidDismissInterstitial;
			ChartboostSDK.Chartboost.didDisplayInterstitial += this.ChartboostDidDisplayInterstitial;
		}

		void OnEnable()
		{
			ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.Default);
			ChartboostSDK.Chartboost.cacheRewardedVideo(ChartboostSDK.CBLocation.Default);
		}

		void OnDestroy()
		{
			ChartboostSDK.Chartboost.didCompleteRewardedVideo -= this.ChartboostDidCompleteRewardVideo;
			ChartboostSDK.Chartboost.didDismissRewardedVideo -= this.ChartboostDidDismissRewardedVideo;
			ChartboostSDK.Chartboost.didDismissInterstitial -= this.ChartboostDidDismissInterstitial;
			ChartboostSDK.Chartboost.didDisplayInterstitial -= this.ChartboostDidDisplayInterstitial;

			AdManager.Singleton = null;
		}

		//chartboost callbacks
		void ChartboostDidCompleteRewardVideo(ChartboostSDK.CBLocation location, int reward)
		{
			AdManager.TriggerDidCompleteRewardVideo();			
		}

		//chartboost callbacks
		void ChartboostDidDismissRewardedVideo(ChartboostSDK.CBLocation location)
		{		
			AdManager.TriggerDidDismissRewardVideo();
		}

		void ChartboostDidDismissInterstitial(ChartboostSDK.CBLocation location)
		{
			AdManager.TriggerDidDismissInterstitial();
		}

		void ChartboostDidDisplayInterstitial(ChartboostSDK.CBLocation location)
		{
			AdManager.TriggerDidDisplayInterstitial();
		}

		public static bool IsImpressionVisible()
		{
			return ChartboostSDK.Chartboost.isImpressionVisible();
		}
		
		public static bool ShowInterstitial()
		{
			if (GameStore.Singleton.GetItemBalance("no_more_ads") <= 0)
			{
				if (ChartboostSDK.Chartboost.hasInterstitial(ChartboostSDK.CBLocation.Default))
				{
					ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.Default);
				}
				else
				{
					ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.Default);
				}

				return true;
			}

			return false;
		}

		public static bool HasRewardedVideo()
		{
			return AdManager.IsUnityVideoReady();
		}

		/// <summary>
		/// Only show a video if one has been downloaded and is ready
		/// </summary>
		public static void ShowRewardedVideo()
		{
			AdManager.ShowUnityVideo();
		}

		private static void ShowChartboostVideo()
		{
			if (ChartboostSDK.Chartboost.hasRewardedVideo(ChartboostSDK.CBLocation.Default))
			{
				ChartboostSDK.Chartboost.showRewardedVideo(ChartboostSDK.CBLocation.Default);
			}
		}

		//Show Unity video
		private static void ShowUnityVideo()
		{
			if (UnityEngine.Advertisements.Advertisement.IsReady())
			{
				UnityEngine.Advertisements.ShowOptions options = new UnityEngine.Advertisements.ShowOptions();
				
				options.resultCallback = result => {
					
					if (result == UnityEngine.Advertisements.ShowResult.Finished)
					{
						AdManager.TriggerDidCompleteRewardVideo();
					}
					
					AdManager.TriggerDidDismissRewardVideo();
				};

				UnityEngine.Advertisements.Advertisement.Show(null, options);
			}
		}

		private static bool IsUnityVideoReady()
		{
			return UnityEngine.Advertisements.Advertisement.IsReady();
		}

		private static bool IsChartboostVideoReady()
		{
			return ChartboostSDK.Chartboost.hasRewardedVideo(ChartboostSDK.CBLocation.Default);
		}

		public static void CacheRewardedVideo()
		{
			ChartboostSDK.Chartboost.cacheRewardedVideo(ChartboostSDK.CBLocation.Default);
		}
	}
}
