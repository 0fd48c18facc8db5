/*
 * Holds the player's persistent state along with the remotely tuned constants. Awake publishes the
 * instance and calls Load, which reads each value from PlayerPrefs with a default, makes sure item
 * 0 is unlocked for both characters and launchers, and resets the session count when the stored
 * version differs from kCurrentVersion. Save writes the same keys back and flushes them. Unlocking
 * a new item saves at once, while the other setters change only memory until Save runs. The static
 * cost, reward and difficulty fields are filled by Game's tunables download rather than stored
 * here.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameData : MonoBehaviour
{
    /// <summary>
    /// Null until Awake runs, so scripts that read instance earlier get null.
    /// </summary>
    private static GameData mInstance = null;
    
    public static GameData instance
    {
        get
        {
            return mInstance;
        }
    }
    
    // Game
    public int coins
    {
        get
        {
            return mCoins;
        }
        set
        {
            // Negative values clamp to 0, so taking more coins than the player holds leaves 0
            // rather than a debt.
            mCoins = Mathf.Max(0, value);
        }
    }
    public int coinsThisRun { get; set; }
    public int score { get; set; }
    public int highScore { get; set; }
    public int lastScore { get; set; }
    public float playtimeThisRun { get; set; }
    public int replays { get; set; }
    
    // Settings
    public bool notificationsEnabled { get; set; }
    public bool sfxEnabled { get; set; }
    public bool musicEnabled { get; set; }
    
    // Customization
    public int chosenCharacter { get; set; }
    public int chosenLauncher { get; set; }
    public int chosenCharacterAtRunStart { get; set; }
    public int chosenLauncherAtRunStart { get; set; }
    /// <summary>
    /// Unlocked ids. Load adds 0 if it is missing, and -1 counts as unlocked without being stored.
    /// </summary>
    private List<int> mUnlockedCharacters = new List<int>();
    private List<int> mUnlockedLaunchers = new List<int>();
    
    // General
    public bool gameCenterLoginOnStart { get; set; }
    
    public int lastRateDialogVersion { get; set; }
    /// <summary>
    /// Private, and touched only by Load and Save for the version check.
    /// </summary>
    private int lastPlayedVersion { get; set; }
    public int sessionsPlayedThisVersion { get; set; }

    public bool newDailies { get; set; }
    public bool newPurchases { get; set; }
    
    public bool hudlessPlay { get; set; }
    
    // Tutorial
    public bool tutorialFinished { get; set; }
    public bool firstRocketFired { get; set; }
    
    // Missions
    public List<DailyMission> missionsCompleteThisRun
    {
        get
        {
            return mMissionsCompleteThisRun;
        }
    }
    
    private List<DailyMission> mMissionsCompleteThisRun = new List<DailyMission>();
    public float maxHeight { get; set; }
    public int maxLoops { get; set; }
    public int numLoopsThisRun { get; set; }
    public bool finishLineCreatedThisRun { get; set; }
    
    /// <summary>
    /// Raising this makes the next Load reset sessionsPlayedThisVersion to 0.
    /// </summary>
    public const int kCurrentVersion = 2;

    // Remotely controls various tunable parameters
    private int mScoreMultiplier;
    public int scoreMultiplier
    {
        get
        {
            return mScoreMultiplier;
        }
        set
        {
            // Clamped to the range 1 to 5: 0 becomes 1 and 8 becomes 5. The backing field stays 0
            // until Load assigns it.
            mScoreMultiplier = Mathf.Max(1, value);
            mScoreMultiplier = Mathf.Min(5, mScoreMultiplier);
        }
    }
    private int mCoinMultiplier;
    public int coinMultiplier
    {
        get
        {
            return mCoinMultiplier;
        }
        set
        {
            // Same 1 to 5 clamp as scoreMultiplier.
            mCoinMultiplier = Mathf.Max(1, value);
            mCoinMultiplier = Mathf.Min(5, mCoinMultiplier);
        }
    }
    private int mCoins;
    /// <summary>
    /// These statics are not written by Save and stay zero until Game's tunables code assigns them.
    /// </summary>
    public static int kCommonCost;
    public static int kUncommonCost;
    public static int kRareCost;
    public static int kRerollCost;
    public static int kVideoReward;
    public static float kDifficultyCap;
    public static float kDifficultyIncrease;
    
    /// <summary>
    /// Taken from the eighth tunables field: 1 sets it, any other number clears it, and the
    /// defaults clear it.
    /// </summary>
    public static bool kKukuUnlocked;
    
    private void Awake()
	{
		mInstance = this;
        
        // Load runs here so instance already carries the saved values when other scripts reach
        // their Start.
        Load();
	}
    
    public void UnlockCharacter(int character)
    {
        // Negative ids are ignored; -1 already counts as unlocked through IsCharacterUnlocked.
        if(character < 0)
        {
            return;
        }
        
        // An id already present is neither added again nor saved; a new id is saved immediately.
        if(!mUnlockedCharacters.Contains(character))
        {
            mUnlockedCharacters.Add(character);
            Save();
        }
    }
    
    public bool IsCharacterUnlocked(int character)
    {
        // Default character
        if(character == -1)
        {
            return true;
        }
        
        return mUnlockedCharacters.Contains(character);
    }
    
    public void UnlockLauncher(int launcher)
    {
        if(launcher < 0)
        {
            return;
        }

        if(!mUnlockedLaunchers.Contains(launcher))
        {
            mUnlockedLaunchers.Add(launcher);
            Save();
        }
    }
    
    public bool IsLauncherUnlocked(int launcher)
    {
        // Default launcher
        if(launcher == -1)
        {
            return true;
        }
        
        return mUnlockedLaunchers.Contains(launcher);
    }
    
    /// <summary>
    /// Any item type other than Character is looked up as a launcher.
    /// </summary>
    public bool IsItemUnlocked(UnlockableData.UnlockableItem item)
    {
        if(item.type == UnlockableData.UnlockableItemType.Character)
        {
            return IsCharacterUnlocked(item.identifier);
        }
        else
        {
            return IsLauncherUnlocked(item.identifier);
        }
    }
    
    /// <summary>
    /// Writes each persisted field and then flushes. Run values such as score, coinsThisRun,
    /// playtimeThisRun and the mission list are not stored.
    /// </summary>
    public void Save()
    {
        PlayerPrefs.SetInt ("coins", coins);
        
        PlayerPrefs.SetInt("notificationsEnabled", notificationsEnabled ? 1 : 0);
        PlayerPrefs.SetInt("musicEnabled", musicEnabled ? 1 : 0);
        PlayerPrefs.SetInt("sfxEnabled", sfxEnabled ? 1 : 0);
        
        // Lists are stored as strings through DataHelper, and Load turns them back with
        // StringToIntArray.
        PlayerPrefs.SetString("unlockedCharacters", DataHelper.IntArrayToString(mUnlockedCharacters));
        PlayerPrefs.SetString("unlockedLaunchers", DataHelper.IntArrayToString(mUnlockedLaunchers));
        PlayerPrefs.SetInt("chosenCharacter", chosenCharacter);
        PlayerPrefs.SetInt("chosenLauncher", chosenLauncher);
        
        PlayerPrefs.SetInt("highScore", highScore);
        PlayerPrefs.SetInt("lastScore", lastScore);
        
        PlayerPrefs.SetInt("scoreMultiplier", scoreMultiplier);
        PlayerPrefs.SetInt("coinMultiplier", coinMultiplier);
        
        PlayerPrefs.SetInt("gcLoginOnStart", gameCenterLoginOnStart ? 1 : 0);
        
        PlayerPrefs.SetInt("lastRateDialogVersion", lastRateDialogVersion);
        PlayerPrefs.SetInt("sessionsPlayedThisVersion", sessionsPlayedThisVersion);
        // Stores the version that Load may have just set, so after one Save later loads at the
        // same version keep the session count.
        PlayerPrefs.SetInt("lastPlayedVersion", lastPlayedVersion);

        PlayerPrefs.SetInt("newDailies", newDailies ? 1 : 0);
        PlayerPrefs.SetInt("newPurchases", newPurchases ? 1 : 0);
        
        PlayerPrefs.SetInt("tutorialFinished", tutorialFinished ? 1 : 0);
        
        PlayerPrefs.SetFloat("maxHeight", maxHeight);
        PlayerPrefs.SetInt("maxLoops", maxLoops);

        PlayerPrefs.Save();
    }
    
    public void Load()
    {
        // A missing key gives a new player 200 coins, which also passes through the non-negative
        // clamp.
        coins = PlayerPrefs.GetInt ("coins", 200);

        notificationsEnabled = PlayerPrefs.GetInt("notificationsEnabled", 1) == 1;
        musicEnabled = PlayerPrefs.GetInt("musicEnabled", 1) == 1;
        sfxEnabled = PlayerPrefs.GetInt("sfxEnabled", 1) == 1;
        
        // A missing key defaults to the string "0", which holds only item 0.
        mUnlockedCharacters = DataHelper.StringToIntArray(PlayerPrefs.GetString("unlockedCharacters", "0"));
        mUnlockedLaunchers = DataHelper.StringToIntArray(PlayerPrefs.GetString("unlockedLaunchers", "0"));
        chosenCharacter = PlayerPrefs.GetInt("chosenCharacter", 0);
        chosenLauncher = PlayerPrefs.GetInt("chosenLauncher", 0);

        highScore = PlayerPrefs.GetInt("highScore", 0);
        lastScore = PlayerPrefs.GetInt ("lastScore", 0);
        
        // Stored values outside 1 to 5 are clamped again by the setters.
        scoreMultiplier = PlayerPrefs.GetInt("scoreMultiplier", 1);
        coinMultiplier = PlayerPrefs.GetInt("coinMultiplier", 1);
        
        gameCenterLoginOnStart = PlayerPrefs.GetInt("gcLoginOnStart", 0) == 1;
        
        lastRateDialogVersion = PlayerPrefs.GetInt("lastRateDialogVersion", 0);
        sessionsPlayedThisVersion = PlayerPrefs.GetInt("sessionsPlayedThisVersion", 0);
        lastPlayedVersion = PlayerPrefs.GetInt("lastPlayedVersion", 0);

        newDailies = PlayerPrefs.GetInt("newDailies", 0) == 1;
        newPurchases = PlayerPrefs.GetInt("newPurchases", 0) == 1;

        tutorialFinished = PlayerPrefs.GetInt("tutorialFinished", 0) == 1;
        
        maxHeight = PlayerPrefs.GetFloat("maxHeight", 0);
        maxLoops = PlayerPrefs.GetInt("maxLoops", 0);

        // Unassigned game object is default character/launcher
        if(!mUnlockedCharacters.Contains(0))
        {
            mUnlockedCharacters.Add(0);
        }

        if(!mUnlockedLaunchers.Contains(0))
        {
            mUnlockedLaunchers.Add(0);
        }
        
        // For example, a save from version 1 loads with lastPlayedVersion 1, so
        // sessionsPlayedThisVersion becomes 0 and lastPlayedVersion becomes 2. The change is
        // stored only on the next Save.
        if(lastPlayedVersion != GameData.kCurrentVersion)
        {
            sessionsPlayedThisVersion = 0;
            lastPlayedVersion = GameData.kCurrentVersion;
        }
    }
    
    /// <summary>
    /// Deletes the progress keys and then reloads their defaults. The notification, music, sound
    /// and gcLoginOnStart keys are not deleted, so those settings carry over.
    /// </summary>
    public void ClearSaveGame()
    {
        PlayerPrefs.DeleteKey("coins");
        PlayerPrefs.DeleteKey("unlockedCharacters");
        PlayerPrefs.DeleteKey("unlockedLaunchers");
        PlayerPrefs.DeleteKey("chosenCharacter");
        PlayerPrefs.DeleteKey("chosenLauncher");
        PlayerPrefs.DeleteKey("highScore");
        PlayerPrefs.DeleteKey("lastScore");
        PlayerPrefs.DeleteKey("scoreMultiplier");
        PlayerPrefs.DeleteKey("coinMultiplier");
        PlayerPrefs.DeleteKey("lastRateDialogVersion");
        PlayerPrefs.DeleteKey("sessionsPlayedThisVersion");
        PlayerPrefs.DeleteKey("lastPlayedVersion");
        PlayerPrefs.DeleteKey("newDailies");
        PlayerPrefs.DeleteKey("newPurchases");
        PlayerPrefs.DeleteKey("tutorialFinished");
        PlayerPrefs.DeleteKey("maxHeight");
        PlayerPrefs.DeleteKey("maxLoops");

        // Resets the in-memory values to defaults and adds item 0 back to both lists.
        Load();
    }
    
    /// <summary>
    /// Counts both lists including their default 0 entries, so a fresh save returns 2.
    /// </summary>
    public int NumUnlocks()
    {
        return mUnlockedCharacters.Count + mUnlockedLaunchers.Count;
    }
    
    /// <summary>
    /// Returns the live list, so a caller's change alters state at once but reaches PlayerPrefs
    /// only on the next Save.
    /// </summary>
    public List<int> unlockedCharacters
    {
        get
        {
            return mUnlockedCharacters;
        }
    }
    
    public List<int> unlockedLaunchers
    {
        get
        {
            return mUnlockedLaunchers;
        }
    }
}
