/*
 * Runs the level-complete screen. Start collects the stars earned, spins left, the level's star
 * total and the bronze, silver and gold requirements, using fixed sample values when the level or
 * game managers are absent. It then builds a star pile and starts CountStars, which flies each
 * earned star to the counter while updating the bank and unlocking medals. After the count it
 * shows the spin wheel if spins remain, and otherwise the menu and retry options. Menu and Retry
 * record a Transition, disable the buttons and start a screen fade, and NextTransition acts on
 * that choice once the fade reports completion.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using DarkTonic.MasterAudio;
using SmartLocalization;

using Soomla.Store;

namespace ValroVio
{
    public class WinMenu : ScreenController
    {
        public Transform masteryRoot;
        public Transform resultsRoot;

        /// <summary>
        /// The medal lists are indexed 0 for bronze, 1 for silver and 2 for gold, matching
        /// medalRequirements. CountStars spawns the effect at the missing medal's position, then
        /// swaps the missing medal for the earned one.
        /// </summary>
        public List<Transform> medalsMissing = new List<Transform>();
        public List<Transform> medalsEarned = new List<Transform>();
        public List<Transform> medalsEffect = new List<Transform>();

        private enum Transition { Undefined, LevelSelect, Replay, NextLevel };

        /// <summary>
        /// OnMenu and OnRetry set this before the fade, and NextTransition reads it afterwards.
        /// Undefined matches no case in the switch, so nothing loads.
        /// </summary>
        private Transition nextTransition = Transition.Undefined;

        public UIButton menuButton;
        public UIButton retryButton;
        public UIButton shareReplayButton;
        public UIButton shareScoreButton;

        public UISprite bigLevelPreviewHolder;
        public GameObject[] bigLevelPreviewImages;
        public UITexture scorePreview;
        public UILabel levelCompleteLabel;

        public UIWidget commonIcon;
        public UILabel commonCollectables;
        public UILabel bestCollectables;
        public UILabel bestLabel;
        public UILabel scoreEarlyReveal;

        public List<UILabel> medalLabels = new List<UILabel>();
        /// <summary>
        /// The order is bronze, silver, gold. All three stay 0 when the level description is
        /// missing or the level index is out of range.
        /// </summary>
        private int[] medalRequirements = new int[3];

        public Animator anim;
        public GameObject countPrefab;

        public Transform mainStar;
        public UISprite starPileContainer;
        public Transform starPileBottomLeft;
        public UISprite starPilePrefab;
        public UISprite starPileGoldPrefab;
        public UISprite starPileSilverPrefab;
        public UISprite starPileBronzePrefab;
        public UISprite starPileEmptyPrefab;
        /// <summary>
        /// GetStarPilePosition divides by this value, so it must be positive.
        /// </summary>
        public int starPileColumns = 10;

        public CurrencyBank starBank;
        public CurrencyBank gemBank;

        public Transform hero;

        public SpinWheel spinWheel;
        public Transform spinWheelRoot;
        public UIButton spinButton;
        public UILabel spinCountLabel;
        public Transform showSpinWheelEffect;
        public Transform hideSpinWheelEffect;
        public Transform rewardEffectPrefab;

        private int bestStars = 0;
        private int currentStars = 0;
        private int maxStarsInLevel = 0;
        private int spinsRemaining = 0;

        /// <summary>
        /// Holds one flyable sprite per star earned this level, with star n at index n - 1.
        /// GenerateStarPile fills it and CountStars uses it.
        /// </summary>
        private UISprite[] starPile;

        void Awake ()
        {
            bestLabel.gameObject.SetActive(false);

            // Show the hero by default so the game looks good in the editor
            hero.gameObject.SetActive(true);

            PoolManager.Pools.Create("gear");
        }

        public override void Start()
        {
            screenName = "WinMenu";
            base.Start();

            // Resets the time scale so the WaitForSeconds delays in CountStars run at normal speed
            // even if gameplay left time slowed or paused.
            Time.timeScale = 1f;
            
            // Dispose of old generations to make room for new screenshots
            GC.Collect();

            EventDelegate.Add(menuButton.onClick, OnMenu);
            EventDelegate.Add(retryButton.onClick, OnRetry);
            EventDelegate.Add(shareReplayButton.onClick, OnShareReplay);
            EventDelegate.Add(shareScoreButton.onClick, OnShareScore);

            EventManager.OnCompletedEndFade += OnCompletedEndFade;

            if (GameManager.Singleton != null)
            {
                currentStars = GameManager.Singleton.NumCollections(ValroVio.Collection.Rarity.Common);
                spinsRemaining = GameManager.Singleton.Spins;
                maxStarsInLevel = GameManager.Singleton.MaxStars;
            }
            else
            {
                // These sample values let the screen run with no GameManager present.
                currentStars = 20;
                spinsRemaining = 1;
                maxStarsInLevel = 81;
            }

            scoreEarlyReveal.text = currentStars + "/" + maxStarsInLevel;

            // Don't show the hero in game scenes that use the hero
            hero.gameObject.SetActive(false);

            if (LevelManager.Singleton != null)
            {
                bestStars = LevelManager.Singleton.GetStat(LevelManager.LevelMetric.CommonCollections, string.Empty);

                int levelIndex = LevelManager.Singleton.CurrentLevelIndex;
                // An index outside the level range leaves the preview images, title and medal
                // requirements as they were.
                if(levelIndex >= 0 && levelIndex < LevelManager.Singleton.NumberOfLevels)
                {
                    for (int idx = 0; idx < bigLevelPreviewImages.Length; idx++)
                    {
                        bigLevelPreviewImages[idx].SetActive(idx == levelIndex);
                    }

                    string levelId = LevelManager.Singleton.CurrentLevelId;
                    LevelDescription levelDesc = LevelManager.Singleton.GetLevelDescription(levelId);

                    if (levelDesc != null)
                    {
                        string levelCompleteLocal = LanguageManager.Instance.GetTextValue("LevelCompleteLabel");
                        string levelName = LanguageManager.Instance.GetTextValue(levelDesc.displayName);

                        // The localised label is a format string, and the level's localised name
                        // fills its first placeholder.
                        levelCompleteLabel.text = string.Format(levelCompleteLocal, levelName);

                        medalRequirements[0] = levelDesc.bronzeStarRequirement;
                        medalRequirements[1] = levelDesc.silverStarRequirement;
                        medalRequirements[2] = levelDesc.goldStarRequirement;
                    }
                }
            }
            else
            {
                bestStars = 30;
                
                medalRequirements[0] = 5;
                medalRequirements[1] = 10;
                medalRequirements[2] = 20;
            }
            
            medalLabels[0].text = medalRequirements[0].ToString();
            medalLabels[1].text = medalRequirements[1].ToString();
            medalLabels[2].text = medalRequirements[2].ToString();
            
            // Options and result widgets stay hidden until CountStars reveals them.
            ShowOptions(false);
            ShowResultComponents(false);

            // Don't register spin callback when spin is unavailble
            if (spinsRemaining > 0)
            {
                // OnSpinEnd is subscribed only here, so a screen opened with no spins never reacts
                // to the wheel.
                spinWheel.OnSpinEnd += OnSpinEnd;

                spinCountLabel.text = spinsRemaining.ToString();
            }

            PoolManager.Pools.Create("effects");

            // The pile must be generated before ShowStars, because CountStars indexes starPile for
            // every earned star.
            GenerateStarPile();
            ShowStars();
        }

        /// <summary>
        /// Takes the screenshot, waits a fixed 1.5 seconds for the file to be written, then loads
        /// it into the given texture. Each step runs to completion before the next one starts.
        /// </summary>
        public IEnumerator TakeAndLoadScreenshot(string name, UITexture screenshot, float delay)
        {
            yield return StartCoroutine(ScreenshotTools.TakeScreenshot(name, delay));

            // wait until the screenshot is written before we attempt to load it
            yield return new WaitForSeconds(1.5f);

            yield return StartCoroutine(ScreenshotTools.LoadScreenshot(name, screenshot));
        }

        private void ShowOptions(bool show)
        {
            retryButton.gameObject.SetActive(show);
            menuButton.gameObject.SetActive(show);
            // The replay-share button stays hidden here whatever show is; UpdateWheelState is what
            // reveals it.
            shareReplayButton.gameObject.SetActive(false);
            
            // hide, since its unimplemented
            shareScoreButton.gameObject.SetActive(false);
        }

        private void ShowResultComponents(bool show)
        {
            masteryRoot.gameObject.SetActive(show);
            resultsRoot.gameObject.SetActive(show);
            mainStar.gameObject.SetActive(show);
            gemBank.gameObject.SetActive(show);
            starBank.gameObject.SetActive(show);
        }

        public override void OnDestroy()
        {
            EventManager.OnCompletedEndFade -= OnCompletedEndFade;
            
            base.OnDestroy();
        }

        void ShowStars()
        {
			int bankStars = GameStore.Singleton.GetItemBalance("currency_star");
			// The bank starts at the stored balance minus this level's stars, so the count can add
			// them back one at a time. Example: a balance of 120 with 20 earned starts the bank at
			// 100.
			starBank.SetValue(bankStars - currentStars);
            
            commonCollectables.text = "0";
            bestCollectables.text = " ";

            // The coroutine is started by its method name.
            StartCoroutine("CountStars");
        }

        void GenerateStarPile()
        {
            starPile = new UISprite[currentStars];

            int starWidth = starPileBronzePrefab.width;
            int starHeight = starPileBronzePrefab.height;

            // static generated stars behind the pile
            for(int i = 1; i <= maxStarsInLevel; i++)
            {
                UISprite starSprite;
                // A star's tier comes from the first requirement it is below. With requirements 5,
                // 10 and 20, stars 1 to 4 are empty, 5 to 9 bronze, 10 to 19 silver and 20 upward
                // gold.
                if(i < medalRequirements[0])
                {
                    starSprite = Instantiate(starPileEmptyPrefab) as UISprite;
                }
                else if(i < medalRequirements[1])
                {
                    starSprite = Instantiate(starPileBronzePrefab) as UISprite;
                }
                else if(i < medalRequirements[2])
                {
                    starSprite = Instantiate(starPileSilverPrefab) as UISprite;
                }
                else
                {
                    starSprite = Instantiate(starPileGoldPrefab) as UISprite;
                }
                
                if(i > currentStars)
                {
                    // Background stars beyond the earned count are drawn at one eighth opacity.
                    starSprite.alpha = .125f;
                }
                
                starSprite.gameObject.SetActive(true);
                starSprite.transform.parent = starPileContainer.transform;
                starSprite.transform.localScale = Vector3.one;
                // i runs from 1, so it is shifted to a zero-based slot for positioning.
                starSprite.transform.localPosition = GetStarPilePosition(starWidth, starHeight, i - 1);
            }

            // star animation supporting object
            for (int i = 0; i < starPile.Length; i++)
            {
                // Each earned star gets a second sprite in the same slot as its background star.
                // These are the sprites that fly away during the count.
                UISprite starSprite = Instantiate(starPilePrefab) as UISprite;
                starPile[i] = starSprite;

                starSprite.gameObject.SetActive(true);
                starSprite.transform.parent = starPileContainer.transform;
                starSprite.transform.localScale = Vector3.one;
                starSprite.transform.localPosition = GetStarPilePosition(starWidth, starHeight, i);
            }
        }
        
        Vector3 GetStarPilePosition(float starWidth, float starHeight, int i)
        {
            // Fills rows left to right, starting at the bottom-left anchor and stacking upward.
            // Example: with 10 columns, index 23 gives row 2 and column 3, an offset of three star
            // widths and two star heights.
            int row = i / starPileColumns;
            int col = i % starPileColumns;
            
            float x = col * starWidth;
            float y = row * starHeight;
            
            return starPileBottomLeft.localPosition + new Vector3(x, y, 0);
        }

        IEnumerator CountStars()
        {
            // Hides the title, the early score and the level preview before the result widgets
            // appear.
            yield return new WaitForSeconds(1.5f);
            
            // hide the early reveal
            var earlyRevealScale = TweenScale.Begin(scoreEarlyReveal.gameObject, .25f, Vector3.zero);
            earlyRevealScale.method = UITweener.Method.EaseIn;
            
            var levelCompleteScale = TweenScale.Begin(levelCompleteLabel.gameObject, .25f, Vector3.zero);
            levelCompleteScale.method = UITweener.Method.EaseIn;
            
            var levelPreviewScale = TweenScale.Begin(bigLevelPreviewHolder.gameObject, .25f, Vector3.zero);
            levelPreviewScale.method = UITweener.Method.EaseIn;
            
            yield return new WaitForSeconds(1f);
            
            ShowResultComponents(true);  // unhide the star result bank
            
            JiggleItem iconJiggle = commonIcon.GetComponent<JiggleItem>();
            JiggleItem countJiggle = commonCollectables.GetComponent<JiggleItem>();
            float countDelay = 0.1f; // of .25 defined in tweener object
            
            // Counts from 1 so that medal checks and the counter text match star numbers directly.
            int starsCount = 1;


			// Track a temporary starting count at the current ending amount. Used to animate the count on the UI.
			int endingStarBalance = GameStore.Singleton.GetItemBalance("currency_star");
			
            Vector3 starCounterPos = commonCollectables.cachedTransform.position;

            float starPitch = 1.1f;
            
            while(starsCount <= currentStars)
            {
                // Flying star effect
                
                float startDelay = Mathf.Max( countDelay * Mathf.Cos(Mathf.PI * starsCount / 300f), .05f);
                UISprite star = starPile[starsCount - 1];

                // Raises the flying star above the rest of the pile.
                star.depth = 100;
                
                // The tween lasts at least 0.1 s, so at later counts the star is hidden before its
                // tween finishes.
                TweenPosition starTween = TweenPosition.Begin(star.gameObject, Mathf.Max(startDelay,.1f), mainStar.position);
                starTween.from = star.transform.position;
                starTween.method = UITweener.Method.EaseIn;
                starTween.worldSpace = true;

                yield return new WaitForSeconds(startDelay);

                star.gameObject.SetActive(false);

                // star counter particle effect
                if(countPrefab != null)
                {
                    // Spawns a pooled counter effect and schedules it back into the pool after one
                    // second.
                    Transform countInstance = PoolManager.Pools["effects"].Spawn(countPrefab, starCounterPos, Quaternion.identity);

                    // The pitch rises by 0.1 with each medal earned, so later stars sound higher.
                    MasterAudio.ChangeVariationPitch("coin_6_mediumFB", true, null, starPitch);
                    
                    PathologicalGames.PoolManager.Pools["effects"].Despawn(countInstance, 1f);
                }
                
                // star earned effect
                for(int i = 0; i < 3; i++)
                {
                    // A medal unlocks only when the count exactly reaches its requirement. A
                    // requirement of 0, or one above currentStars, is never reached.
                    if(medalRequirements[i] == starsCount)
                    {
                        Instantiate(medalsEffect[i], medalsMissing[i].position, Quaternion.identity);
                        medalsEarned[i].gameObject.SetActive(true);
                        
                        JiggleItem earnedJiggle = medalsEarned[i].gameObject.GetComponent<JiggleItem>();
                        earnedJiggle.Jiggle();
                        
                        medalsMissing[i].gameObject.SetActive(false);

                        starPitch += .1f;
                    }
                }
                
                // hit the count
                commonCollectables.text = (starsCount).ToString();
                
                // jiggle count & icon
                countJiggle.Jiggle();
                iconJiggle.Jiggle();
				
				// Moves the bank toward the stored balance. Example: with a balance of 120 and 20
				// earned, star 5 shows 120 - 15 = 105 and the last star shows 120.
				starBank.SetValue(endingStarBalance - (currentStars - starsCount));

                ++starsCount;
            }
            
            // show the best
            yield return new WaitForSeconds(.125f);
            
            // Score Reveal
            
            bestCollectables.text = bestStars.ToString();

            JiggleItem starsJiggle = bestCollectables.GetComponent<JiggleItem>();
            starsJiggle.Jiggle();
            
            bestLabel.gameObject.SetActive(true);
            
            // hide the pile
            yield return new WaitForSeconds(.125f);
            
            // Shrinks the whole pile away once the best score is shown.
            TweenScale pileTween = TweenScale.Begin(starPileContainer.gameObject, .2f, Vector3.zero);
            pileTween.method = UITweener.Method.EaseIn;

            yield return new WaitForSeconds(.25f);
            
            // With spins left, the wheel takes the hero's place and the options stay hidden until
            // UpdateWheelState runs.
            if(spinsRemaining > 0)
            {
                hero.gameObject.SetActive(false);
                spinWheelRoot.gameObject.SetActive(true);
                
                showSpinWheelEffect.gameObject.SetActive(true);
            }
            else
            {
                // show the options and character after the count has stopped & animated
                ShowOptions(true);

                hero.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Moves t in a straight line to where target was when the coroutine began, using elapsed
        /// frame time. If t becomes inactive mid-flight, it stops without jiggling the target or
        /// spawning the effect.
        /// </summary>
        IEnumerator AnimateTransform(Transform t, Transform target, GameObject collectEffectPrefab, int amount, float duration)
        {
            Vector3 targetPos = target.position;
            
            Vector3 start = t.position;
            
            float timeElapsed = 0.0f;
            while (timeElapsed < duration)
            {
                yield return null;
                
                if(t.gameObject.activeSelf == false)
                {
                    yield break;
                }
                
                timeElapsed += Time.deltaTime;

                // Vector3.Lerp clamps its fraction, so the final frame lands exactly on the target
                // even if elapsed time overshoots.
                t.position = Vector3.Lerp(start, targetPos, timeElapsed / duration);
            }
            
            t.gameObject.SetActive(false);
            
            JiggleItem targetJiggler = target.GetComponent<JiggleItem>();
            if(targetJiggler != null)
            {
               targetJiggler.Jiggle();
            }
            
            if(collectEffectPrefab != null) 
            {  
                Transform collectInstance = PoolManager.Pools["effects"].Spawn(collectEffectPrefab, target.position, Quaternion.identity);
                
                PathologicalGames.PoolManager.Pools["effects"].Despawn(collectInstance, 1f);
            }
        }
        
        void DisableButtons()
        {
            // Turning off the button colliders blocks further clicks while the fade and transition
            // run.
            menuButton.GetComponent<Collider>().collider.enabled = false;
            retryButton.GetComponent<Collider>().collider.enabled = false;
            shareReplayButton.GetComponent<Collider>().collider.enabled = false;
            shareScoreButton.GetComponent<Collider>().collider.enabled = false;
        }

        void OnShareReplay()
        {
	        if(GameManager.Singleton != null)
	        {
	        	// its a generic win menu, we need a game manager
		        GameManager.Singleton.StopRecording();
		        GameManager.Singleton.ShowSharingModal();
	        }
        }

        void OnShareScore()
        {
            Texture2D texture = scorePreview.mainTexture as Texture2D;

            if (texture != null)
            {
                IOSSocialManager.instance.ShareMedia("Fat Baby Galaxy", texture);
            }
        }

        void OnMenu()
        {
            DisableButtons();


            // Fades the music to silence over one second, alongside the screen fade.
            MasterAudio.FadePlaylistToVolume(0f, 1f);

            nextTransition = Transition.LevelSelect;
            // The fade style differs per choice. Its completion event reaches OnCompletedEndFade.
            EventManager.TriggerBeginEndFade("spotlight");
        }

        void OnRetry()
        {
            DisableButtons();

            MasterAudio.FadePlaylistToVolume(0f, 1f);

            nextTransition = Transition.Replay;
            EventManager.TriggerBeginEndFade("spiral");
        }
        
        void OnCompletedEndFade()
        {
            // NextTransition is invoked by name after a 0.1 s delay.
            Invoke("NextTransition", 0.1f);
        }

        void NextTransition()
        {
            if (GameManager.Singleton != null)
            {
                // Recording stops before leaving, whichever transition follows.
                GameManager.Singleton.StopRecording();
            }

            switch (nextTransition)
            {
                case Transition.LevelSelect:
                {
                    
                    StartCoroutine(ScreenManager.ReplaceScreen("LevelSelectMenu", false, true));
                    
                    EventManager.TriggerLevelExit();
                    break;
                }
                case Transition.Replay: 
                { 
		            
					// Replay reloads the current level and, unlike the other two cases, does not
					// trigger the level-exit event.
					LevelManager.Singleton.LoadCurrentLevel(false);  

                    break;
                }
                case Transition.NextLevel:
                {
                    LevelManager.Singleton.LoadNextLevel();
                    
                    EventManager.TriggerLevelExit();
                    break;
                }
            }
        }

        /// <summary>
        /// Grants stars or gems, then uses up one spin. SpinAgain adds one first, so it leaves the
        /// count unchanged: with 2 spins, a SpinAgain result still leaves 2.
        /// </summary>
        void OnSpinEnd(ValroVio.SpinWheelReward reward)
        {
            // common "signal strength" particle effect
            Transform rewardInstance = Instantiate(rewardEffectPrefab, showSpinWheelEffect.position, showSpinWheelEffect.rotation) as Transform;

            if(reward.type == SpinWheelReward.Type.Star)
            {
                // Only positive amounts are animated and granted, with the payload "wheel"; zero
                // or negative amounts give nothing.
                if(reward.amount > 0)
                {
                    AnimateWheelReward(reward, starBank.transform);
	                
					GameStore.Singleton.GiveItem("currency_star", reward.amount, "wheel");
                    
                }
            }
            
            if(reward.type == SpinWheelReward.Type.Gem)
            {
                
                if(reward.amount > 0)
                {
                    AnimateWheelReward(reward, gemBank.transform);
	                
					GameStore.Singleton.GiveItem("currency_gem", reward.amount, "wheel");
	                
                }
            }
            
            if(reward.type == SpinWheelReward.Type.SpinAgain)
            {
                spinsRemaining += 1;
            }
            
            // We now have a spin less, subtract and update menu
            spinsRemaining -= 1;
            
            // And now we can disable the spin
            bool spinAvailable = spinsRemaining > 0;
            
            spinButton.gameObject.SetActive(spinAvailable);
            spinCountLabel.text = spinsRemaining.ToString();
            
            // The wheel or options state changes only after half a second, so the reward effects
            // have a moment to play.
            Invoke("UpdateWheelState", .5f);
        }
        
        void AnimateWheelReward(SpinWheelReward reward, Transform target)
        {
            if(reward.collectedPrefab != null)
            {
                Transform tokenInstance = PathologicalGames.PoolManager.Pools["effects"].Spawn(reward.collectedPrefab, showSpinWheelEffect.transform.position, Quaternion.identity);
                
                // The token is scheduled back into the pool after one second, while
                // AnimateTransform may still be moving it. If it becomes inactive, the animation
                // ends early.
                PathologicalGames.PoolManager.Pools["effects"].Despawn(tokenInstance, 1f);
                
                if(tokenInstance != null && reward.collectedEndPrefab != null)
                {
                    StartCoroutine(AnimateTransform(tokenInstance, target, reward.collectedEndPrefab, 0, reward.collectDuration));
                }
            }
        }
        
        void UpdateWheelState()
        {
            // While spins remain, the wheel shows and the options and hero stay hidden. At zero
            // spins this flips, and the replay-share button appears for the first time.
            bool spinAvailable = spinsRemaining > 0;
            
            retryButton.gameObject.SetActive(!spinAvailable);
            menuButton.gameObject.SetActive(!spinAvailable);
            shareReplayButton.gameObject.SetActive(!spinAvailable);
            spinWheelRoot.gameObject.SetActive(spinAvailable);
            
            hideSpinWheelEffect.gameObject.SetActive(!spinAvailable);
            hero.gameObject.SetActive(!spinAvailable);
        }
    }
}
