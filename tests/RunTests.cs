/*
 * Drives whole runs of the game through the shared GameTest harness: each test builds a scene,
 * starts a fall, steps the engine loop and checks what the player sees and hears. The tests cover
 * the camera zoom and music, steering, coins, obstacles, themes and chunk recycling. Long falls
 * set PlayerController.invincible so nothing ends the run early, and clear it before a crash is
 * wanted. Helpers find the active chunks' saws, read the falling rocks from the engine's private
 * object list, and check where a chunk is placed once one is passed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Scripts.Core;
using Scripts.Obstacles;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class RunTests : GameTest
    {
        [Fact]
        public void Run_PlayZoomsOntoThePlayerWhoThenFallsAndTheDistanceCounts()
        {
            var scene = NewScene();
            Camera camera = Camera.main;
            SpriteRenderer skin = Player.GetComponentInChildren<SpriteRenderer>();
            // The menu camera starts at orthographic size 8, so the zoom checked below runs from 8
            // down past 5.2.
            Assert.Equal(8f, camera.orthographicSize);
            Assert.True(scene.Click("Play"));
            // One step after the click is enough to reach the gameplay window with a 0m distance
            // label.
            EngineLoop.Step();
            Assert.Equal(GUIController.WindowType.Gameplay, Window);
            Assert.Equal("0m", scene.distanceLabel.text);
            // Set on the shadow itself, a text has no shadow of its own to update.
            scene.Find("Shadow").GetComponent<TextWithShadow>().text = "0m";

            // The camera zooms in (to 5.1: the loop stops one step short of 5), then moves onto the
            // player, and only then does the player appear. Meanwhile the game track only rises.
            AudioSource gameMusic = scene.Find("GameMusic").GetComponent<AudioSource>();
            // volume starts at 0, so the first frame's check always passes; each later frame
            // asserts the game track is never quieter than on the frame before.
            float volume = 0f;
            StepUntil(() =>
            {
                Assert.True(gameMusic.volume >= volume);
                volume = gameMusic.volume;
                return camera.orthographicSize < 5.2f;
            }, 1f);
            // When the zoom has passed 5.2 the skin is still hidden; it appears within the next
            // 1.5 s, once the camera has moved.
            Assert.False(skin.enabled);
            StepUntil(() => skin.enabled, 1.5f);
            // The camera settles 2 units below the player, checked to two decimals, and the player
            // is still at y 0.
            Assert.Equal(Player.transform.position.y - 2f, camera.transform.position.y, 2);
            Assert.Equal(0f, Player.transform.position.y);
            Assert.Equal("0m", scene.distanceLabel.text);
            // By now the music has crossed over: the menu track is silent and the game track is at
            // full volume.
            Assert.Contains("[sound] GameTrack1", Printed);
            Assert.Equal(0f, scene.Find("MenuMusic").GetComponent<AudioSource>().volume);
            Assert.Equal(1f, scene.Find("GameMusic").GetComponent<AudioSource>().volume);

            // After 2.5 s of falling the run has 3 coins and 12m; Chunk0 is deactivated once
            // passed, while Chunk2 is active.
            scene.Command("wait 2.5");
            Assert.Equal("[Gameplay] coins 3 | 12m | skin Skin1", scene.Status());
            StepUntil(() => !scene.Find("Chunk0").activeSelf, 1.5f);
            Assert.True(scene.Find("Chunk2").activeSelf);
        }

        [Fact]
        public void Steer_DragMovesThePlayerTheSameWayClampedAndTheSkinFacesIt()
        {
            var scene = NewScene();
            // Right after the fall starts, a swipe of 200 leaves x at 0, so steering is checked
            // only after 0.4 s more.
            StartFall(scene);
            Transform player = Player.transform;
            Transform skin = player.FindChild("Skin");
            scene.Command("swipe 200");
            Assert.Equal(0f, player.position.x);

            scene.Command("wait 0.4");
            // A swipe of 72 moves the player 1 unit. A positive swipe moves right and flips the
            // skin to a negative x scale, so it faces the move.
            scene.Command("swipe 72");
            Assert.Equal(1f, player.position.x, 3);
            Assert.True(skin.localScale.x < 0);
            // A swipe of -720 would be -10 units, but x is clamped at -3.5; 720 likewise stops at
            // 3.5. Each swipe flips the skin to face its direction.
            scene.Command("swipe -720");
            Assert.Equal(-3.5f, player.position.x);
            Assert.True(skin.localScale.x > 0);
            scene.Command("swipe 720");
            Assert.Equal(3.5f, player.position.x);
            Assert.True(skin.localScale.x < 0);
            // Steering into either edge does not end the run.
            Assert.Equal(GUIController.WindowType.Gameplay, Window);
        }

        [Fact]
        public void Coins_CountOnceShowAndAreSavedWithTheNextSave()
        {
            var scene = NewScene();
            ParticleSystem particles = scene.Find("CoinParticles").GetComponent<ParticleSystem>();
            StartFall(scene);
            // The fall collects 3 coins within 2 s; by then the particle system has emitted 30 and
            // the coin sound has played.
            StepUntil(() => scene.coinsLabel.text == "3", 2f);
            Assert.Equal(30, particles.emitted);
            Assert.Contains("[sound] Coin1", Printed);

            // Back onto a coin already collected: it does not count again.
            Player.transform.position = scene.Find("Coin").transform.position;
            // 0.3 s on the spot of the coin already taken leaves both the count and the particle
            // total unchanged.
            EngineLoop.Run(0.3f);
            Assert.Equal("3", scene.coinsLabel.text);
            Assert.Equal(30, particles.emitted);

            // Quitting saves the 3 coins, so a fresh scene starts with them and with no best
            // distance.
            Quit(scene);
            Assert.Equal("[Start] coins 3 | best - | skin Skin1", NewScene().Status());
        }

        [Fact]
        public void Obstacles_PatrolAreThrownFromAboveFallFasterAndEndTheRunUnlessInvincible()
        {
            var scene = NewScene();
            // Child 1 of Chunk0's Saw is the moving part; it already patrols before Play is
            // pressed.
            Transform saw = scene.Find("Chunk0").transform.FindChild("Saw").GetChild(1);
            float min = 0, max = 0;
            // The loop runs 420 steps. max is tracked over all of them, but min is held at 0 for
            // the first 210; the saw reaches about 3 on both sides.
            for (int i = 0; i < 420; i++)
            {
                EngineLoop.Step();
                max = System.Math.Max(max, saw.position.x);
                min = i < 210 ? 0 : System.Math.Min(min, saw.position.x);
            }
            Assert.InRange(max, 2.9f, 3.1f);
            Assert.InRange(min, -3.1f, -2.9f);

            // Throws are counted in frames from the start of the fall (time stops if the run ends).
            scene.Click("Play");
            // The skin turning visible marks the start of the fall, which is frame 0 for the throw
            // times.
            StepUntil(() => Player.GetComponentInChildren<SpriteRenderer>().enabled, 3f);
            PlayerController.invincible = true;
            var throws = new List<float>();
            Transform first = null;
            List<Transform> before = Rocks();
            // A throw is a rock that is new since the last frame and sits exactly 6 above the
            // player. The loop stops after two throws or 540 frames.
            for (int frame = 1; frame <= 540 && throws.Count < 2; frame++)
            {
                EngineLoop.Step();
                List<Transform> now = Rocks();
                Vector3 above = Player.transform.position + new Vector3(0, 6);
                Transform rock = now.Except(before).FirstOrDefault(r => (r.position - above).magnitude < 0.001f);
                if (rock != null)
                {
                    throws.Add(frame * EngineLoop.FrameStep);
                    // Only the first rock is kept, so its fall can be measured against the
                    // player's.
                    first = first ?? rock;
                }
                before = now;
            }
            Assert.Equal(2, throws.Count);
            // Each throw comes 2 to 4.02 s after the one before. The second gap differs from the
            // first by over 0.05 s, so the throws are not on a fixed period.
            Assert.InRange(throws[0], 2f, 4.02f);
            Assert.InRange(throws[1] - throws[0], 2f, 4.02f);
            Assert.True(System.Math.Abs(2 * throws[0] - throws[1]) > 0.05f);
            // 1.5 faster than the player.
            Assert.Equal(6f - 1.5f * (throws[1] - throws[0]), first.position.y - Player.transform.position.y, 2);

            // Touching a saw while invincible plays no hit sound and keeps gameplay. With
            // invincibility off, touching the first rock ends the run with the hit sound.
            Player.transform.position = Saws(scene).First().position;
            EngineLoop.Step();
            Assert.DoesNotContain("[sound] Hit", Printed);
            Assert.Equal(GUIController.WindowType.Gameplay, Window);
            PlayerController.invincible = false;
            Player.transform.position = first.position;
            StepUntil(() => Window != GUIController.WindowType.Gameplay, 3f);
            Assert.Contains("[sound] Hit", Printed);

            // After the game over, a 0.5 s wait and Restart begin a new fall, which Crash then
            // ends.
            scene.Command("wait 0.5");
            scene.Command("click Restart");
            StepUntil(() => Player.GetComponentInChildren<SpriteRenderer>().enabled, 2f);
            Crash();
        }

        [Fact]
        public void Themes_EachLastsItsTimeThenTheNextBeginsAndARestartGoesBackToTheFirst()
        {
            var scene = NewScene();
            SpriteRenderer background = scene.Find("Background").GetComponent<SpriteRenderer>();
            StartFall(scene);
            PlayerController.invincible = true;
            // Invincibility keeps the run going. The first theme holds for 9.8 s at speed 5;
            // within 0.2 s more the second theme begins, at speed 6 and with its own saw prefab.
            EngineLoop.Run(9.8f);
            Assert.Equal("Sky", background.sprite.name);
            Assert.Equal(5f, Player.GetCurrentSpeed());
            Assert.All(Saws(scene), s => Assert.Equal("SawTheme1(Clone)", s.name));

            StepUntil(() => background.sprite.name == "Clouds", 0.2f);
            Assert.Equal(6f, Player.GetCurrentSpeed());
            Assert.All(Saws(scene), s => Assert.Equal("SawTheme2(Clone)", s.name));
            // The saw nearest x 0 is picked so it is away from the ends of its patrol, where it
            // turns. One step moves it 2.5/60 units, checked to three decimals.
            Transform saw = Saws(scene).OrderBy(s => Mathf.Abs(s.position.x)).First();
            float x = saw.position.x;
            EngineLoop.Step();
            Assert.Equal(2.5f / 60, Mathf.Abs(saw.position.x - x), 3);

            PlayerController.invincible = false;
            // A Restart after a crash brings back the first theme's sprite, speed and saws at
            // once.
            Crash();
            scene.Command("click Restart");
            Assert.Equal("Sky", background.sprite.name);
            Assert.Equal(5f, Player.GetCurrentSpeed());
            Assert.All(Saws(scene), s => Assert.Equal("SawTheme1(Clone)", s.name));
        }

        [Fact]
        public void Rule_APassedChunkIsPooledAndAPooledOneGoesUnderTheLowestAndRestartResetsThem()
        {
            var scene = NewScene();
            // The chunks are held by reference so their state and positions can be read after
            // pooling.
            GameObject[] chunks = { scene.Find("Chunk0"), scene.Find("Chunk1"), scene.Find("Chunk2") };
            StartFall(scene);
            PlayerController.invincible = true;
            // The first pass pools Chunk0 and brings Chunk2 into play; the second pass then has to
            // reuse a pooled chunk.
            PassTopChunk(chunks);
            Assert.True(chunks[2].activeSelf);
            PassTopChunk(chunks);

            PlayerController.invincible = false;
            Crash();
            scene.Command("click Restart");
            // Restart puts Chunk0 at y -4 and Chunk1 at y -17 with Chunk2 inactive, so the cycle
            // runs again from the same layout.
            Assert.Equal(new[] { true, true, false }, chunks.Select(c => c.activeSelf));
            Assert.Equal(new Vector3(0, -4), chunks[0].transform.position);
            Assert.Equal(new Vector3(0, -17), chunks[1].transform.position);
            PlayerController.invincible = true;
            PassTopChunk(chunks);
        }

        /// <summary>
        /// Falls until the upper active chunk is passed, then checks that a chunk was placed 3 under
        /// the lower one's end, centred, and the lower one stayed.
        /// </summary>
        private static void PassTopChunk(GameObject[] chunks)
        {
            // Active chunks are sorted by y in ascending order, so active[0] is the lower chunk
            // and active[1] the upper one about to be passed. Exactly two must be active.
            GameObject[] active = chunks.Where(c => c.activeSelf).OrderBy(c => c.transform.position.y).ToArray();
            Assert.Equal(2, active.Length);
            Vector3 lower = active[0].transform.position;
            Vector3 passed = active[1].transform.position;
            // end is the y of the lower chunk's ChunkEnd child, which the new chunk's placement is
            // measured from.
            float end = active[0].transform.FindChild("ChunkEnd").position.y;
            // Waits up to 5 s until the upper chunk is either pooled or moved, whichever happens
            // first.
            StepUntil(() => !active[1].activeSelf || active[1].transform.position.y != passed.y, 5f);

            Vector3[] now = chunks.Where(c => c.activeSelf).Select(c => c.transform.position).OrderBy(p => p.y).ToArray();
            // For example, if the lower chunk's end is at -30, the active positions must be (0,
            // -33) and then the lower chunk's unchanged position.
            Assert.Equal(new[] { new Vector3(0, end - 3f), lower }, now);
        }

        private static IEnumerable<Transform> Saws(Example.GameScene scene)
        {
            // Only active chunks count. ToArray fixes the result when the method is called, so
            // later theme swaps do not change it.
            return Enumerable.Range(0, 3).Select(i => scene.Find("Chunk" + i)).Where(c => c.activeSelf)
                .Select(c => c.transform.FindChild("Saw").GetChild(1)).ToArray();
        }

        /// <summary>
        /// The falling obstacles in the scene, read from the engine's list of objects.
        /// </summary>
        private static List<Transform> Rocks()
        {
            // Reads EngineLoop's private static s_objects list through reflection; the cast throws
            // if the field's type is not List<GameObject>.
            var objects = (List<GameObject>)typeof(EngineLoop).GetField("s_objects", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Objects that are inactive in the hierarchy or have no FallingObstacle are skipped.
            return objects.Where(o => o.activeInHierarchy && o.GetComponent<FallingObstacle>() != null).Select(o => o.transform).ToList();
        }
    }
}
