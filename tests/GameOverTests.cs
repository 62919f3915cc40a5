/*
 * Tests the end of a run and what follows it: the crash effects, the choice between the GameOver
 * and GameOverRecord windows, Restart, Home, and the one-time revive. Each test drives a scene
 * with the GameTest helpers StartFall, Crash, Quit and StepUntil and with "wait" and "click"
 * commands. It then checks the open Window, Time.timeScale, positions, volumes and log lines. Two
 * tests quit and open a new scene, so the best record and window counts are checked across a
 * restart of the program.
 */
using System.Linq;
using GooglePlayGames;
using Scripts.Common;
using Scripts.Core;
using Scripts.Obstacles;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class GameOverTests : GameTest
    {
        [Fact]
        public void Crash_SavesAndReportsABeatenBestThrowsThePlayerFreezesTimeAndOpensTheRecordWindow()
        {
            var scene = NewScene();
            StartFall(scene);
            scene.Command("wait 2");
            // The KillOnCollision object's position is taken before the crash. The car is then
            // expected 1.5 to 2.5 units below it, and the player more than 0.5 above it.
            Vector3 hit = Object.FindObjectOfType<KillOnCollision>().transform.position;
            Crash();
            // The best score is the negated distance rounded to a whole number. For example, a
            // distance of -23.6 gives 24, which is the value expected on the leaderboard and in
            // the next scene's status.
            int best = Mathf.RoundToInt(-Player.distance);

            Assert.Contains("[sound] Hit", Printed);
            Assert.Contains("[sound] CarHit", Printed);
            GameObject car = scene.Find("Car");
            Assert.True(car.GetComponent<SpriteRenderer>().enabled);
            Assert.InRange(car.transform.position.y, hit.y - 2.5f, hit.y - 1.5f);
            Assert.True(Player.transform.position.y > hit.y + 0.5f);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(GUIController.WindowType.GameOverRecord, Window);
            GameObject record = scene.Find("GameOverRecord");
            Assert.Equal(1f, record.GetComponent<CanvasGroup>().alpha);
            Assert.False(scene.Find("Gameplay").activeSelf);
            // The screenshot must exist, and the record window's RawImage must show that same
            // texture instance.
            Assert.NotNull(Screenshooter.Instance.texture);
            Assert.Same(Screenshooter.Instance.texture, record.GetComponentInChildren<RawImage>().texture);
            Assert.Equal(best, PlayGamesPlatform.Instance.BestScores["YOUR_LEADERBOARD_ID"]);
            Quit(scene);

            scene = NewScene();
            Assert.Contains("| best " + best + " |", scene.Status());
        }

        /// <summary>
        /// The same run in a restarted program crashes at the same distance: it only equals the
        /// best. The next runs crash at once, at 0 m.
        /// </summary>
        [Fact]
        public void GameOver_EqualBestIsNoRecordAndEveryFewWindowsAMutedSkippableVideoPlays()
        {
            var scene = NewScene();
            StartFall(scene);
            scene.Command("wait 1");
            Crash();
            Assert.Equal(GUIController.WindowType.GameOverRecord, Window);
            // The second program run repeats this fall and crashes at the same distance, so it
            // ties the saved best and no record is set.
            float best = Player.distance;
            Quit(scene);

            scene = NewScene();
            float lowestVolume = 1;
            // Keeps the lowest AudioListener.volume seen at any window change. It stays 1 until
            // the video plays, and a 0 shows the sound was muted during it.
            GUIController.OnWindowChanged += type => lowestVolume = System.Math.Min(lowestVolume, AudioListener.volume);
            StartFall(scene);
            scene.Command("wait 1");
            Crash();
            Assert.Equal(GUIController.WindowType.GameOver, Window);
            Assert.Equal(best, Player.distance);
            // The first GameOver window of this scene has already opened, and each pass adds one
            // more, ending at the fifth. Before each further crash, no video may have played yet.
            for (int gameOvers = 2; gameOvers <= 5; gameOvers++)
            {
                Assert.DoesNotContain("[ads] skippable video", Printed);
                Assert.Equal(1f, lowestVolume);
                scene.Command("click Restart");
                StartFall(scene);
                Crash();
                Assert.Equal(GUIController.WindowType.GameOver, Window);
            }
            Assert.Single(Printed.Split('\n'), line => line.StartsWith("[ads] skippable video"));
            Assert.Equal(0f, lowestVolume);
            Assert.Equal(1f, AudioListener.volume);
        }

        [Fact]
        public void Restart_BeginsAFreshRunAndHomeReturnsToTheStartWindow()
        {
            var scene = NewScene();
            StartFall(scene);
            scene.Command("wait 4");
            Crash();
            // A 4 s fall moves the chunks, so the top active chunk is lower than its starting y of
            // -4.
            Assert.True(TopActiveChunkY(scene) < -4f);

            // Restart is expected to put back the starting layout: player at the origin, camera at
            // (0, 1, -10), Chunk0 at -4 and Chunk1 at -17 with Chunk2 inactive, and the car hidden
            // at y -50.
            Assert.True(scene.Click("Restart"));
            Assert.Equal(GUIController.WindowType.Gameplay, Window);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(Vector3.zero, Player.transform.position);
            Assert.Equal(new Vector3(0, 1, -10), Camera.main.transform.position);
            Assert.Equal(-4f, scene.Find("Chunk0").transform.position.y);
            Assert.Equal(-17f, scene.Find("Chunk1").transform.position.y);
            Assert.True(scene.Find("Chunk0").activeSelf && scene.Find("Chunk1").activeSelf);
            Assert.False(scene.Find("Chunk2").activeSelf);
            Assert.False(scene.Find("Car").GetComponent<SpriteRenderer>().enabled);
            Assert.Equal(-50f, scene.Find("Car").transform.position.y);
            StartFall(scene);
            scene.Command("wait 1");
            // After 1 s of a fresh fall, the player is expected to be between -6 and -4.
            Assert.InRange(Player.transform.position.y, -6f, -4f);

            Crash();
            scene.Command("click Home");
            scene.Command("wait 0.5");
            Assert.Equal(GUIController.WindowType.Start, Window);
            Assert.Equal(1f, scene.Find("Start").GetComponent<CanvasGroup>().alpha);
            Assert.False(scene.Find("GameOver").activeSelf || scene.Find("GameOverRecord").activeSelf);
            Assert.Equal(1f, Time.timeScale);
            Assert.StartsWith("[Start] coins ", scene.Status());
        }

        [Fact]
        public void Revive_GoesOnFromTheCrashInvincibleWithRocksAndTheChunkAboveClearedOnce()
        {
            var scene = NewScene();
            StartFall(scene);
            scene.Command("wait 4");
            Crash();
            // The crash state is recorded so the revive can be compared with it: the distance, the
            // top chunk, the screenshot, and at least one falling rock present.
            float distance = Player.distance;
            float topChunk = TopActiveChunkY(scene);
            Texture2D screenshot = Screenshooter.Instance.texture;
            FallingObstacle rock = Object.FindObjectOfType<FallingObstacle>();
            Assert.NotNull(rock);

            // Revive is expected to play a rewarded video, resume at normal time scale with the
            // player invincible, and move the distance 1 to 3 below its crash value. It also
            // clears every FallingObstacle and leaves the top active chunk lower than before.
            scene.Command("click Revive");
            Assert.Contains("[ads] rewarded video", Printed);
            Assert.Equal(GUIController.WindowType.Gameplay, Window);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(PlayerController.invincible);
            Assert.InRange(Player.distance, distance - 3f, distance - 1f);
            Assert.Null(Object.FindObjectOfType<FallingObstacle>());
            Assert.True(TopActiveChunkY(scene) < topChunk);
            SpriteRenderer skin = Player.GetComponentInChildren<SpriteRenderer>();
            // While invincible, the skin's alpha must drop below 0.5 within 0.5 s. After 2 s more,
            // invincibility has ended and alpha is back at 1.
            StepUntil(() => skin.color.a < 0.5f, 0.5f);
            scene.Command("wait 2");
            Assert.False(PlayerController.invincible);
            Assert.Equal(1f, skin.color.a);

            // The rock cleared by the revive comes back from the pool with its full ten seconds.
            Assert.False(rock.gameObject.activeSelf);
            // Invincibility is set by hand so the fall can go on without a crash until the pooled
            // rock is active again. The 9.9 s run stays just under its ten seconds.
            PlayerController.invincible = true;
            StepUntil(() => rock.gameObject.activeSelf, 2f);
            EngineLoop.Run(9.9f);
            Assert.True(rock.gameObject.activeSelf);
            PlayerController.invincible = false;

            Crash();
            // The revive is offered only once per run, so the second crash has no Revive to click.
            Assert.False(scene.Click("Revive"));
            // Uses the engine's overloaded == rather than Assert.Null, because a destroyed texture
            // compares equal to null while the reference itself is still set.
            Assert.True(screenshot == null);
        }

        /// <summary>
        /// A crash at 0 m opens GameOver; after the revive the run beats the best, so the next
        /// crash opens GameOverRecord for the first time.
        /// </summary>
        [Fact]
        public void ReviveButton_ShownOncePerCrashWhicheverWindowOpensNext()
        {
            var scene = NewScene();
            StartFall(scene);
            Crash();
            Assert.Equal(GUIController.WindowType.GameOver, Window);
            // Click returns whether the button could be clicked, so true here means Revive was
            // offered at the 0 m GameOver.
            Assert.True(scene.Click("Revive"));
            scene.Command("wait 3");
            Crash();
            Assert.Equal(GUIController.WindowType.GameOverRecord, Window);
            Assert.False(scene.Click("Revive"));

            // Restart begins a new run, and with it the revive is offered again.
            scene.Command("click Restart");
            StartFall(scene);
            Crash();
            Assert.True(scene.Click("Revive"));
        }

        /// <summary>
        /// A chunk that comes out of the pool for the first time wakes its coins in the step that
        /// brings it in; a crash in that same step is counted once and the revive goes on.
        /// </summary>
        [Fact]
        public void Revive_AfterACrashInTheStepThatBringsAChunkInForTheFirstTime()
        {
            var scene = NewScene();
            StartFall(scene);
            scene.Command("wait 2");
            var chunk0 = scene.Find("Chunk0").GetComponent<ObstaclesGroupController>();
            // Marks Chunk0 as out of view over and over until the manager brings Chunk2 in from
            // the pool.
            while (!scene.Find("Chunk2").activeSelf)
            {
                Object.FindObjectOfType<ObstaclesManager>().OnObstaclesOutOfView(chunk0);
            }
            // Two collisions 0.3 s apart must add up to one crash. The single "[sound] Hit" line
            // checked at the end relies on this.
            EventsManager.TriggerCollisionWithObstacle();
            EngineLoop.Run(0.3f);
            EventsManager.TriggerCollisionWithObstacle();
            // Waits up to 5 s for the record window, then 0.6 s more before the revive is clicked.
            StepUntil(() => Window == GUIController.WindowType.GameOverRecord, 5f);
            EngineLoop.Run(0.6f);

            scene.Command("click Revive");
            scene.Command("wait 3");
            Assert.Single(Printed.Split('\n'), line => line.StartsWith("[sound] Hit"));
            Assert.Equal(GUIController.WindowType.Gameplay, Window);
            Assert.Equal(1f, Time.timeScale);
        }

        /// <summary>
        /// Gives the highest y among the chunks that are active, and is used to see whether chunks
        /// have moved down or been cleared.
        /// </summary>
        private static float TopActiveChunkY(Example.GameScene scene)
        {
            return new[] { "Chunk0", "Chunk1", "Chunk2" }.Select(scene.Find).Where(c => c.activeSelf).Max(c => c.transform.position.y);
        }
    }
}
