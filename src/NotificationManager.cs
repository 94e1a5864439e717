/*
 * Schedules local notifications for the pet's upcoming needs and events, for garden missions and
 * for the beauty contest, after cancelling those scheduled before. Each of the two public entry
 * points copies the user's preferences from PlayerPrefs into static fields, then runs the
 * calculation either inline or on a thread-pool worker. The calculation hands out ids from 0
 * through the On* actions. MainThread.Call then runs SetCurentId, which stores how many ids were
 * used in PlayerPrefs and releases the guard flag, so the next run knows which ids to cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;

public class NotificationManager
{
    public static bool PushSoundEnable;
    public static bool PushAllowed;
    public static bool PushVibrationEnable;
    /// <summary>
    /// Set at the start of a calculation and cleared only by SetCurentId, so runs that overlap a
    /// pending one return at once.
    /// </summary>
    private static bool _alreadyNotifying;
    /// <summary>
    /// Upper bound for the ids cancelled before rescheduling, copied from CurrentId.
    /// </summary>
    private static int _maxId;
    /// <summary>
    /// Next id to hand out during a calculation; each On* action uses it and then increments it.
    /// </summary>
    private static int _currentIdTmp;

    private static int CurrentId
    {
        // Holds the count of ids issued by the last calculation, or 0 when none has been saved.
        get { return PlayerPrefs.HasKey("notification.last.id") ? PlayerPrefs.GetInt("notification.last.id") : 0; }
        set { PlayerPrefs.SetInt("notification.last.id", value); }
    }

    public static bool SoundEnabled
    {
        // An absent key counts as enabled, here and in NotificationEnabled and VibrationEnabled.
        get { return !PlayerPrefs.HasKey("sound.enabled") || PlayerPrefs.GetInt("sound.enabled") == 1; }
        set { PlayerPrefs.SetInt("sound.enabled", value ? 1 : 0); }
    }

    public static bool NotificationEnabled
    {
        get
        { 
            return !PlayerPrefs.HasKey("notification.enabled") || PlayerPrefs.GetInt("notification.enabled") == 1;
        }
        set { PlayerPrefs.SetInt("notification.enabled", value ? 1 : 0); }
    }

    public static bool VibrationEnabled
    {
        get { return !PlayerPrefs.HasKey("vibration.enabled") || PlayerPrefs.GetInt("vibration.enabled") == 1; }
        set { PlayerPrefs.SetInt("vibration.enabled", value ? 1 : 0); }
    }

    public static void CalculateAndPushNotifications()
    {
        _maxId = CurrentId;

        // Preferences are copied into static fields before the work starts, so the calculation
        // reads them only from these fields.
        PushAllowed = NotificationEnabled;
        PushSoundEnable = SoundEnabled;
        PushVibrationEnable = VibrationEnabled;

        CalculateAndPushNotifOnThread(null);
    }

    public static void CalculateAndPushNotificationsThread()
    {
        _maxId = CurrentId;

        PushAllowed = NotificationEnabled;
        PushSoundEnable = SoundEnabled;
        PushVibrationEnable = VibrationEnabled;

        // Same as above, but the calculation runs on a thread-pool worker.
        ThreadPool.QueueUserWorkItem(CalculateAndPushNotifOnThread);
    }

    static void CalculateAndPushNotifOnThread(object state)
    {
        if (_alreadyNotifying) return;
        _alreadyNotifying = true;

        // Cancels ids 0 through _maxId inclusive; since _maxId equals the last run's count, this
        // covers every id that run issued.
        CancelNotificationsThread();

        PetDataController petDataController = GameHandler.Instance.PetDataController;
        _currentIdTmp = 0;

        // Only schedule notifications for a living pet when the user allows them
        if (petDataController.PetData != null && !petDataController.HasState(9) && PushAllowed)
        {
            float tSad = petDataController.SadDelay();
            float tHungry = petDataController.HungryDelay();
            float tTired = petDataController.TiredDelay();
            List<KeyValuePair<float, Action>> times = new List<KeyValuePair<float, Action>>
            {
                new KeyValuePair<float, Action>(tSad, () => OnSad((long) Mathf.RoundToInt(tSad))),
                new KeyValuePair<float, Action>(tHungry, () => OnHungry((long) Mathf.RoundToInt(tHungry))),
                new KeyValuePair<float, Action>(tTired, () => OnTired((long) Mathf.RoundToInt(tTired))),
            };

            // Only the nearest positive delay of the three needs is scheduled. Example: sad 120 s,
            // hungry -5 s and tired 300 s schedule only the sad notification, in 120 s. When none
            // is positive, FirstOrDefault yields the default pair and nothing is sent.
            KeyValuePair<float, Action> soonest =
                times.Where(pair => pair.Key > 0).OrderBy(pair => pair.Key).FirstOrDefault();
            if (!soonest.Equals(default(KeyValuePair<float, Action>)))
            {
                soonest.Value();
            }

            float tRested = petDataController.RestedDelay();
            // Rested is announced only when it is more than 900 seconds away.
            if (tRested > TimeSpan.FromMinutes(15).TotalSeconds)
            {
                OnRested((long) Mathf.RoundToInt(tRested));
            }

            float tDead = petDataController.DeadDelay();
            if (tDead > 0)
            {
                OnDead((long) Mathf.RoundToInt(tDead));
            }
            DateTime startDate = petDataController.StartDate;
            TimeSpan totalAge = DateTime.Now - startDate;
            // Time to the next whole day of age: an age of 3.25 days leaves 0.75 days, which is
            // 64800 seconds.
            double partialAge = (totalAge.TotalDays - Math.Truncate(totalAge.TotalDays));
            double restToBirthday = 1 - partialAge;
            float restToBirthdayS = (float)TimeSpan.FromDays(restToBirthday).TotalSeconds;
            if (restToBirthdayS > 0)
            {
                OnBirthday((long)Mathf.RoundToInt(restToBirthdayS));
            }

            // The evolution delay is the age duration scaled by the percentage left to the
            // maximum, then cut by the growth factor. Example: duration 1000, maximum 100 and
            // evolution 40 give 600; a growth factor of 0.25 leaves 450.
            float tEvo = petDataController.CurrentLocalEvolution.GetAge().Duration * (PetSettingsHandler.Instance.PetSettings.DEFAULT_MAX_VALUE - petDataController.Evolution) / 100f;
            tEvo -= tEvo*petDataController.GetGrowthFactor();
            if (tEvo > 0)
            {
                OnEvolution((long)Mathf.RoundToInt(tEvo));
            }

            if (petDataController.IsSick())
            {
                // A sick pet gets a fixed reminder one hour from now.
                OnIll(3600);
            }

            List<Com.Pelnerix.Dofuspets.Swagger.Model.GardenMission> missions = GardenMissionManager.Instance.Missions();
            // Only the mission with the earliest end date is considered. An empty list gives -1,
            // and an earliest end that has already passed sends nothing, even if later missions
            // remain.
            Com.Pelnerix.Dofuspets.Swagger.Model.GardenMission firstEnd = missions.OrderBy(mission => mission.EndDate()).FirstOrDefault();
            double tEnd = firstEnd != null ? (firstEnd.EndDate() - DateTime.Now).TotalSeconds : -1;
            if (tEnd > 0)
            {
                OnMissionFinished((long)Mathf.RoundToInt((float)tEnd));
            }

            // Beauty
            if (User.Instance.BeautyContestVoteCount < PetSettingsHandler.Instance.PetSettings.BeautyContestVoteCount)
            {
                // The refill is timed one day after the vote start date, and the cast truncates
                // the seconds.
                DateTime refillDate = User.Instance.BeautyContestVoteStartDate.AddDays(1);

                if (refillDate > DateTime.Now)
                {
                    OnBeautyContestVoteRefill((long)(refillDate - DateTime.Now).TotalSeconds);
                }
            }

            //Monday of the current week at 00:00 local time
            DateTime weekStart = DateTime.Now.Previous(DayOfWeek.Monday);
            weekStart = new DateTime(weekStart.Year, weekStart.Month, weekStart.Day);
            //Time left until the following Monday
            TimeSpan diff = weekStart.Next(DayOfWeek.Monday) - DateTime.Now;
            // This notification is sent whenever the pet branch runs, with no check that the delay
            // is positive.
            OnBeautyContestVoteEnd((long) diff.TotalSeconds);
        
        }

        // Runs even when nothing was scheduled, so the guard is still released and CurrentId
        // becomes 0 in that case.
        MainThread.Call(SetCurentId);
    }

    public static void SetCurentId()
    {
        CurrentId = _currentIdTmp;
        _alreadyNotifying = false;
    }

    public static void CancelNotifications()
    {
        // _maxId keeps the old count so a later calculation still cancels those ids, while
        // CurrentId restarts at 0.
        LocalNotification.DeleteAllNotifications();
        _maxId = CurrentId;
        CurrentId = 0;
    }

    private static void CancelNotificationsThread()
    {
        for (int i = 0; i <= _maxId; i++)
        {
            LocalNotification.CancelNotification(i);
        }
    }

    /// <summary>
    /// Each action takes a delay in seconds, claims the next id, and passes the translated title
    /// and message plus the copied sound and vibration flags. Titles include the pet's name for all
    /// but the two beauty contest actions. They are public fields and can be replaced.
    /// </summary>
    public static Action<long> OnSad = t => LocalNotification.SendNotification(_currentIdTmp++, t, TranslationBase.Instance.GetTranslationFor("NotificationSadTitle", GameHandler.Instance.PetDataController.Name), TranslationBase.Instance.GetTranslationFor("NotificationSadMessage"), PushSoundEnable, PushVibrationEnable, true);
    public static Action<long> OnHungry = t => LocalNotification.SendNotification(_currentIdTmp++, t, TranslationBase.Instance.GetTranslationFor("NotificationHungryTitle", GameHandler.Instance.PetDataController.Name), TranslationBase.Instance.GetTranslationFor("NotificationHungryMessage"), PushSoundEnable, PushVibrationEnable, true);
    public static Action<long> OnTired = t => LocalNotification.SendNotification(_currentIdTmp++, t, TranslationBase.Instance.GetTranslationFor("NotificationTiredTitle", GameHandler.Instance.PetDataController.Name), TranslationBase.Instance.GetTranslationFor("NotificationTiredMessage"), PushSoundEnable, PushVibrationEnable, true);
    public static Action<long> OnRested = t => LocalNotification.SendNotification(_currentIdTmp++, t, TranslationBase.Instance.GetTranslationFor("NotificationRestedTitle", GameHandler.Instance.PetDataController.Name), TranslationBase.Instance.GetTranslationFor("NotificationRestedMessage"), PushSoundEnable, PushVibrationEnable, true);
    public static Action<long> OnDead = t => LocalNotification.SendNotification(_currentIdTmp++, t, TranslationBase.Instance.GetTranslationFor("NotificationDeadTitle", GameHandler.Instance.PetDataController.Name), TranslationBase.Instance.GetTranslationFor("NotificationDeadMessage"), PushSoundEnable, PushVibrationEnable, true);
    public static Action<long> OnEvolution = t => LocalNotification.SendNotification(_currentIdTmp++, t, TranslationBase.Instance.GetTranslationFor("NotificationEvolutionTitle", GameHandler.Instance.PetDataController.Name), TranslationBase.Instance.GetTranslationFor("NotificationEvolutionMessage"), PushSoundEnable, PushVibrationEnable, true);
    public static Action<long> OnBirthday = t => LocalNotification.SendNotification(_currentIdTmp++, t, TranslationBase.Instance.GetTranslationFor("NotificationBirthdayTitle", GameHandler.Instance.PetDataController.Name), TranslationBase.Instance.GetTranslationFor("NotificationBirthdayMessage"), PushSoundEnable, PushVibrationEnable, true);
    public static Action<long> OnIll = t => LocalNotification.SendNotification(_currentIdTmp++, t, TranslationBase.Instance.GetTranslationFor("NotificationIllTitle", GameHandler.Instance.PetDataController.Name), TranslationBase.Instance.GetTranslationFor("NotificationIllMessage"), PushSoundEnable, PushVibrationEnable, true);
    public static Action<long> OnMissionFinished = t => LocalNotification.SendNotification(_currentIdTmp++, t, TranslationBase.Instance.GetTranslationFor("NotificationGardenMissionTitle", GameHandler.Instance.PetDataController.Name), TranslationBase.Instance.GetTranslationFor("NotificationGardenMissionMessage"), PushSoundEnable, PushVibrationEnable, true);
    public static Action<long> OnBeautyContestVoteRefill = t => LocalNotification.SendNotification(_currentIdTmp++, t, TranslationBase.Instance.GetTranslationFor("NotificationBeautyContestRefillTitle"), TranslationBase.Instance.GetTranslationFor("NotificationBeautyContestRefillMessage"), PushSoundEnable, PushVibrationEnable, true);
    public static Action<long> OnBeautyContestVoteEnd = t => LocalNotification.SendNotification(_currentIdTmp++, t, TranslationBase.Instance.GetTranslationFor("NotificationBeautyContestEndTitle"), TranslationBase.Instance.GetTranslationFor("NotificationBeautyContestEndMessage"), PushSoundEnable, PushVibrationEnable, true);
}
