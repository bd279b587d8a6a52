/*
 * Bootstraps a session. Awake hides the plugin objects and picks the game name and platform. Start
 * registers the instance, loads tables and the profile, and starts statistics for one platform.
 * StartGame, called later from elsewhere, restores the saved state, applies version compensation,
 * raises gameLoaded, re-enables the plugins and saves at once. From then on, pausing the app saves
 * again. killLoader later clears waitLoad and removes the preloader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Game : MonoBehaviour
{
    public static Game instance = null;
    public GameObject[] pluginsOnGameStart;

    public static event PlayerItemsHandler gameLoaded = null;
    /// <summary>
    /// Only Awake assigns this, for the data-path case; otherwise it keeps the enum's default
    /// value.
    /// </summary>
    public static PlatformTypes platform;
    private bool firstLoad = true;

    private void Awake ()
    {
        // Turn off any 'Plugin' objects until the game has started
        foreach (GameObject plugin in this.pluginsOnGameStart)
        {
            // Null entries are skipped, and only active objects are switched off; StartGame
            // re-activates every non-null entry.
            if ((plugin != null) && (plugin.activeSelf == true))
            {
                plugin.SetActive(false);
            }
        }
        
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Game.gameName = Game.IOS_RESORT_NAME;
        }
        else 
        {
            // A marker substring in the data path selects the alternate store name and platform;
            // iPhone builds are checked first and never reach this test.
            if (Application.dataPath.Contains("amazon"))
            {
                Game.gameName = Game.AMAZON_RESORT_NAME;
                Game.platform = PlatformTypes.AMAZON;
            }
            else
            {
                Game.gameName = Game.ANDROID_RESORT_NAME;
            }
        }
    }

    public void Start ()
    {
        Game.instance = this;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Tables.instance.LoadTables(false);
        Profile.Load("Resort");
        if (Game.platform == PlatformTypes.AMAZON)
        {
            base.StartCoroutine(StatisticsCollector.Init(Game.platform.ToString() + ":" + Game.gameName));
        }
    }

    public void StartGame ()
    {
        Debug.Log("Start game " + Time.time);

        // The finally block runs versionUpdate and sets Profile.loaded even when a restore step
        // throws. The exception still propagates, so the rest of StartGame (logging, gameLoaded,
        // plugins, save) is skipped.
        try
        {   
            FBProc.instance.unSerialize();
            Friends.instance.unSerialize();
            Player.Unserialize();
            ShopTable.Load();
            PlayerEntities.Unserialize();
            PlayerItems.Unserialize();
            StoryList.Unserialize();
        }
        finally
        {
            Game.versionUpdate();
            Profile.loaded = true;
        }

        NerdFlurry.log("Logged in", NerdFlurry.totalTime(), true);
        Player.checkNewDay();
        doGameLoaded();

        foreach (GameObject plugin in this.pluginsOnGameStart)
        {
            if (plugin != null)
            {
                plugin.SetActive(true);
            }
        }
        
        TapJoyInit.init();
        // The handler is attached before the immediate save below, so that save already reaches
        // it.
        Profile.saveDoneHandler += new PlayerItemsHandler(Friends.instance.saveDoneHandler);
        Profile.instance.SaveNow(true, true);
    }

    private void OnApplicationPause (bool paused)
    {
        // Pausing before StartGame has set Profile.loaded saves nothing, so an unloaded profile
        // cannot be written over.
        if (paused && Profile.loaded)
        {
            Profile.instance.SaveNow(true, false);
        }
    }

    public void killLoader ()
    {
        base.StartCoroutine(this.killLoaderRout());
    }

    private IEnumerator killLoaderRout ()
    {
        // waitLoad stays true for one more second; Hotel.FixedUpdate does no level checks until it
        // clears.
        yield return new WaitForSeconds(1f);
        Game.waitLoad = false;
        PreloaderMC.instance.Destroy();
        PreloaderMC.instance = null;
    }

    public static void doGameLoaded ()
    {
        // An event with no subscribers is null, so raising it without this check would throw.
        if (Game.gameLoaded != null)
        {
            Game.gameLoaded();
        }
    }

    public static void versionUpdate ()
    {
        // Profiles older than 0.15 get three of each listed item by level. Level 13 gets only
        // pumpkin; level 14 gets tomato; level 16 gets tomato and chili.
        if (Profile.gameVersion < 0.15f)
        {
            if (Player.instance.level == 13)
            {   
                PlayerItems.AddItem("pumpkin", 3, null, true);
            }
            if (Player.instance.level >= 14)
            {
                PlayerItems.AddItem("tomato", 3, null, true);
            }
            if (Player.instance.level >= 15)
            {
                PlayerItems.AddItem("chili", 3, null, true);
            }
        }
    }

    public static bool waitLoad = true;
    public static float version = 1.15f;
    public static string gameName = "eden_google";
    public static string ANDROID_RESORT_NAME = "eden_google";
    public static string AMAZON_RESORT_NAME = "com.amazonforanj.edendays";
    public static string IOS_RESORT_NAME = "mac.edendays";
}
