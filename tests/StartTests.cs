/*
 * Tests the start screen across two scene lifetimes: one scene is quit to leave a save, then a new
 * scene is checked either for the kept coins, finished fade, menu music, banner and sign-in, or,
 * after the save is edited to mark no-ads bought, for a hidden banner.
 */
using AppodealAds.Unity.Android;
using Scripts.Core;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void Start_ReadsTheSaveFadesInTheStartWindowAndStartsTheServices()
        {
            var scene = NewScene();
            Assert.Equal("[Start] coins 0 | best - | skin Skin1", scene.Status());
            GameManager.Instance.AddCoin(12);
            // The next scene's status expects 12 coins, so this quit must leave them in the save.
            Quit(scene);

            scene = NewScene();
            // After 0.3 seconds of frames the Start window's fade is expected to be finished at
            // alpha 1.
            EngineLoop.Run(0.3f);
            Assert.Equal("[Start] coins 12 | best - | skin Skin1", scene.Status());
            Assert.Equal(1f, scene.Find("Start").GetComponent<CanvasGroup>().alpha);
            Assert.Contains("[sound] MenuMusic", Printed);
            Assert.True(AndroidAppodealClient.BannerShown);
            Assert.True(Social.localUser.authenticated);
        }

        [Fact]
        public void Start_ShowsNoBannerOnceNoAdsWasBought()
        {
            // Quitting an untouched scene leaves a save file for TryLoad to find below.
            Quit(NewScene());
            var data = new Scripts.Common.DataManager();
            Scripts.Common.PlayerData save;
            Assert.True(data.TryLoad(Application.persistentDataPath + "/playerData", out save));
            save.noAdsPurchased = true;
            data.Save(Application.persistentDataPath + "/playerData", save);

            // This scene reads the edited save, so neither the banner nor the NoAds button should
            // appear.
            var scene = NewScene();
            Assert.False(AndroidAppodealClient.BannerShown);
            Assert.False(scene.Find("NoAds").activeSelf);
        }
    }
}
