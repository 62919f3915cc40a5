/*
 * Checks the skin shop and the prize wheel: buying and selecting skins with coins, spinning the
 * wheel to a seeded result, the spin cooldown, and the prize weights. Small helpers read a skin
 * button's state, its price colour and the wheel's z angle. The status line follows the coins, the
 * worn skin and the cooldown clock, and is matched with a pattern where the seconds may vary.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Example;
using Scripts.Core;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ShopTests : GameTest
    {
        private static ItemState State(GameScene scene, string skin)
        {
            return scene.Find(skin).GetComponent<ShopButton>().State;
        }

        private static Color PriceColor(GameScene scene, string skin)
        {
            return scene.Find(skin).transform.FindChild("Price").GetComponent<Text>().color;
        }

        private static float WheelAngle(GameScene scene)
        {
            return scene.Find("Wheel").transform.eulerAngles.z;
        }

        [Fact]
        public void Shop_BuysWithEnoughCoinsSelectsOpenedSkinsAndKeepsTheSkinWorn()
        {
            var scene = NewScene();
            // 100 coins are enough for Skin3, whose price shows white, but not for Skin4, shown in
            // the noMoney red.
            GameManager.Instance.AddCoin(100);
            scene.Command("click Shop");
            Color noMoney = new Color(1, 0.3f, 0.3f);
            Assert.Equal(ItemState.Selected, State(scene, "Skin1"));
            Assert.Equal(ItemState.Locked, State(scene, "Skin3"));
            Assert.Equal(Color.white, PriceColor(scene, "Skin3"));
            Assert.Equal(noMoney, PriceColor(scene, "Skin4"));

            // Clicking a skin the player cannot afford changes nothing and plays no win sound.
            scene.Command("click Skin4");
            Assert.Equal(ItemState.Locked, State(scene, "Skin4"));
            Assert.Equal("[Shop] coins 100 | best - | skin Skin1", scene.Status());
            Assert.DoesNotContain("[sound] WinSkin", Printed);

            // Buying Skin3 spends all 100 coins, wears it and leaves Skin1 opened, so Skin2's
            // price turns red. It also plays the unlock effects and logs one SkinUnlocked event.
            scene.Command("click Skin3");
            scene.Command("wait 1");
            Assert.Equal("[Shop] coins 0 | best - | skin Skin3", scene.Status());
            Assert.Equal(ItemState.Selected, State(scene, "Skin3"));
            Assert.Equal(ItemState.Opened, State(scene, "Skin1"));
            Assert.Equal(noMoney, PriceColor(scene, "Skin2"));
            Assert.Equal(30, scene.Find("UnlockParticles").GetComponent<ParticleSystem>().emitted);
            Assert.Contains("[sound] WinSkin", Printed);
            Assert.Equal("Skin3", Analytics.Events.Single(e => e.Name == "SkinUnlocked").Data["skinId"]);

            // An opened skin is selected for free; the skin worn at Quit comes back after a
            // reload.
            scene.Command("click Skin1");
            Assert.Equal("[Shop] coins 0 | best - | skin Skin1", scene.Status());
            scene.Command("click Skin3");
            Quit(scene);

            scene = NewScene();
            Assert.Equal("[Start] coins 0 | best - | skin Skin3", scene.Status());
            scene.Command("click Shop");
            Assert.Equal(ItemState.Opened, State(scene, "Skin1"));
            Assert.Equal(ItemState.Selected, State(scene, "Skin3"));
        }

        [Fact]
        public void Gacha_SpinTurnsToTheSectorShowsAndGivesTheLastSkinThenWaits()
        {
            var scene = NewScene();
            // The seed fixes which prize the spin picks.
            UnityEngine.Random.InitState(65);
            scene.Command("click Gacha");
            scene.Command("click Spin");
            scene.Command("wait 2");
            // Two seconds in, the wheel is still turning: the menu music is lowered to 0.2, ticks
            // play and the arrow is in its Hit state.
            Assert.Equal(0.2f, scene.Find("MenuMusic").GetComponent<AudioSource>().volume);
            Assert.Contains("[sound] Tick", Printed);
            Assert.Equal("Hit", scene.Find("Arrow").GetComponent<Animator>().state);

            scene.Command("wait 5");
            // After 7 s in all, the wheel rests at 720 plus five sectors of 360/7, mod 360, about
            // 257.14 degrees. The prize Skin6 is worn, and a 12-hour cooldown is counting down.
            Assert.Equal((720 + 5 * 360f / 7) % 360, WheelAngle(scene), 2);
            Assert.Equal("Skin6", scene.Find("SkinImage").GetComponent<Image>().sprite.name);
            Assert.Matches(@"^\[Gacha\] coins 0 \| best - \| skin Skin6 \| gacha 11:59:5\d$", scene.Status());

            // A second spin during the cooldown leaves both the wheel and the win count as they
            // were.
            int wins = Regex.Matches(Printed, "WinSkin").Count;
            scene.Command("click Spin");
            scene.Command("wait 7");
            Assert.Equal((720 + 5 * 360f / 7) % 360, WheelAngle(scene), 2);
            Assert.Equal(wins, Regex.Matches(Printed, "WinSkin").Count);
        }

        [Fact]
        public void Gacha_PicksPrizesByTheirWeights()
        {
            var scene = NewScene();
            var gacha = scene.root.GetComponentsInChildren<GachaMenu>(true).Single();
            // GetRandomPrizeIndex is private, so it is called through reflection, 100000 times.
            MethodInfo pick = typeof(GachaMenu).GetMethod("GetRandomPrizeIndex", BindingFlags.Instance | BindingFlags.NonPublic);
            int[] counts = new int[7];
            const int spins = 100000;
            for (int i = 0; i < spins; i++)
            {
                counts[(int)pick.Invoke(gacha, null)]++;
            }
            // The weights sum to 100, so each one is a percent. Each observed share must lie
            // within 0.5 points of its weight, for example 0.295 to 0.305 for index 0.
            int[] weights = { 30, 20, 5, 10, 20, 10, 5 };
            for (int i = 0; i < weights.Length; i++)
            {
                Assert.InRange(counts[i] / (double)spins, weights[i] / 100.0 - 0.005, weights[i] / 100.0 + 0.005);
            }
        }

        [Fact]
        public void Gacha_SpinsOnlyTwelveHoursAfterTheLastSpinAndGivesTheCoinsShown()
        {
            var scene = NewScene();
            // A spin 11 hours ago leaves about one hour of cooldown, so Spin does nothing and the
            // wheel stays at 0.
            GachaMenu.LastSpinDateLoaded(DateTime.Now.AddHours(-11));
            scene.Command("click Gacha");
            scene.Command("click Spin");
            scene.Command("wait 7");
            Assert.Matches(@"^\[Gacha\] coins 0 \| best - \| skin Skin1 \| gacha 00:59:5\d$", scene.Status());
            Assert.Equal(0f, WheelAngle(scene));
            scene.Command("click Back");

            // A spin 13 hours ago is past the 12-hour wait, so no cooldown shows. The spin gives
            // the coins on the prize label and starts the cooldown again.
            GachaMenu.LastSpinDateLoaded(DateTime.Now.AddHours(-13));
            scene.Command("click Gacha");
            Assert.False(scene.cooldownText.gameObject.activeInHierarchy);
            scene.Command("click Spin");
            scene.Command("wait 7");
            string amount = scene.Find("CoinsPrize").GetComponentInChildren<Text>().text;
            Assert.Matches(@"^\[Gacha\] coins " + amount + @" \| best - \| skin Skin1 \| gacha 11:59:5\d$", scene.Status());
            Assert.NotEqual("0", amount);
        }
    }
}
