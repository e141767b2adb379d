/*
 * Boost selection screen. Each of the three boost buttons stores its power-up type as
 * GameManager's boost and closes the screen. Each info button shows a localized title and
 * description on a panel moved to that button's position. The panel pops in, holds for two seconds
 * and then fades out through a coroutine. Enabling the screen again cancels that coroutine and
 * hides the panel, so no leftover panel shows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ValroVio
{
	public class BoostsMenu : ScreenController
	{
		public UIButton closeButton;
		
		public UIButton shieldButton;
		public UIButton magnetButton;
		public UIButton bootsButton;
		
		// info buttons and captions for about each boost
		public UIButton shieldInfoButton;
		public UIButton magnetInfoButton;
		public UIButton bootsInfoButton;
		
		public UISprite infoPanel;
		public UILabel infoTitle;
		public UILabel infoDescription;
		public UILabel infoUpgrade;
		
		public override void Start()
		{
			screenName = "BoostsMenu";
			
			base.Start();
			EventDelegate.Add(closeButton.onClick, CloseScreen);
			EventDelegate.Add(shieldButton.onClick, OnShield);
			EventDelegate.Add(magnetButton.onClick, OnMagnet);
			EventDelegate.Add(bootsButton.onClick, OnBoots);
			
			EventDelegate.Add(shieldInfoButton.onClick, OnShieldInfo);
			EventDelegate.Add(magnetInfoButton.onClick, OnMagnetInfo);
			EventDelegate.Add(bootsInfoButton.onClick, OnBootsInfo);
			
			// The info panel starts fully transparent.
			TweenAlpha.Begin(infoPanel.gameObject, 0.0f, 0.0f);
		}
		
		void OnEnable()
		{
			// Stopping by name works because the coroutine is always started by the same name in
			// ShowInfo.
			StopCoroutine("ShowInfoPanel");
			TweenAlpha.Begin(infoPanel.gameObject, 0f, 0f);
		}

		void OnShield()
		{
			BoostSelected(shieldButton, Powerup.PowerupType.Shield);
		}
		
		void OnMagnet()
		{
			BoostSelected(magnetButton, Powerup.PowerupType.Magnet);
		}
		
		void OnBoots()
		{
			BoostSelected(bootsButton, Powerup.PowerupType.Boots);
		}
		
		void OnShieldInfo()
		{
			ShowInfo(shieldInfoButton.transform.position, Powerup.PowerupType.Shield);
		}

		void OnMagnetInfo()
		{
			ShowInfo(magnetInfoButton.transform.position, Powerup.PowerupType.Magnet);
		}
		
		void OnBootsInfo()
		{
			ShowInfo(bootsInfoButton.transform.position, Powerup.PowerupType.Boots);
		}
		
		void ShowInfo(Vector3 pos, Powerup.PowerupType type)
		{
			// Stops any running info panel so a new tap restarts the display.
			StopCoroutine("ShowInfoPanel");

			// Shield keys are the default, and Boots uses the Jump keys.
			string title = "ShieldLabel";
			string description = "ShieldDescription";
			if (type == Powerup.PowerupType.Magnet)
			{
				title = "MagnetLabel";
				description = "MagnetDescription";
			}
			else if (type == Powerup.PowerupType.Boots)
			{
				title = "JumpLabel";
				description = "JumpDescription";
			}
			infoTitle.text = SmartLocalization.LanguageManager.Instance.GetTextValue(title);
			infoDescription.text = SmartLocalization.LanguageManager.Instance.GetTextValue(description);

			infoPanel.transform.position = pos;
			// Any earlier run was stopped above, so each tap restarts the full show, hold and
			// fade.
			StartCoroutine("ShowInfoPanel");
		}

		IEnumerator ShowInfoPanel()
		{
			TweenScale scale = infoPanel.GetComponent<TweenScale>();
			if (scale != null)
			{
				// Rewinding the scale tween replays the pop-in on every tap.
				scale.ResetToBeginning();
				scale.PlayForward();
			}
			
			// Fades in over 0.125 s, waits two seconds, then fades out over 0.125 s.
			TweenAlpha.Begin(infoPanel.gameObject, 0.125f, 1.0f);
			yield return new WaitForSeconds(2.0f);
			TweenAlpha.Begin(infoPanel.gameObject, 0.125f, 0.0f);
		}
		
		void BoostSelected(UIButton button, Powerup.PowerupType type)
		{
			try
			{
				if (GameManager.Singleton != null)
				{
					GameManager.Singleton.Boost = type;
				}
			}
			catch (Soomla.Store.VirtualItemNotFoundException e)
			{
				// A store error while setting the boost is only logged, and the screen still
				// closes below.
				Debug.Log(e);
			}
			
			CloseScreen();
		}
	}
}
