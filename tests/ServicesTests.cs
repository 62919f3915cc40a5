/*
 * Checks the game's outside services: sharing, rewarded videos, the no-ads purchase and restore,
 * and the social leaderboard and achievements. Each test sets the clients' flags first, such as a
 * video loaded, a video closed early, approved purchases or store records. It then clicks through
 * the scene and reads the clients' recorded state and the printed log. Most tests end with Quit
 * and a fresh scene to prove the reward or purchase was saved.
 */
using System.IO;
using System.Linq;
using AppodealAds.Unity.Android;
using AppodealAds.Unity.Api;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests
{
    public class ServicesTests : GameTest
    {
        [Fact]
        public void Share_SavesTheScreenshotAsPngForTheShareSheetAndGivesTenCoins()
        {
            var scene = NewScene();
            StartFall(scene);
            scene.Command("wait 1");
            Crash();
            // The coins after the crash are the base for the 10-coin share reward.
            int coins = int.Parse(scene.coinsLabel.text);

            scene.Command("click Share");
            string path = Path.Combine(saveFolder, "record0.png");
            // Compares the file's first eight bytes with the PNG header to prove the screenshot
            // was written as PNG.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, File.ReadAllBytes(path).Take(8));
            // Full paths are compared, so a relative and an absolute form of the same file still
            // match.
            Assert.Equal(Path.GetFullPath(path), Path.GetFullPath(NativeShare.LastPath));
            Assert.Equal("I earned new record!", NativeShare.LastText);
            Assert.Equal((coins + 10).ToString(), scene.coinsLabel.text);
            Quit(scene);
            Assert.Equal((coins + 10).ToString(), NewScene().coinsLabel.text);
        }

        [Fact]
        public void MoreCoins_UsableOnlyWhileAVideoIsLoadedAndGivesTwentyFiveSavedCoins()
        {
            var scene = NewScene();
            AndroidAppodealClient.SetLoaded(Appodeal.REWARDED_VIDEO, false);
            scene.Command("click Shop");
            // With no video loaded the click is refused and the button shows at 0.3 alpha.
            Assert.False(scene.Click("MoreCoins"));
            Assert.Equal(0.3f, scene.Find("MoreCoins").GetComponent<CanvasGroup>().alpha);

            scene.Command("click Back");
            AndroidAppodealClient.SetLoaded(Appodeal.REWARDED_VIDEO, true);
            // The shop is reopened after the video loads, and the button then shows at full alpha.
            scene.Command("click Shop");
            Assert.Equal(1f, scene.Find("MoreCoins").GetComponent<CanvasGroup>().alpha);

            // A video gone by the time of the click, or closed before its end, gives nothing and
            // leaves the sound on.
            AndroidAppodealClient.SetLoaded(Appodeal.REWARDED_VIDEO, false);
            scene.Command("click MoreCoins");
            AndroidAppodealClient.SetLoaded(Appodeal.REWARDED_VIDEO, true);
            AndroidAppodealClient.CloseBeforeEnd = true;
            scene.Command("click MoreCoins");
            scene.Command("wait 0.1");
            // After the 0.1 s wait, neither the click without a video nor the video closed early
            // has added coins.
            Assert.Equal("0", scene.coinsLabel.text);
            Assert.Equal(1f, AudioListener.volume);

            AndroidAppodealClient.CloseBeforeEnd = false;
            // A video watched to its end logs the reward and gives 25 coins, which are still there
            // after Quit.
            scene.Command("click MoreCoins");
            scene.Command("wait 0.1");
            Assert.Contains("[ads] rewarded video", Printed);
            Assert.Equal("25", scene.coinsLabel.text);
            Quit(scene);
            Assert.Equal("25", NewScene().coinsLabel.text);
        }

        [Fact]
        public void NoAds_UnpaidLeavesTheButtonPaidIsSavedAndStopsBannerAndVideos()
        {
            var scene = NewScene();
            scene.Command("click NoAds");
            // Two unpaid attempts each log one failure, and the banner stays shown.
            scene.Command("click NoAds");
            Assert.Equal(2, Printed.Split('\n').Count(line => line.StartsWith("[store] purchase noAds failed: unpaid")));
            Assert.True(AndroidAppodealClient.BannerShown);

            // approvePurchases lets the next purchase succeed: the banner is hidden and the NoAds
            // button removed.
            UnityPurchasing.approvePurchases = true;
            scene.Command("click NoAds");
            Assert.Contains("[store] purchase noAds bought", Printed);
            Assert.Contains("[ads] banner hidden", Printed);
            Assert.False(AndroidAppodealClient.BannerShown);
            Assert.False(scene.Find("NoAds").activeSelf);
            Quit(scene);

            // In a new scene the purchase still holds, with no banner and no button.
            scene = NewScene();
            Assert.False(AndroidAppodealClient.BannerShown);
            Assert.False(scene.Find("NoAds").activeSelf);
            StartFall(scene);
            // After six crash-and-restart cycles, no skippable video has been shown.
            for (int gameOvers = 1; gameOvers <= 6; gameOvers++)
            {
                Crash();
                scene.Command("click Restart");
                StartFall(scene);
            }
            Assert.DoesNotContain("[ads] skippable video", Printed);
        }

        [Fact]
        public void Restore_GivesBackWhatTheStoreHasOnRecord()
        {
            var scene = NewScene();
            scene.Command("click Restore");
            Assert.Contains("[store] restore: nothing", Printed);
            Assert.True(scene.Find("NoAds").activeSelf);

            // A store record for noAds makes Restore apply the purchase as if it had just been
            // bought, and it is saved.
            UnityPurchasing.Bought["noAds"] = "receipt";
            scene.Command("click Restore");
            Assert.Contains("[store] restore: noAds", Printed);
            Assert.False(scene.Find("NoAds").activeSelf);
            Assert.False(AndroidAppodealClient.BannerShown);
            Quit(scene);
            Assert.False(NewScene().Find("NoAds").activeSelf);
        }

        [Fact]
        public void Social_ShowsTheReportedBestAndUnlockedAchievementsSigningInIfNeeded()
        {
            // The setup callback registers achievement id before the scene is built.
            var scene = NewScene(() => PlayGamesPlatform.Instance.AddAchievement("id"));
            StartFall(scene);
            scene.Command("wait 1");
            Crash();
            // The expected best is Player.distance negated and rounded.
            int best = Mathf.RoundToInt(-Player.distance);
            scene.Command("click Home");
            scene.Command("click Leaderboard");
            Assert.Contains("[social] leaderboard YOUR_LEADERBOARD_ID: " + best, Printed);

            SocialHelper.Instance.UnlockAchievement("id");
            // Only known achievements are listed: unlocking unknown adds nothing, and id shows at
            // 100%.
            SocialHelper.Instance.UnlockAchievement("unknown");
            scene.Command("click Achievements");
            Assert.Contains("[social] achievements id: 100%\n", Printed);

            // Reset and Activate start the platform afresh. Clicking Leaderboard then shows an
            // empty board and leaves the local user authenticated.
            PlayGamesPlatform.Reset();
            PlayGamesPlatform.Activate();
            scene.Command("click Leaderboard");
            Assert.Contains("[social] leaderboard empty", Printed);
            Assert.True(Social.localUser.authenticated);
        }
    }
}
