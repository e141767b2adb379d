using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Soomla.Store;

namespace ValroVio
{

/// <summary>
/// Keeps per-level progress in PlayerPrefs under keys of the form
/// "&lt;levelId&gt;_&lt;LevelMetric&gt;", so renaming a level id or an enum member orphans saved
/// data.
/// </summary>
public class LevelManager : MonoBehaviour 
{
	private const string CommonCollectionSuffix = "common_collection";
	private const string UncommonCollectionSuffix = "uncommon_collection";
	private const string RareCollectionSuffix = "rare_collection";
	private const string BestTimeSuffix = "besttime";
	private const string StateSuffix = "state";

	private string lastSelectedLevel;		// last level the user touched
	private string currentLevelId;			// which level is playing
	private LevelDescription[] levels;		// available levels
	private static LevelManager lm;

	// minigame data
	private float difficulty;
	public int StarsPerMinigame = 20;
	private string[] minigameScenes = new string[] { 
		"FreeFall", 
		"SpaceJump",
		"CannonFire"
	};
	public enum Minigame { Falling, Jumping, Cannon, Count, RandomSelection }

	/// <summary>
	/// None is -1 so that a missing PlayerPrefs entry, read with default -1, means no mastery
	/// rather than Bronze.
	/// </summary>
	public enum LevelMastery { None = -1, Bronze = 0, Silver = 1, Gold = 2 }

	public enum LevelMetric
	{
		TotalTime,
		TotalJumps,
		Attempts,
		Progress,
		CommonCollections,
		UncommonCollections,
		RareCollections,
		Lock,
		Mastery,
		Collectables
	}

	/// <summary>
	/// Stored as an int under the Lock metric; a missing key reads as 0, which is Locked.
	/// </summary>
	public enum LevelState { Locked, Unlocked, Completed }

	static public LevelManager Singleton
	{
		get 
		{ 
			return lm;
		}
		set
		{
			lm = value;
		}
	}

	void Awake()
	{
		EventManager.OnLevelSelected += OnLevelSelected;
		EventManager.OnLevelExit += OnLevelExit;
		levels = GetComponents<LevelDescription>();
	}

	void OnDestroy()
	{
		EventManager.OnLevelSelected -= OnLevelSelected;
		EventManager.OnLevelExit -= OnLevelExit;
	}

	public string CurrentLevelId
	{
		get { return currentLevelId; }
	}

	public int NumberOfLevels
	{
		get { return levels.Length; }
	}

	public int CurrentLevelIndex
	{
		get 
		{ 
			int index = GetLevelIndex(currentLevelId);
			// The upper bound is levels.Length, not Length - 1, so this can return one past the
			// last index; an unknown id (-1) becomes 0.
			return Mathf.Clamp(index, 0, levels.Length); 
		}
	}

	public int LastSelectedLevelIndex
	{
		get
		{
			int index = GetLevelIndex(lastSelectedLevel);
			// Same clamp as CurrentLevelIndex: an unknown or null selection reports index 0.
			return Mathf.Clamp(index, 0, levels.Length);
		}
	}

	public string LastSelectedLevel
	{
		get { return lastSelectedLevel; }
	}

	public int LastWonLevelIndex
	{
		get { return PlayerPrefs.GetInt("LastWonLevelIndex", -1); }
		set { PlayerPrefs.SetInt("LastWonLevelIndex", value); }
	}
	public float CurrentDifficulty
	{
		get { return difficulty; }
	}
	#region Levels

	public string GetLevelId(int index)
	{
		// Out-of-range indexes give an empty id rather than throwing.
		if (index < 0 || index >= levels.Length) return string.Empty;
		return levels[index].levelId;
	}

	public int GetLevelIndex(string levelId)
	{
		for (int i = 0; i < levels.Length; ++i) 
		{
			if (levels[i].levelId == levelId) {
				return i;
			}
		}
		return -1;
	}

	public LevelDescription GetLevelDescription(string levelId)
	{
		int index = GetLevelIndex(levelId);
		if (index < 0) return null;
		return levels[index];
	}

