/*
 * Checks settings and local notifications. The first test loads a hand-built save, then clicks
 * mute, unmute, rate and reset, and confirms the defaults after a reload. The notification tests
 * pause the scene, which schedules notifications from the settings asset. Each notification's
 * delay and repeat timeout, in seconds, are checked against the current clock; resuming cancels
 * them.
 */
using System;
using System.Collections.Generic;
using Scripts.Common;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SettingsTests : GameTest
    {
        [Fact]
        public void Settings_MuteUnmuteRateAndResetToTheDefaults()
        {
            // The save holds 40 coins, best 123, a spin today and six opened items, with item 1
            // selected; it shows as Skin2.
            var save = new PlayerData
            {
                coins = 40, bestRecord = 123, lastGachaSpinDate = DateTime.Now, shopItemsData = new List<ShopItemData>(),
            };
            for (int i = 0; i < 6; i++)
            {
                var state = i == 1 ? ItemState.Selected : ItemState.Opened;
                save.shopItemsData.Add(new ShopItemData { item = (Items)i, state = state });
            }
            // Written to playerData in saveFolder before the scene loads, so the scene starts from
            // it.
            new DataManager().Save(saveFolder + "/playerData", save);
            var scene = NewScene();
            Assert.Equal("[Start] coins 40 | best 123 | skin Skin2", scene.Status());

            scene.Command("click Mute");
            Assert.Equal(0f, AudioListener.volume);
            // Unmute fades the volume back: about 0.5 after 0.5 s, and 1 after 1.6 s in all.
            scene.Command("click Unmute");
            scene.Command("wait 0.5");
            Assert.Equal(0.5f, AudioListener.volume, 1);
            scene.Command("wait 1.1");
            Assert.Equal(1f, AudioListener.volume);

            scene.Command("click Rate");
            Assert.Contains("[url] https://play.google.com/store/apps/details?id=com.IxteZo.FallingTomas", Printed);

            // Reset restores the defaults at once and saves them: after a reload Skin2 is locked
            // again and the gacha shows no cooldown.
            scene.Command("click Reset");
            Assert.Equal("[Start] coins 0 | best - | skin Skin1", scene.Status());
            Quit(scene);
            scene = NewScene();
            Assert.Equal("[Start] coins 0 | best - | skin Skin1", scene.Status());
            scene.Command("click Shop");
            Assert.Equal(ItemState.Locked, scene.Find("Skin2").GetComponent<ShopButton>().State);
            scene.Command("click Back");
            scene.Command("click Gacha");
            Assert.False(scene.cooldownText.gameObject.activeInHierarchy);
        }

        [Fact]
        public void Notifications_AreScheduledOnPauseAndCancelledOnResume()
        {
            var scene = NewScene();
            scene.Command("pause");
            // The first notification comes after 14400 s, which is 4 hours, with a timeout of
            // int.MaxValue.
            Assert.Equal(14400, LocalNotification.Notifications[0].Delay);
            Assert.Equal(int.MaxValue, LocalNotification.Notifications[0].Timeout);
            DateTime now = DateTime.Now;
            // The second is due at the next 19:00: today if the hour is before 19, otherwise 43
            // hours after midnight, which is 19:00 tomorrow. At 20:30 that is 22.5 hours; 1 s of
            // slack covers the time between scheduling and this check.
            DateTime evening = now.Date.AddHours(now.Hour < 19 ? 19 : 43);
            double seconds = (evening - now).TotalSeconds;
            Assert.InRange(LocalNotification.Notifications[1].Delay, seconds - 1, seconds + 1);
            // It repeats every 86400 s, which is daily.
            Assert.Equal(86400, LocalNotification.Notifications[1].Timeout);
            Assert.Equal("The prize wheel is ready to spin!", LocalNotification.Notifications[1].Message);

            scene.Command("resume");
            Assert.Empty(LocalNotification.Notifications);
        }

        [Fact]
        public void Notifications_AtATimeOfDayComeLaterTodayOrTomorrowAndRepeatWeeklyOrMonthly()
        {
            NewScene();
            var settings = Resources.Load<PushNotificationSettings>("Notifications/LocalPushNotificationSettings");
            DateTime now = DateTime.Now;
            DateTime later = now.AddHours(1);
            DateTime passed = now.AddHours(-1);
            // settings[0] is set to fire one hour from now and repeat weekly; settings[1] is set
            // to an hour ago and repeats monthly.
            settings[0].timeType = PushNotificationSettings.Notification.TimeType.AtTime;
            settings[0].hours = later.Hour;
            settings[0].minutes = later.Minute;
            settings[0].repeatInterval = PushNotificationSettings.Notification.RepeatType.Week;
            settings[1].hours = passed.Hour;
            settings[1].minutes = passed.Minute;
            settings[1].repeatInterval = PushNotificationSettings.Notification.RepeatType.Month;

            // Pausing schedules them. An hour ahead is 3600 s minus the current seconds, because
            // the setting keeps only hours and minutes. An hour ago has passed today, so it comes
            // tomorrow: 82800 s minus the seconds. Both ranges allow 2 s for the clock to move.
            EngineLoop.Pause(true);
            Assert.InRange(LocalNotification.Notifications[0].Delay, 3600 - now.Second - 2, 3600 - now.Second);
            Assert.InRange(LocalNotification.Notifications[1].Delay, 82800 - now.Second - 2, 82800 - now.Second);
            // A weekly repeat is 7 days and a monthly one 30 days, in seconds.
            Assert.Equal(7 * 86400, LocalNotification.Notifications[0].Timeout);
            Assert.Equal(30 * 86400, LocalNotification.Notifications[1].Timeout);
        }
    }
}
