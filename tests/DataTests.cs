/*
 * Checks the game's sound manager, its save and load code and two level editing tools by driving a
 * test scene and reading back log lines, AudioSource state and files. Sound checks use the
 * "[sound]" lines in the Printed log, taken from a length mark saved just before the calls, so
 * earlier output is left out. Pooled audio sources are read by reflection from SoundManager's
 * private static sourceList field and the private audioSource field of each entry. Save tests
 * write under saveFolder and, once, into Application.dataPath/Resources, where a finally block
 * deletes the file again.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Example;
using Scripts.Common;
using Scripts.Core;
using Scripts.Obstacles;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DataTests : GameTest
    {
        /// <summary>
        /// Takes the log from character offset mark onward, splits it into trimmed lines and keeps
        /// those that start with "[sound]". For example, a mark taken before two Play calls returns
        /// only the lines those calls printed.
        /// </summary>
        private string[] SoundsSince(int mark)
        {
            return Printed.Substring(mark).Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("[sound]")).ToArray();
        }

        /// <summary>
        /// Reaches the private static SoundManager.sourceList array and then the private
        /// audioSource field of the entry at index. If either field is renamed, GetField returns
        /// null and the test fails with a NullReferenceException rather than a failed assertion.
        /// </summary>
        private static AudioSource PoolSource(int index)
        {
            var pool = (Array)typeof(SoundManager).GetField("sourceList", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            object entity = pool.GetValue(index);
            return (AudioSource)entity.GetType().GetField("audioSource", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(entity);
        }

        private static float Volume(GameScene scene, string music)
        {
            return scene.Find(music).GetComponent<AudioSource>().volume;
        }

        [Fact]
        public void Sound_PlaysVariantsLoopsOnLinkedSourcesAndCrossfadesTheMusic()
        {
            var scene = NewScene();
            scene.Command("wait 0.1");
            int mark = Printed.Length;
            // Four calls in the same instant are expected to print three lines. The second
            // GachaSpining adds nothing, and the two CoinCollected calls print the variants Coin1
            // and then Coin2.
            SoundManager.Play("GachaSpining");
            SoundManager.Play("GachaSpining");
            SoundManager.Play("CoinCollected");
            SoundManager.Play("CoinCollected");
            // After 0.6 s both keys play again: CoinCollected goes back to Coin1, and GachaSpining
            // prints Tick once more.
            scene.Command("wait 0.6");
            SoundManager.Play("CoinCollected");
            SoundManager.Play("GachaSpining");
            Assert.Equal(new[] { "[sound] Tick", "[sound] Coin1", "[sound] Coin2", "[sound] Coin1", "[sound] Tick" },
                SoundsSince(mark));

            // PlayLooped returns a handle, and the test expects this first looped sound on pool
            // slot 0 with loop set.
            int? wind = SoundManager.PlayLooped("Wind");
            AudioSource source = PoolSource(0);
            Assert.True(source.isPlaying && source.loop);
            SoundManager.Stop(wind);
            Assert.False(source.isPlaying);
            // CarHit is expected to reuse slot 0. After that, the old wind handle and the unknown
            // handle 12345 must both leave it playing, and only the hit handle stops it.
            int? hit = SoundManager.PlayLooped("CarHit");
            SoundManager.Stop(wind);
            SoundManager.Stop(12345);
            Assert.True(source.isPlaying);
            Assert.Equal("CarHit", source.clip.name);
            SoundManager.Stop(hit);
            Assert.False(source.isPlaying);

            // Opening the Gacha window is expected to lower MenuMusic to 0.2 within a second, and
            // Back brings it back up to 1.
            scene.Command("click Gacha");
            scene.Command("wait 1");
            Assert.Equal(0.2f, Volume(scene, "MenuMusic"));
            scene.Command("click Back");
            scene.Command("wait 1");
            Assert.Equal(1f, Volume(scene, "MenuMusic"));

            // Starting a run swaps the music: MenuMusic goes to 0, GameMusic to 1, and GameTrack1
            // loops. A crash swaps them back. After Restart, the looped track is expected to be
            // GameTrack2.
            scene.Command("click Play");
            scene.Command("wait 1");
            Assert.Equal(0f, Volume(scene, "MenuMusic"));
            Assert.Equal(1f, Volume(scene, "GameMusic"));
            Assert.Contains("[sound] GameTrack1 (looped)", Printed);
            Crash();
            Assert.Equal(1f, Volume(scene, "MenuMusic"));
            Assert.Equal(0f, Volume(scene, "GameMusic"));
            scene.Command("click Restart");
            scene.Command("wait 1");
            Assert.Equal(1f, Volume(scene, "GameMusic"));
            Assert.Contains("[sound] GameTrack2 (looped)", Printed);
        }

        [Fact]
        public void SaveData_ADamagedSaveGivesTheDefaultsAndIsWrittenAnew()
        {
            // A file with text that cannot be read is placed where the player save lives before
            // the scene loads. The scene must still start with the default status.
            Directory.CreateDirectory(saveFolder);
            File.WriteAllText(saveFolder + "/playerData.bytes", "garbage");
            var scene = NewScene();
            Assert.Equal("[Start] coins 0 | best - | skin Skin1", scene.Status());
            GameManager.Instance.AddCoin(3);
            // The coins added after the damaged load must survive a quit, so the next scene
            // loading 3 coins shows that the save was written over.
            Quit(scene);
            Assert.Equal("[Start] coins 3 | best - | skin Skin1", NewScene().Status());
        }

        [Fact]
        public void SaveData_SavesAndLoadsFilesAndResourcesAndAMissingFileLoadsNothing()
        {
            var data = new DataManager();
            var save = new PlayerData { coins = 7, bestRecord = 12.5f };
            string path = saveFolder + "/sub/data";
            // Saving twice to the same path is expected to leave one file, data.bytes. So Save
            // adds the .bytes extension and overwrites, and the second save's 8 coins are the ones
            // read back.
            data.Save(path, save);
            save.coins = 8;
            data.Save(path, save);
            Assert.Equal(new[] { "data.bytes" }, Directory.GetFiles(saveFolder + "/sub").Select(Path.GetFileName));
            Assert.Equal(8, data.Load<PlayerData>(path).coins);
            PlayerData loaded;
            // TryLoad is given the file name with its .bytes extension, while Save and Load take
            // the path without it.
            Assert.True(data.TryLoad(path + ".bytes", out loaded));
            Assert.Equal(12.5f, loaded.bestRecord);
            Assert.False(data.TryLoad(saveFolder + "/missing", out loaded));
            Assert.Null(data.Load<PlayerData>(saveFolder + "/missing"));
            // Unreadable content makes Load return null, the same result as a missing file.
            File.WriteAllText(path + ".bytes", "garbage");
            Assert.Null(data.Load<PlayerData>(path));

            // A fresh GUID in the name keeps this file apart from any real resource and from other
            // runs of the test.
            string name = "test-" + Guid.NewGuid().ToString("N");
            string file = Application.dataPath + "/Resources/" + name + ".bytes";
            try
            {
                data.SaveToResources(name, save);
                Assert.True(File.Exists(file));
                Assert.Equal(8, data.LoadFromResources<PlayerData>(name).coins);
            }
            finally
            {
                File.Delete(file);
            }
            // Once the file is deleted, the same name is expected to load null.
            Assert.Null(data.LoadFromResources<PlayerData>(name));
        }

        [Fact]
        public void LevelTools_SetTheChunkEdgesAndRehashAndSortTheSoundList()
        {
            var scene = NewScene();
            Transform chunk = scene.Find("Chunk0").transform;
            // Chunk0 in the test scene is expected to get ChunkStart at (-6, -5) and ChunkEnd at
            // (-6, -11.5) in world space.
            chunk.GetComponent<ObstaclesGroupController>().SetStartEndPoints();
            Assert.Equal(new Vector3(-6, -5, 0), chunk.FindChild("ChunkStart").position);
            Assert.Equal(new Vector3(-6, -11.5f, 0), chunk.FindChild("ChunkEnd").position);

            // The loaded SoundList is changed in place: a new Alarm clip is added and the Wind
            // clip's key becomes Breeze. Save is then expected to sort clips by name in ordinal
            // order and to set each hash to its key's GetHashCode.
            var list = Resources.Load<SoundList>("SoundData/SoundListData");
            list.clips.Add(new SoundList.Clip
            {
                name = "Alarm", key = "Alarm", options = new SoundOptions(), variants = new[] { new AudioClip { name = "Beep" } },
            });
            list.clips.First(c => c.key == "Wind").key = "Breeze";
            list.Save();
            Assert.Equal(list.clips.Select(c => c.name).OrderBy(n => n, StringComparer.Ordinal), list.clips.Select(c => c.name));
            Assert.All(list.clips, c => Assert.Equal(c.key.GetHashCode(), c.hash));
            int mark = Printed.Length;
            // Playing by the new key Breeze must print the clip's variant Wind, and Alarm must
            // print its only variant, Beep.
            SoundManager.Play("Breeze");
            SoundManager.Play("Alarm");
            Assert.Equal(new[] { "[sound] Wind", "[sound] Beep" }, SoundsSince(mark));
        }
    }
}