	#endregion

	#region Level Loading and Events

	void OnLevelSelected(string levelName)
	{
		lastSelectedLevel = levelName;
	}

	/// <summary>
	/// Loads a minigame scene given its type.
	/// </summary>
	public void LoadMinigame(Minigame type, float difficulty)
	{
		this.difficulty = difficulty;
		
		// Remembers the scene the minigame was launched from, so LoadCurrentLevel can return to it
		// afterwards.
		if (currentLevelId == null) {
			currentLevelId = Application.loadedLevelName;
		}
		
		// Indexes minigameScenes by enum value; Count and RandomSelection are past the end and throw.
		string scene = minigameScenes[(int)type];
		// The coroutine is started by name, so renaming LoadAsync breaks this call without a
		// compile error.
		StartCoroutine("LoadAsync", scene);
	}

	/// <summary>
	/// Loads a level given its id.
	/// </summary>
	public void LoadLevel(string levelId, bool blocking = false)
	{
		currentLevelId = levelId;
		if (blocking)
		{
			Application.LoadLevel(levelId);	
		}
		else 
		{
			StartCoroutine("LoadAsync", levelId);	
		}	
	}

	public void LoadScene(string levelId)
	{
		StartCoroutine("LoadAsync", levelId);			
	}

	IEnumerator LoadAsync(string levelId)
	{
		EventManager.TriggerSceneLoad();

		// load the new scene asyncronously
		yield return Application.LoadLevelAsync(levelId);

		// Runs after the new scene has finished loading, so the Game screen is shown over the
		// loaded scene.
		ScreenManager.ReplaceScreenBlocking("Game", true);
		// Waits one frame so the scene's objects have run Awake and Start before listeners hear
		// the load is complete.
		yield return null;

		EventManager.TriggerSceneLoadCompleted();
		
		// the scene has loaded
		BeginLevel();
	}

	/// <summary>
	/// Starts the level unless a level intro is present in the scene
	/// </summary>
	public void BeginLevel()
	{
		// A LevelIntro in the scene takes over starting the level, so StartLevel is not called
		// here.
		if (FindObjectOfType<LevelIntro>() == null)
		{
			GameManager.Singleton.StartLevel();
		}
	}

	public bool IsBossFight
	{
		get 
		{
			BossFight boss = FindObjectOfType<BossFight>();
			return boss != null;
		}
	}

	/// <summary>
	/// Loads the currently selected level.  First, checks to see if a level has been selected,
	/// if so, loads it.  Otherwise, trys to load the level in the current scene.  This method
	/// assumes a tightly coupled level selection flow (see scene list).  Use LoadLevel
	/// explictly to assume manual control of levels.
	/// </summary>
	public void LoadCurrentLevel(bool blocking = false)
	{
		if (currentLevelId != null) {
			LoadLevel(currentLevelId, blocking);
		} else {
			LoadLevel(Application.loadedLevelName, blocking);
		}
	}

	public void LoadCurrentLevelBlocking()
	{
		LoadCurrentLevel(true);
	}

	/// <summary>
	/// Loads the next level.  This method assumes manual level selection flow (see scene list).
	/// </summary>
	public void LoadNextLevel()
	{		
		int nextLevel = GetLevelIndex(currentLevelId) + 1;
		// nextLevel is 0 when currentLevelId is unknown, so nothing loads; nothing loads on the
		// last level either.
		if (nextLevel > 0 && !IsLastLevel()) {
			string nextLevelId = GetLevelId(nextLevel);
			LoadLevel(nextLevelId);
		}		
	}

	public bool IsLastLevel()
	{
		int index = GetLevelIndex(currentLevelId);
		// An unknown id gives -1 + 1 = 0, which counts as last only when there are no levels.
		return (index + 1) >= levels.Length;
	}
	#endregion
	
	#region Level Statistics

	public void OnLevelExit()
	{
		currentLevelId = null;
	}

