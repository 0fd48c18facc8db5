/*
 * Persistent game controller that ties together start-up, focus changes, analytics and remote
 * tuning. Awake publishes the instance and flags low performance. Start begins music, keeps the
 * object across scene loads, hooks the Game Center login callback, registers iOS notifications,
 * starts the tunables download and then loads the main scene. Losing focus pauses an active run,
 * schedules a reminder and saves GameData and the mission registry, while regaining focus checks
 * days absent and clears reminders. Downloaded tunables are written into GameData's static fields
 * with floors and ceilings applied, or replaced by defaults on any failure.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

public class Game : MonoBehaviour
{
    public bool looping { get; set; }
    public bool playingAgain { get; set; }
    public bool viewedIntro { get; set; }
    /// <summary>
    /// Only Awake assigns this inside the class, so it is fixed once the object has woken.
    /// </summary>
    public bool lowPerformance { get; private set; }
    
    /// <summary>
    /// Points at the last Game to run Awake; it is null before any has.
    /// </summary>
    public static Game instance
    {
        get
        {
            return mInstance;
        }
    }
    
    private static Game mInstance;
    
    
    private void Awake()
	{
		// Assigned in Awake rather than Start so other scripts can already use instance in their
		// own Start methods.
		mInstance = this;

        // Detecting low performance based on screen resolution - can use more advanced
        // algorithms if necessary, see https://docs.unity3d.com/ScriptReference/SystemInfo-graphicsDeviceVersion.html
        float maxDimension = Mathf.Max(Screen.width, Screen.height);
        // Only the larger side counts: 1024x768 gives 1024 and is flagged low performance, while
        // 1136x640 gives 1136 and is not.
        if(maxDimension < 1025)
        {
            lowPerformance = true;
        }
	}
    
    private void Start()
    {   
        SoundManager.instance.PlayMusic("Move Forward", true);
        
        // Keeps this object, and with it the focus handling and FPS counter, alive when the scene
        // load below replaces the current scene.
        DontDestroyOnLoad(gameObject);
        
        // Subscribed before Login is called below, so a login that succeeds during start-up still
        // reaches OnGameCenterLoginSucceeded.
        EMGameCenterService.instance.loginSucceeded += OnGameCenterLoginSucceeded;
        
        LocalNotificationsSetup();
        
        // Runs asynchronously; until it finishes, GameData's tunable statics keep whatever values
        // they already had.
        StartCoroutine(GetServerTunables());
        
        if(GameData.instance.gameCenterLoginOnStart)
        {
            EMGameCenterService.instance.Login();
        }
        
        // Boots into the scene named Scene when the game is started from any other scene.
        if(SceneManager.GetActiveScene().name != "Scene")
        {
            SceneManager.LoadScene("Scene");
        }
	}
    
    /// <summary>
    /// On a login while gameCenterLoginOnStart is still false, the stored high score is reported.
    /// The flag is then set, so later launches log in automatically from Start and skip the report.
    /// </summary>
    private void OnGameCenterLoginSucceeded()
    {
        if(!GameData.instance.gameCenterLoginOnStart)
        {
            EMGameCenterService.instance.ReportScore(GameData.instance.highScore, "YOUR_LEADERBOARD_ID");
        }

        RegisterUnregisteredAchievements();
    
        GameData.instance.gameCenterLoginOnStart = true;
    }
    
    // Due to the GC100 wipeout bug, we need to unlock additional achievements that the player has already unlocked
    private void RegisterUnregisteredAchievements()
    {
        // DailyMissionRegistry contains all possible achievements
        for(int i = 0; i < DailyMissionRegistry.instance.missions.Length; i++)
        {
            DailyMission mission = DailyMissionRegistry.instance.missions[i];
            if(!mission.IsAchievement())
            {
                continue;
            }

            // Only achievement missions that are complete locally and not yet unlocked on the
            // service are sent, so achievements that are already unlocked are skipped on every
            // login.
            if(mission.isComplete && !EMGameCenterService.instance.IsAchievementUnlocked(mission.achievementId))
            {
                EMGameCenterService.instance.UnlockAchievement(mission.achievementId);   
            }
        }
    }
	
	/// <summary>
	/// Returns at once in the macOS editor, so pausing, notifications and saving do not happen
	/// there on a focus change.
	/// </summary>
	void OnApplicationFocus(bool focus) 
	{
        if(Application.platform == RuntimePlatform.OSXEditor)
        {
            return;
        }
        
        if (focus)
        {
            DailyMissionRegistry.instance.CheckDaysAbsent();
            
            LocalNotificationsGameGainedFocus();
        } 
        else 
        {
            // The run counts as active only when an object named Scene exists and its
            // LevelDirector reports isGameActive; only then is the pause menu shown.
            bool gameActive = GameObject.Find("Scene") != null && GameObject.Find("Scene").GetComponent<LevelDirector>().isGameActive;
            if(gameActive)
            {
                GameplayUI.instance.ShowMenu("MenuPause");
            }
            
            LocalNotificationsGameLostFocus();
            
            // Saving on focus loss stores progress when the app is backgrounded.
            GameData.instance.Save();
            DailyMissionRegistry.instance.Save();
        }
    }
    
    /// <summary>
    /// Frames counted and seconds accumulated in the current one-second window.
    /// </summary>
    private int mFPS;
    private float mFPSTimer;
    
    void Update() 
    {
        UpdateFPS();
    }
    
    private void UpdateFPS() 
    {
        mFPS++;
        mFPSTimer += Time.deltaTime;
        // At 60 frames over 1.01 seconds the label reads FPS: 60. The timer resets to zero, so the
        // extra 0.01 s is dropped rather than carried into the next window.
        if (mFPSTimer >= 1) 
        {
            // The label is found by name once per window; when no object named FPS exists, the
            // counters are still reset.
            GameObject fpsText = GameObject.Find("FPS");
            if(fpsText != null)
            {
                fpsText.GetComponent<UnityEngine.UI.Text>().text = "FPS: " + mFPS;
            }
            
            mFPS = 0;
            mFPSTimer = 0;
        }
    }
    
    /// <summary>
    /// vars is read as alternating key and value pairs: ("end", "score", 120, "coins", 5) sends
    /// {score: 120, coins: 5}. Keys must be strings and must differ, because Dictionary.Add throws
    /// on a repeated key.
    /// </summary>
    public void SendAnalyticEventWithParameters(string eventName, params object[] vars)
    {
        if(vars == null || vars.Length == 0)
        {
            SendAnalyticEvent(eventName);
            return;
        }
        
        Dictionary<string, object> eventParameters = new Dictionary<string, object>();
        
        for(int i = 0; i < vars.Length; i += 2)
        {
            eventParameters.Add((string)vars[i], vars[i + 1]);
        }
        
        Analytics.CustomEvent(eventName, eventParameters);
    }
    
    public void SendAnalyticEvent(string eventName)
    {
        Analytics.CustomEvent(eventName, null);
    }
    
    public void SendAnalyticEvent(string eventName, string param, object value)
    {
        Dictionary<string, object> eventParameters = new Dictionary<string, object>();
        eventParameters.Add(param, value);
        Analytics.CustomEvent(eventName, eventParameters);
    }

    private void LocalNotificationsSetup()
    {
        UnityEngine.iOS.NotificationServices.RegisterForNotifications(UnityEngine.iOS.NotificationType.Alert | UnityEngine.iOS.NotificationType.Badge | UnityEngine.iOS.NotificationType.Sound);
    }

    private void LocalNotificationsGameGainedFocus()
    {
        UnityEngine.iOS.NotificationServices.CancelAllLocalNotifications();
        UnityEngine.iOS.NotificationServices.ClearLocalNotifications();
    }
    
    private void LocalNotificationsGameLostFocus()
    {
        // One reminder a day after the player leaves; regaining focus cancels it.
        if(GameData.instance.notificationsEnabled)
        {
            UnityEngine.iOS.LocalNotification notification = new UnityEngine.iOS.LocalNotification();
            // Fires one day after the moment focus is lost, measured in local time.
            notification.fireDate = System.DateTime.Now.AddDays(1);
            notification.alertBody = EMLocalizedText.Get("[NOTIFICATION_REMINDER]");
            UnityEngine.iOS.NotificationServices.ScheduleLocalNotification(notification);
        }
    }

    public void PlayButtonSFX()
    {
        SoundManager.instance.PlayEffect("Pop", false);
    }
    
    /// <summary>
    /// Expects at least eight space-separated fields: common, uncommon, rare and reroll costs,
    /// video reward, difficulty cap, difficulty increase and a 1/0 flag, plus an optional ninth
    /// test flag.
    /// </summary>
    public IEnumerator GetServerTunables()
    {
        WWW wwwRequest = new WWW("https://www.tunables.example/rrsetup.txt");
        
        yield return wwwRequest;
        
        if(wwwRequest.error == null)
        {
            try
            {
                // Empty entries are kept, so a doubled space shifts every later field by one
                // position.
                string[] components = wwwRequest.text.Split(new string[] { " " }, System.StringSplitOptions.None);
                
                GameData.kCommonCost = int.Parse(components[0]);
                GameData.kUncommonCost = int.Parse(components[1]);
                GameData.kRareCost = int.Parse(components[2]);
                GameData.kRerollCost = int.Parse(components[3]);
                GameData.kVideoReward = int.Parse(components[4]);
                // Invariant culture makes 1.5 parse the same way whatever the device locale.
                GameData.kDifficultyCap = float.Parse(components[5], System.Globalization.CultureInfo.InvariantCulture);
                GameData.kDifficultyIncrease = float.Parse(components[6], System.Globalization.CultureInfo.InvariantCulture);
                GameData.kKukuUnlocked = (int.Parse(components[7]) == 1);
                
                // Read only when a ninth field exists. A value of 1 adds 50000 coins, turns on
                // DailyMission.testMode and reloads the mission registry.
                bool test = components.Length > 8 && int.Parse(components[8]) == 1;
                if(test)
                {
                    GameData.instance.coins += 50000;
                    DailyMission.testMode = true;
                    DailyMissionRegistry.instance.Load();
                }

                // Just in case the serverside tunables servers don't create an exploit of some kind for people
                // to play the game without playing it by setting the difficulty cap to 1 or something
                GameData.kCommonCost = Mathf.Max(GameData.kCommonCost, 50);
                // Costs get floors and the video reward a ceiling. For example, costs of 100 1000
                // 4000 50 become 100 1000 5000 100, and a reward of 3000 becomes 2000;
                // kKukuUnlocked is not clamped.
                GameData.kUncommonCost = Mathf.Max(GameData.kUncommonCost, 500);
                GameData.kRareCost = Mathf.Max(GameData.kRareCost, 5000);
                GameData.kRerollCost = Mathf.Max(GameData.kRerollCost, 100);
                GameData.kVideoReward = Mathf.Min(GameData.kVideoReward, 2000);
                GameData.kDifficultyCap = Mathf.Max(GameData.kDifficultyCap, 1.25f);
                // The floor works out to 0.0005625, a quarter of the default 0.00225.
                GameData.kDifficultyIncrease = Mathf.Max(GameData.kDifficultyIncrease, 0.000225f * 2.5f);
            }
            catch(System.Exception)
            {
                // Just in case something goes wrong with string parsing while setting game variables
                SetupDefaultServerTunables();
            }
        }
        else
        {
            // On a request error, the fields stay as they were until this call sets every tunable
            // to its default.
            SetupDefaultServerTunables();
        }
    }

    /// <summary>
    /// Also reached when parsing throws, which can happen after some fields were already assigned;
    /// these values overwrite all eight.
    /// </summary>
    private void SetupDefaultServerTunables()
    {
        Debug.Log("Couldn't connect to server; using default values");

        GameData.kCommonCost = 200;
        GameData.kUncommonCost = 2000;
        GameData.kRareCost = 15000;
        GameData.kRerollCost = 1000;
        GameData.kVideoReward = 100;
        GameData.kDifficultyCap = 1.75f;
        GameData.kDifficultyIncrease = 0.00225f;
        GameData.kKukuUnlocked = false;
    }
}
