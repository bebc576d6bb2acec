// Stand-in for the native game-services, sharing, notifications and rating plug-in (VoxelBusters.NativePlugins).
// Game services are available; signing in signs in a local player; scores and achievement progress are kept in
// memory and reported as done. The views, the share sheet, the rate prompt and notifications print what they
// would show and answer as closed or done.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.NativePlugins.Achievement;
using VoxelBusters.NativePlugins.GameServices;

namespace VoxelBusters.NativePlugins
{
    public static class NPBinding
    {
        public static readonly GameServicesPlugin GameServices = new GameServicesPlugin();
        public static readonly NotificationService NotificationService = new NotificationService();
        public static readonly SharingPlugin Sharing = new SharingPlugin();
        public static readonly UIPlugin UI = new UIPlugin();
        public static readonly UtilityPlugin Utility = new UtilityPlugin();
    }

    public static class NPSettings
    {
        public static readonly UtilitySettings Utility = new UtilitySettings();
        public class UtilitySettings { public readonly RateMyAppSettings RateMyApp = new RateMyAppSettings(); }
        public class RateMyAppSettings { public bool IsEnabled = true; }
    }

    public class LocalUser
    {
        public bool IsAuthenticated { get; private set; }

        public void Authenticate(Action<bool, string> onCompletion)
        {
            IsAuthenticated = true;
            onCompletion?.Invoke(true, null);
        }

        public void SignOut(Action<bool, string> onCompletion)
        {
            IsAuthenticated = false;
            onCompletion?.Invoke(true, null);
        }

        public override string ToString() => "[LocalUser: Name=Player, IsAuthenticated=" + IsAuthenticated + "]";
    }

    public class GameServicesPlugin
    {
        public readonly LocalUser LocalUser = new LocalUser();
        public readonly Dictionary<string, long> Scores = new Dictionary<string, long>();
        public readonly AchievementProgress Achievements = new AchievementProgress();

        public bool IsAvailable() => true;

        public void ReportScoreWithGlobalID(string globalID, long score, Action<bool, string> onCompletion)
        {
            Scores[globalID] = score;
            Debug.Log("[GameServices] Score " + score + " reported to " + globalID);
            onCompletion?.Invoke(true, null);
        }

        public void ReportProgressWithGlobalID(string globalID, double percentageCompleted, Action<bool, string> onCompletion)
        {
            Achievements.Report(globalID, percentageCompleted);
            onCompletion?.Invoke(true, null);
        }

        public void ShowAchievementsUI(Action<string> onCompletion)
        {
            Debug.Log("[GameServices] Achievements view: " + Achievements);
            onCompletion?.Invoke(null);
        }

        public void ShowLeaderboardUIWithGlobalID(string globalID, eLeaderboardTimeScope timeScope, Action<string> onCompletion)
        {
            Scores.TryGetValue(globalID, out long best);
            Debug.Log("[GameServices] Leaderboard view " + globalID + " (" + timeScope + "): " + best);
            onCompletion?.Invoke(null);
        }
    }

    [Flags] public enum NotificationType { None = 0, Badge = 1, Sound = 2, Alert = 4 }
    public enum eNotificationRepeatInterval { NONE, MINUTE, HOUR, DAY, WEEK, MONTH, YEAR }

    public class CrossPlatformNotification
    {
        public string AlertBody { get; set; }
        public DateTime FireDate { get; set; }
        public eNotificationRepeatInterval RepeatInterval { get; set; }
        public IDictionary UserInfo { get; set; }
        public string SoundName { get; set; }
        public iOSSpecificProperties iOSProperties { get; set; }
        public AndroidSpecificProperties AndroidProperties { get; set; }

        public class iOSSpecificProperties
        {
            public bool HasAction { get; set; }
            public string AlertAction { get; set; }
        }

        public class AndroidSpecificProperties
        {
            public string ContentTitle { get; set; }
            public string TickerText { get; set; }
            public string LargeIcon { get; set; }
        }
    }

    public class NotificationService
    {
        public delegate void ReceivedNotificationResponse(CrossPlatformNotification notification);
        public static event ReceivedNotificationResponse DidLaunchWithLocalNotificationEvent;
        public readonly List<CrossPlatformNotification> Scheduled = new List<CrossPlatformNotification>();

        public void RegisterNotificationTypes(NotificationType notificationTypes) => Debug.Log("[Notifications] Registered " + notificationTypes);

        public string ScheduleLocalNotification(CrossPlatformNotification notification)
        {
            Scheduled.Add(notification);
            Debug.Log("[Notifications] \"" + notification.AlertBody + "\" at " + notification.FireDate + ", every " + notification.RepeatInterval);
            return Scheduled.Count.ToString();
        }

        public void CancelAllLocalNotification() => Scheduled.Clear();
    }

    public enum eShareResult { CLOSED, OPENED }

    public class ShareSheet
    {
        public string Text { get; set; }
        public bool HasScreenShot { get; private set; }
        public void AttachScreenShot() => HasScreenShot = true;
    }

    public class SharingPlugin
    {
        public void ShowView(ShareSheet shareSheet, Action<eShareResult> onCompletion)
        {
            Debug.Log("[Share] " + shareSheet.Text + (shareSheet.HasScreenShot ? " [screenshot]" : ""));
            onCompletion?.Invoke(eShareResult.CLOSED);
        }
    }

    public class UIPlugin
    {
        public void SetPopoverPointAtLastTouchPosition() { }
    }

    public class UtilityPlugin
    {
        public readonly RateMyApp RateMyApp = new RateMyApp();
    }

    public class RateMyApp
    {
        public int TimesAsked { get; private set; }

        public void AskForReviewNow(string title, string rateButton, string remindLaterButton, string cancelButton)
        {
            TimesAsked++;
            Debug.Log("[Rate] " + title + " [" + rateButton + "] [" + remindLaterButton + "] [" + cancelButton + "]");
        }
    }
}

namespace VoxelBusters.NativePlugins.GameServices
{
    public enum eLeaderboardTimeScope { TODAY, WEEK, ALL_TIME }
}

namespace VoxelBusters.NativePlugins.Achievement
{
    /// <summary>Achievement progress in percent, kept by global id.</summary>
    public class AchievementProgress
    {
        readonly Dictionary<string, double> percent = new Dictionary<string, double>();
        public void Report(string globalID, double percentageCompleted) => percent[globalID] = percentageCompleted;
        public double this[string globalID] => percent.TryGetValue(globalID, out double p) ? p : 0;
        public override string ToString() => string.Join(", ", percent) + "";
    }
}
