using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Example;
using Scripts.Core;
using Scripts.Obstacles;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test plays in its own save folder, on a program started afresh: the engine is cleared
    /// and the game's static fields are back to their first values.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        private static readonly Dictionary<FieldInfo, object> s_firstValues = typeof(Scripts.Core.GameManager).Assembly.GetTypes()
            .Where(t => !t.ContainsGenericParameters)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral && !f.IsInitOnly)
            .ToDictionary(f => f, f => f.GetValue(null));

        protected readonly StringWriter output = new StringWriter();
        protected readonly string saveFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

        protected GameTest()
        {
            Console.SetOut(output);
            UnityPurchasing.Bought.Clear();
            Analytics.Events.Clear();
            LocalNotification.Notifications.Clear();
        }

        /// <summary>
        /// Starts the program anew on the same save folder; beforeStart sets up the outside services.
        /// </summary>
        protected GameScene NewScene(Action beforeStart = null)
        {
            EngineLoop.Clear();
            foreach (KeyValuePair<FieldInfo, object> first in s_firstValues)
            {
                first.Key.SetValue(null, first.Value);
            }
            PlayGamesPlatform.Reset();
            UnityEngine.Random.InitState(7);
            Application.persistentDataPath = saveFolder;
            beforeStart?.Invoke();
            return GameScene.Build();
        }

        protected string Printed
        {
            get { return output.ToString(); }
        }

        protected static PlayerController Player
        {
            get { return UnityEngine.Object.FindObjectOfType<PlayerController>(); }
        }

        protected static GUIController.WindowType Window
        {
            get { return GUIController.Instance.m_currentWindowType; }
        }

        protected static void Quit(GameScene scene)
        {
            scene.Command("quit");
        }

        /// <summary>
        /// Steps frames until the condition holds, for at most that much time.
        /// </summary>
        protected static void StepUntil(Func<bool> done, float seconds)
        {
            for (float t = 0; t < seconds && !done(); t += EngineLoop.FrameStep)
            {
                EngineLoop.Step();
            }
            Assert.True(done());
        }

        /// <summary>
        /// Clicks Play and steps until the player has appeared and falls.
        /// </summary>
        protected static void StartFall(GameScene scene)
        {
            scene.Command("click Play");
            SpriteRenderer skin = Player.GetComponentInChildren<SpriteRenderer>();
            StepUntil(() => skin.enabled && skin.color.a == 1f, 3f);
        }

        /// <summary>
        /// Moves the falling player onto a patrolling obstacle and lets the crash play out until a
        /// game over window has faded in.
        /// </summary>
        protected static void Crash()
        {
            Player.transform.position = UnityEngine.Object.FindObjectOfType<KillOnCollision>().transform.position;
            StepUntil(() => Window == GUIController.WindowType.GameOver || Window == GUIController.WindowType.GameOverRecord, 5f);
            EngineLoop.Run(0.6f);
        }

        public void Dispose()
        {
            EngineLoop.Clear();
            Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
            if (Directory.Exists(saveFolder))
            {
                Directory.Delete(saveFolder, true);
            }
        }
    }
}