	// Add to the level statistic
	public void AddStat (LevelMetric metric, int value, string levelId = "")
	{
		// An empty levelId means the current level; if currentLevelId is null the key becomes
		// "_<metric>".
		string id = levelId != string.Empty ? levelId : currentLevelId;
		// Read-modify-write: with a stored 3 and value 2 the stat becomes 5.
		PlayerPrefs.SetInt(id + "_" + metric, value + GetStat(metric, id));
	}

	// Set the value of a level statistic
	public void SetStat(LevelMetric metric, int value, string levelId = "")
	{
		string id = levelId != string.Empty ? levelId : currentLevelId;
		PlayerPrefs.SetInt(id + "_" + metric, value);
	}
	public void SetStatString(LevelMetric metric, string value, string levelId = "")
	{
		string id = levelId != string.Empty ? levelId : currentLevelId;
		PlayerPrefs.SetString(id + "_" + metric, value);
	}

	// Get the value of a level statistic
	public int GetStat(LevelMetric metric, string levelId = "")
	{
		string id = levelId != string.Empty ? levelId : currentLevelId;
		return PlayerPrefs.GetInt(id + "_" + metric, 0);
	}
	// Get the value of a level statistic
	public string GetStatString(LevelMetric metric, string levelId = "")
	{
		string id = levelId != string.Empty ? levelId : currentLevelId;
		return PlayerPrefs.GetString(id + "_" + metric, string.Empty);
	}

	// Locks and unlocks are handled by the same thing now.  Lock defaults to locked (0).
	public LevelState GetLockState(string levelId = "")
	{
		string id = levelId != string.Empty ? levelId : currentLevelId;

		// A stored Locked value is re-evaluated on every call, so unlocks by progression or
		// purchase are never written back here.
		LevelState state = (LevelState)PlayerPrefs.GetInt(id + "_" + LevelMetric.Lock, 0);
		if (state == LevelState.Locked) {			
			int index = GetLevelIndex(id);
			
			// make sure this level exists 
			LevelDescription lvl = GetLevelDescription(id);
			if (lvl == null) {
				Debug.Log("Could not find level " + id );
				return LevelState.Locked;
			}
			
			// if this is the starting level, unlock it
			if (lvl.requirementLevelId == null || lvl.requirementLevelId == string.Empty) {
				return LevelState.Unlocked;
			}
			
			// If the level has been completed and enough collectables have been found then unlock it. (Part of new game progression)
			if (GetLockState(lvl.requirementLevelId) == LevelState.Completed && GetTotalCollectablesFound() >= lvl.collectablesRequired) {
				return LevelState.Unlocked;
			}
			
			// check to see if the level has been unlocked via an item
			VirtualGood unlockItem = StorePackages.GetLevelUnlockItem(index);
			if (unlockItem != null && GameStore.Singleton.GetItemBalance(unlockItem.ItemId) > 0) {
				return LevelState.Unlocked;
			}
		}

		return state;
	}

	// the current mastery level for this level 
	public LevelMastery GetMastery(string levelId = "")
	{
		string id = levelId != string.Empty ? levelId : currentLevelId;
		return (LevelMastery)PlayerPrefs.GetInt(id + "_" + LevelMetric.Mastery, -1);
	}

	// Find the next level that is unlocked but not completed 
	public string GetNextIncompleteLevelId()
	{
		// Returns the first level whose state evaluates to Unlocked, in component order; null when
		// every level is Locked or Completed.
		for (int i = 0; i < levels.Length; ++i) {
			LevelDescription lvl = levels[i];
			LevelState lockState = GetLockState(lvl.levelId);	
			if (lockState == LevelState.Unlocked) {
				return lvl.levelId;
			}
		}
		return null;
	}

	public int GetTotalCollectablesFound()
	{
		int total = 0;
		for (int i = 0; i < levels.Length; ++i) {
			LevelDescription lvl = levels[i];
			string collectables = GetStatString(LevelMetric.Collectables, lvl.levelId);
			// Each character of the stored string counts as one collectable, whatever the
			// characters are.
			total += collectables.Length;
		}

		return total;
	}

