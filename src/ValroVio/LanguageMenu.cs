/*
 * Lets the player choose the interface language. Start wires the close button and twelve language
 * buttons, and each of them passes a fixed code to SelectLanguage.
 */
using UnityEngine;

using SmartLocalization;

namespace ValroVio
{
	public class LanguageMenu : ScreenController
	{
		public UIButton closeButton;
		public UIButton englishButton;
		public UIButton spanishButton;
		public UIButton arabicButton;
		public UIButton italianButton;
		public UIButton germanButton;
		public UIButton japaneseButton;
		public UIButton russianButton;
		public UIButton portugueseButton;
		public UIButton frenchButton;
		public UIButton traditionalChineseButton;
		public UIButton simplifiedChineseButton;
		public UIButton koreanButton;

		public override void Start()
		{	
			screenName = "LanguageMenu";
			
			base.Start();
			
			EventDelegate.Add(closeButton.onClick, CloseScreen);
			
			// Each code must match a language known to LanguageManager, because the chosen code is
			// applied without a support check.
			EventDelegate.Add(englishButton.onClick, () => { SelectLanguage("en");	});
			EventDelegate.Add(spanishButton.onClick, () => { SelectLanguage("es");	});
			EventDelegate.Add(arabicButton.onClick,  () => { SelectLanguage("ar");	});
			EventDelegate.Add(italianButton.onClick, () => { SelectLanguage("it");	});
			EventDelegate.Add(germanButton.onClick,  () => { SelectLanguage("de");	});
			EventDelegate.Add(japaneseButton.onClick, () => { SelectLanguage("ja"); });
			EventDelegate.Add(russianButton.onClick, () => { SelectLanguage("ru");	});
			EventDelegate.Add(portugueseButton.onClick,  () => { SelectLanguage("pt"); });
			EventDelegate.Add(frenchButton.onClick,  () => { SelectLanguage("fr");	});
			EventDelegate.Add(traditionalChineseButton.onClick, () => { SelectLanguage("zh-CHT");	});
			EventDelegate.Add(simplifiedChineseButton.onClick,  () => { SelectLanguage("zh-CHS");	});
			EventDelegate.Add(koreanButton.onClick,  () => { SelectLanguage("ko");	});
		}
		
		/// <summary>
		/// Saves the code under the "language" key, which MainMenu and LevelSelectMenu read on the
		/// next launch. It also sets the code as LanguageManager's default, switches the language
		/// now and closes this screen.
		/// </summary>
		private void SelectLanguage(string languageCode)
		{
			PlayerPrefs.SetString("language", languageCode);
			
			LanguageManager.Instance.defaultLanguage = languageCode;
			LanguageManager.Instance.ChangeLanguage(languageCode);

			CloseScreen();
		}
	}
}
