/*
 * Runs the game's timed housekeeping on Unity's fixed step: the Escape key, a tick once per
 * wall-clock second, and delayed entity animations. Each fixed step handles Escape and advances
 * movement. When the second read from the system clock changes, it checks open windows, hides
 * timed bars, raises stepUpdate and sorts the animation queue. ForAnim entries are played from the
 * front of that queue at most once per rendered frame.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// An animation to play on an entity at an absolute Time.time, set at creation as now plus
/// timeSkip; Compare orders entries by that time, earliest first.
/// </summary>
public class ForAnim
{
    public EntityBase playOn;
    public float time;
    public string anim;

    public ForAnim(EntityBase were, string what, float timeSkip)
    {
        playOn = were;
        time = Time.time + timeSkip;
        anim = what;
    }

    public static int Compare(ForAnim x, ForAnim y)
    {
        if (x.time > y.time) return 1;
        if (x.time < y.time) return -1;
        return 0;
    }
}

public class Clocks : MonoBehaviour
{
    /// <summary>
    /// Whole seconds taken from the system clock's ticks, compared each step with newTime to detect
    /// a new second.
    /// </summary>
    public static long time;
    private static long newTime;

    int frames;
    int lastCallFrames;

    int multer = 1;

    public static event PlayerItemsHandler stepUpdate;
    public static List<ForAnim> animQueue = new List<ForAnim>();

    /// <summary>
    /// GetKeyDown stays true for a whole rendered frame, while several fixed steps can run in one
    /// frame. escReady lets only the first of them act and is reset by the next step without the
    /// key.
    /// </summary>
    public static bool escReady = true;

    public static float storageHide = -1;
    public static float touristHide = -1;

    void Awake()
    {
        time = DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
    }

    private void FixedUpdate()
    {
        if (Game.waitLoad)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape) && GUID.ready)
        {
            if (escReady)
            {
                // With windows open outside training, Escape closes them; otherwise the profile is
                // saved and the game exits.
                if (GUID.UIroot.Invoke("checkAllWindows").GetBool() && !Traning.isActive)
                {
                    GUID.UIroot.Invoke("closeAllWindows");
                }
                else
                {
                    Profile.instance.SaveNow(true, false);
                    GUID.toExit();
                }
                escReady = false;
            }
        }
        else
        {
            escReady = true;
        }

        if (GUID.lastFriendCall && !(bool)GUID.friendMenu.GetMember("isOpen"))
        {
            GUID.toFriendMenu(false);
        }

        newTime = DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
        if (newTime != time)
        {
            GUID.checkWindows();

            // storageHide and touristHide hold a Time.time deadline, with -1 meaning no timer.
            if (GUID.ready && GUID.smallStorage && storageHide > 0 && storageHide <= Time.time)
            {
                GUID.storBar.Invoke("close");
                GUID.smallStorage = false;
                storageHide = -1;
            }

            if (GUID.ready && GUID.smallTourist && touristHide > 0 && touristHide <= Time.time)
            {
                // The tourist bar is cleared only when the shop is closed, there is no tr_trash
                // and Harbor.phase is not 3. Otherwise it keeps showing the tourist or the ship,
                // depending on those same values and the icon currently shown.
                int trashCount = PlayerEntities.getSingleCount("tr_trash");
                if (!Shop.visuals.GetMember("isOpen").GetBool() &&
                    trashCount == 0 && Harbor.phase != 3)
                {
                    GUID.expBar.GetMember("imgMagic").SetMember("numIcon", 0);
                    GUID.expBar.GetMember("txtMagic").SetMember("text", String.Empty);

                    GUID.smallTourist = false;
                    touristHide = -1;
                }
                else
                {
                    if (trashCount != 0 && (Harbor.phase != 3 || GUID.expBar.GetMember("imgMagic").GetMember("numIcon").GetInt() == 6))
                    {
                        GUID.playTourist(true);
                    }
                    else if (Harbor.phase == 3 && (trashCount == 0 || GUID.expBar.GetMember("imgMagic").GetMember("numIcon").GetInt() == 5))
                    {
                        GUID.playShip();
                    }
                }
            }

            time = newTime;

            stepUpdate();

            // The queue is re-sorted only once a second. An entry added in between is reached only
            // after the entries before it fall due, or after the next sort.
            animQueue.Sort(ForAnim.Compare);
        }

        MovementHandler.updateMoves(0.3f * multer);


        // Fixed steps in the same rendered frame share one Time.frameCount, so the queue is
        // drained once per frame. An animation plays only if the entity's lastAnim still matches,
        // and it is removed either way.
        if (lastCallFrames != Time.frameCount)
        {
            while (animQueue.Count > 0 && animQueue[0].time <= Time.time)
            {
                if (animQueue[0].playOn.lastAnim == animQueue[0].anim)
                {
                    animQueue[0].playOn.Visuals.Invoke("playAnim",
                        animQueue[0].anim, false
                    );
                }
                animQueue.RemoveAt(0);
            }
        }

        lastCallFrames = Time.frameCount;
    }

    /// <summary>
    /// Under an hour gives m:ss, so 75 seconds is 1:15. Longer spans give h:mm:ss with total hours,
    /// so 90000 seconds is 25:00:00.
    /// </summary>
    public static string secToStr(float time)
    {
        TimeSpan t = TimeSpan.FromSeconds(time);

        if (time < 3600f)
        {
            return t.Minutes.ToString() + ":" + string.Format("{0:D2}", t.Seconds);
        }

        return ((int)t.TotalHours).ToString() + ":" + string.Format("{0:D2}", t.Minutes) + ":" + string.Format("{0:D2}", t.Seconds);
    }
}
