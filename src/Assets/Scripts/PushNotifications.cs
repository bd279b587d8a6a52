/*
 * Schedules local notifications on Android when the app is paused and clears them when it resumes.
 * GenPushes merges farm timers by entity type, schedules type-specific messages at least four
 * hours apart, then adds daily reminders and a weekly reminder for Friday. The Android plugin
 * object is created once in Start and kept in a static field, and all plugin calls go through it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One notification candidate: an entity type and the seconds until its timer ends.
/// </summary>
public class timeState {
    public EntityTypes type;
    public int timer;

    public timeState( EntityTypes et, int t ) {
        type = et;
        timer = t;
    }
}

public class PushNotifications : MonoBehaviour {
    public static PushNotifications instance = null;
    static AndroidJavaObject pushwoosh;
    public static int nextSec;
    /// <summary>
    /// Minimum gap of 14400 seconds (4 hours) between timer-based notifications.
    /// </summary>
    int minNextTime = 60 * 60 * 4;
    
    /// <summary>
    /// Notifications are built when the app goes to the background and cleared when it returns.
    /// </summary>
    private void OnApplicationPause( bool p ) {
        if (p)
            GenPushes();
        else
            clearLocalNotifications();
    }

    public void GenPushes() {
        Debug.Log( "gen pushes" );
        List<timeState> timers = new List<timeState>();
        int diff;
        foreach ( Entity e in PlayerEntities.instance.farmEntities ) {
            if ( e.currentTimer > 0 ) {
                // Seconds left on this entity's timer. Entities of the same type are merged,
                // keeping the longest time, and a new type is added only if time remains.
                diff = (int)(e.currentTimer - Clocks.time);

                foreach ( timeState ts in timers ) {
                    if ( ts.type == e.WhoAmI ) {
                        if( ts.timer < diff )
                            ts.timer = diff;
                        diff = 0;
                        break;
                    }
                }
                if ( diff > 0 )
                    timers.Add( new timeState( e.WhoAmI, diff ) );
            }
        }

        // The timers are sorted shortest first, and a notification is scheduled only if it comes
        // more than 4 hours after the previous one. cur moves only when a translation exists. For
        // example, timers at 1, 5, 6 and 10 hours schedule the 5 and 10 hour ones.
        timers.Sort( compByTime );

        int cur = 0;
        foreach ( timeState ts in timers ) {
            if ( ts.timer - cur > minNextTime ) {
                if ( setNotif( ts ) )
                    cur = ts.timer;
            }
        }

        // If every timer is under 4 hours apart, only the longest is scheduled.
        if ( cur == 0 && timers.Count > 0 )
            setNotif( timers[timers.Count - 1] );
        
        // Days until Friday (DayOfWeek 5); Saturday gives -1 and wraps to 6.
        int daysLeft = 5 - (int)DateTime.Today.DayOfWeek;
        if ( daysLeft < 0 )
            daysLeft += 7;

        // Schedules one reminder for each of the next 6 days, and the Friday reminder 1 to 6 weeks
        // ahead. For example, on a Wednesday daysLeft is 2, giving days 9, 16, and so on up to 44,
        // plus day 2 below.
        for ( int i = 1; i < 7; ++i ) {
            scheduleLocalNotification( Language.GetValue( "not_day" ), i * 24 * 60 * 60 );
            scheduleLocalNotification( Language.GetValue( "not_last_day" ), (7 * i + daysLeft) * 24 * 60 * 60 );
        }
        if ( daysLeft != 0 ) {
            scheduleLocalNotification( Language.GetValue( "not_last_day" ), daysLeft * 24 * 60 * 60 );
        }
    }

    /// <summary>
    /// Looks up the message for "not_" plus the type. An empty result, or one equal to the key,
    /// counts as missing, logs an error and returns false.
    /// </summary>
    private bool setNotif( timeState t ) {
        string key = "not_" + t.type.ToString();
        string res = Language.GetValue( key );
        if ( res != string.Empty && res != key ) {
            scheduleLocalNotification( res, t.timer );
            return true;
        } else {
            Debug.LogError( "translation not found for " + key );
        }

        return false;
    }

    /// <summary>
    /// Ascending comparison by seconds left, for List.Sort.
    /// </summary>
    public static int compByTime( timeState x, timeState y ) {
        if ( x.timer > y.timer )
            return 1;
        else if ( x.timer < y.timer )
            return -1;
        return 0;
    }

    void Start()
    {
        instance = this;

        //  iOS doesnt need this
        if (Application.platform != RuntimePlatform.Android)
            return;

        // The plugin is created and stale notifications cleared only on Android; other platforms
        // return before this.
        InitPushwoosh();
        clearLocalNotifications();
    }

    /// <summary>
    /// The static field ensures the plugin is created only once. The Java proxy's static instance
    /// is fetched, and this GameObject's name is registered as the listener.
    /// </summary>
    void InitPushwoosh() {
        if (pushwoosh != null)
            return;
        Debug.Log("Push!");
        using (AndroidJavaClass jc = new AndroidJavaClass("com.arellomobile.android.push.PushwooshProxy")) {
            pushwoosh = jc.CallStatic<AndroidJavaObject>("instance");
        }
        Debug.Log("Push!!");
        pushwoosh.Call("setListenerName", gameObject.name);
        Debug.Log("Push!!!");
    }

    public void setIntTag(string tagName, int tagValue)
    {
        pushwoosh.Call("setIntTag", tagName, tagValue);
    }

    public void unregisterDevice() {
        pushwoosh.Call("unregisterFromPushNotifications");
    }

    public void setStringTag(string tagName, string tagValue)
    {
        pushwoosh.Call("setStringTag", tagName, tagValue);
    }

    public void sendLocation(double lat, double lon)
    {
        pushwoosh.Call("sendLocation", lat, lon);
    }

    public void startTrackingGeoPushes()
    {
        pushwoosh.Call("startTrackingGeoPushes");
    }

    public void stopTrackingGeoPushes()
    {
        pushwoosh.Call("stopTrackingGeoPushes");
    }

    /// <summary>
    /// Plugin failures are logged rather than thrown.
    /// </summary>
    public void clearLocalNotifications()
    {
        try {
            if (Application.platform == RuntimePlatform.Android)
                pushwoosh.Call("clearLocalNotifications");
        }
        catch (UnityException e)
        {
            Debug.LogError(e.Message);
        }
    }

    /// <summary>
    /// seconds is the delay from now. Off Android the call does nothing.
    /// </summary>
    public void scheduleLocalNotification(string message, int seconds)
    {
        if (Application.platform != RuntimePlatform.Android)
            return;
        pushwoosh.Call("scheduleLocalNotification", message, seconds);
    }

    public void scheduleLocalNotification(string message, int seconds, string userdata)
    {
        pushwoosh.Call("scheduleLocalNotification", message, seconds, userdata);
    }

    public string getPushToken()
    {
        return pushwoosh.Call<string>("getPushToken");
    }

    /// <summary>
    /// These handlers receive plain strings from the plugin and only log them.
    /// </summary>
    private void onRegisteredForPushNotifications(string token)
    {
        Debug.Log(token);
    }

    private void onFailedToRegisteredForPushNotifications(string error)
    {
        Debug.Log(error);
    }

    private void onPushNotificationsReceived(string payload)
    {
        Debug.Log(payload);
    }
}