	public bool[] GetCollectablesFound()
	{
		int total = 0;
		for (int i = 0; i < levels.Length; ++i) {
			LevelDescription lvl = levels[i];
			// Each level gets a slice of collectableCount slots in the flat array, in level order.
			total += lvl.collectableCount;
		}

		// start with an empty array
		bool[] collectables = new bool[total];

		int index = 0;
		for (int i = 0; i < levels.Length; ++i) {
			LevelDescription lvl = levels[i];
			string found = GetStatString(LevelMetric.Collectables, lvl.levelId);

			// convert string to array
			for (int j = 0; j < found.Length; ++j) {
				int val;
				// Each digit is the index of a found slot in that level's slice, as Collectable
				// saves them; other characters are skipped.
				if (int.TryParse(found[j].ToString(), out val)) {
					collectables[val + index] = true;
				}
			}
			index += lvl.collectableCount;
		}

		return collectables;
	}


	/// <summary>
	/// For PlayerPrefs saved to disk
	/// </summary>
	public void SaveChanges()
	{
		// PlayerPrefs writes are otherwise flushed only when the app quits.
		PlayerPrefs.Save();
	}
	#endregion

	#region Level Functionality
	
	// a level speed scale that can be used to maintain smoothness
	public float LevelSpeed
	{
		get 
		{
			// FindObjectOfType searches the whole scene on every read; cache the result in hot
			// paths.
			Level lvl = FindObjectOfType(typeof(Level)) as Level;
			return (lvl != null) ? lvl.timeRate : 1f;
		}
	}

	public Vector3 LevelStartPosition
	{
		get 
		{
			Level lvl = FindObjectOfType(typeof(Level)) as Level;
			return (lvl != null) ? lvl.LevelStartPosition : Vector3.zero;
		}
	}

	public LevelContinued LevelEnd
	{
		get 
		{
			return FindObjectOfType(typeof(LevelContinued)) as LevelContinued;
		}
	}

	public Vector3 LevelEndPosition
	{
		get 
		{
			LevelContinued cont = LevelEnd;
			if (cont) {
				return cont.transform.position;
			}
			return Vector3.zero;
		}
	}

	public Quaternion CurrentLevelStartRotation
	{
		get 
		{
			Level lvl = FindObjectOfType(typeof(Level)) as Level;
			return (lvl != null) ? lvl.LevelStartRotation : Quaternion.identity;
		}
	}
	
	public void ShowSpawnEffect()
	{
		Level lvl = FindObjectOfType(typeof(Level)) as Level;
		if (lvl != null) {
			lvl.ShowSpawnEffect();
		}
		
		EventManager.TriggerLevelSpawn();
	}
	
	public bool IsOnFirstLevel
	{
		get 
		{
			string nextLevel = Singleton.GetNextIncompleteLevelId();
			// False when no level is unlocked: the null id maps to -1.
			return Singleton.GetLevelIndex(nextLevel) == 0;
		}
	}

	public bool IsMinigame
	{
		get 
		{
			for (int i=0; i < minigameScenes.Length; ++i){
				if (Application.loadedLevelName == minigameScenes[i]) {
					return true;
				}
			}
			return false;
		}
	}
	
	// Is the current level a cinematic?
	public bool IsCinematic
	{
		get 
		{
			string id = "Cinematic";
			return Application.loadedLevelName.Contains(id);
		}
	}
	
	public bool IsHyperspace
	{
		get
		{
			string id = "Hyperspace";
			return Application.loadedLevelName.Contains(id);
		}
	}

	public bool IsDailyChallenge
	{
		get 
		{
			string id = "DailyChallenge";
			if (currentLevelId != null) {
				return currentLevelId.Contains(id);
			}
			return Application.loadedLevelName.Contains(id);
		}
	}

	public bool IsRunnerStart
	{
		get
		{
			// Cinematic scenes still count as runner starts.
			return !(IsMinigame || IsHyperspace);
		}
	}
	#endregion
}
}
