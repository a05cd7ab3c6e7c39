/*
 * Sends Unity Analytics custom events for gameplay, store and editor actions, plus timed sessions
 * for locations, the course editor and the whole app. The timers live in static fields, so the
 * static methods work from anywhere. The component, kept across scene loads, handles app pause,
 * resume and quit. Each timer pairs a start time from Time.realtimeSinceStartup with a count of
 * accumulated whole seconds. Pausing adds the elapsed part, and resuming resets the start to now,
 * so paused time is left out.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;

public class TrackingEvents : MonoBehaviour
{
    private const string courseEndedEventID = "courseEnded";
    private const string locationTimeEventID = "locationTime";
    private const string editorEventID = "courseCreated";
    private const string sessionTimeEventID = "totalSessionTime";
    private const string editorEditCreateCountEventID = "editorTotalEdits";

    // ---GliccCoins---
    private const string decorationBoughtEventID = "decorationBought";
    private const string storeItemBoughtEventID = "storeItemBought";
    private const string shopOpenedEventID = "shopOpened";

    // ---HorseAge---
    private const string horseRenamedEventID = "horseRenamed";

    // --- Faith&Hope---
    private const string doublePointsEventID = "doublePoints";

    // --- Horse Interactions---
    private const string horseFedEventID = "horseFed";
    private const string horseStrokeEventID = "horseStroke";
    private const string horseBrushedEventID = "horseBrushed";

    private const string locationID = "location";
    private const string elapsedTimeID = "time";
    private const string obstaclesNamesID = "obstaclesNames";
    private const string countID = "count";
    private const string decorationNameID = "decoration";
    private const string storeItemID = "storeItem";
    private const string isUserID = "isUser";
    private const string courseIndexID = "courseIndex";
    private const string starsID = "stars";
    private const string timesBrakedID = "timesBraked";

    private static float startLocationTime = 0f;
    private static float startEditorCreateTime = 0f;
    private static float startTotalSessionTime = 0f;

    /// <summary>
    /// These counts are whole seconds; each addition casts to int, so 2.9 seconds adds 2.
    /// </summary>
    private static int currentLocationSeconds = 0;
    private static int currentEditorSeconds = 0;
    private static int totalSessionTime = 0;
    private static int totalEditsCount = 0;

    /// <summary>
    /// The location recorded by StartLocationSession and reported by StopLocationSession.
    /// </summary>
    private static string currentLocation = string.Empty;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        // Session time is measured from this component's Awake.
        startTotalSessionTime = Time.realtimeSinceStartup;
    }

    void Start()
    {
        // Purchases reported by the store arrive through StoreItemBoughtEvent.
        Store.IngameStore.PurchaseCallback += StoreItemBoughtEvent;
    }
    
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // On pause, the time since each start is banked; all three timers are updated whether
            // or not a location or editor session is active.
            currentLocationSeconds += (int)(Time.realtimeSinceStartup - startLocationTime);
            currentEditorSeconds += (int)(Time.realtimeSinceStartup - startEditorCreateTime);
            totalSessionTime += (int)(Time.realtimeSinceStartup - startTotalSessionTime);
        }
        else
        {
            // On resume the start times move to now, so the paused interval is not counted.
            float now = Time.realtimeSinceStartup;
            startLocationTime = now;
            startEditorCreateTime = now;
            startTotalSessionTime = now;
        }
    }

    void OnApplicationQuit()
    {
        // Adds the time since the last start, from Awake or a resume, before sending.
        totalSessionTime += (int)(Time.realtimeSinceStartup - startTotalSessionTime);
        var targetData = new Dictionary<string, object>();
        targetData.Add(elapsedTimeID, totalSessionTime);

        Analytics.CustomEvent(sessionTimeEventID, targetData);
        // The dictionary is cleared and reused for the second event.
        targetData.Clear();

        targetData.Add(countID, totalEditsCount);
        Analytics.CustomEvent(editorEditCreateCountEventID, targetData);
    }

    public static void CourseFinishedEvent(string location, bool isUser, int courseIndex, int obtainedStars, int numberOfBrakeInputs)
    {
        var targetData = new Dictionary<string, object>();
        targetData.Add(locationID, location);
        targetData.Add(isUserID, isUser);
        targetData.Add(courseIndexID, courseIndex);
        targetData.Add(starsID, obtainedStars);
        targetData.Add(timesBrakedID, numberOfBrakeInputs);

        Analytics.CustomEvent(courseEndedEventID, targetData);
    }

    public static void StartEditorSession()
    {
        startEditorCreateTime = Time.realtimeSinceStartup;
        currentEditorSeconds = 0;
    }

    public static void EndEditorSession(CourseData createdCourse, string location)
    {
        // Only courses with a completion time target above -1 are counted and reported.
        if (createdCourse.CompletionTimeTarget > -1)
        {
            totalEditsCount++;
            // Adds this span to any time banked during pauses since StartEditorSession.
            currentEditorSeconds += (int)(Time.realtimeSinceStartup - startEditorCreateTime);

            List<string> assetNames = new List<string>();

            foreach (var obstacleData in createdCourse.CourseAssets)
            {
                // Spawn-point entries are skipped, matched case-insensitively.
                if (obstacleData.ObstacleAssetName.Equals("playerspawn", System.StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                assetNames.Add(obstacleData.ObstacleAssetName);
            }

            var data = new Dictionary<string, object>();
            data.Add(elapsedTimeID, currentEditorSeconds);
            data.Add(locationID, location);
            Analytics.CustomEvent(editorEventID, data);
        }
    }

    public static void StartLocationSession(string location)
    {
        startLocationTime = Time.realtimeSinceStartup;
        // Starting a new location discards time from an earlier session that was not stopped.
        currentLocationSeconds = 0;
        currentLocation = location;
    }

    public static void StopLocationSession()
    {
        currentLocationSeconds += (int)(Time.realtimeSinceStartup - startLocationTime);
        var locationTime = new Dictionary<string, object>();
        locationTime.Add(elapsedTimeID, currentLocationSeconds);
        locationTime.Add(locationID, currentLocation);

        Analytics.CustomEvent(locationTimeEventID, locationTime);
    }

    public static void ShopOpenedEvent()
    {
        Analytics.CustomEvent(shopOpenedEventID);
    }
    
    public static void HorseRenamedEvent()
    {
        Analytics.CustomEvent(horseRenamedEventID);
    }

    public static void DoublePointsStartedEvent()
    {
        Analytics.CustomEvent(doublePointsEventID);
    }
    
    public static void DecorationBoughtEvent(string decorationID)
    {
        var targetData = new Dictionary<string, object>();
        targetData.Add(decorationNameID, decorationID);
        Analytics.CustomEvent(decorationBoughtEventID, targetData);
    }

    public static void StoreItemBoughtEvent(string storeItemID, string currency, float amount)
    {
        var targetData = new Dictionary<string, object>();
        // The class name is needed because the parameter hides the constant of the same name; only
        // the item id is sent.
        targetData.Add(TrackingEvents.storeItemID, storeItemID);
        Analytics.CustomEvent(storeItemBoughtEventID, targetData);
    }
    
    public static void HorseBrushedEvent()
    {
        Analytics.CustomEvent(horseBrushedEventID);
    }

    public static void HorseStrokeEvent()
    {
        Analytics.CustomEvent(horseStrokeEventID);
    }

    public static void HorseFedEvent()
    { 
        Analytics.CustomEvent(horseFedEventID);
    }
}
