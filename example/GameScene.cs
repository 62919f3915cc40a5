/*
 * Builds a playable scene entirely in code and drives it from typed commands. Build creates every
 * object under an inactive root, world first, then the interface, then the services. It fills
 * serialized fields through reflection with Add and Set, and only then activates the root, so each
 * component wakes with its fields in place. Command, Click and Swipe feed input and advance the
 * engine through EngineLoop, while Status and Find read back the labels and objects kept in this
 * instance's fields. Those fields, gui among them, are assigned during Build, so the commands only
 * work on an instance that Build returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Scripts;
using Scripts.Background;
using Scripts.Core;
using Scripts.Gui;
using Scripts.Obstacles;
using Scripts.Sound;

namespace Example
{
    /// <summary>
    /// The host's part: builds the scene's objects with the values a scene would hold, wires the
    /// buttons as a scene does, steps frames for typed commands and reads what the screen shows.
    /// </summary>
    public class GameScene
    {
        #region Variables

        /// <summary>
        /// Parent of every object that Obj creates without an explicit parent; Click and Find
        /// search only beneath it.
        /// </summary>
        public GameObject root;
        /// <summary>
        /// These labels and the animator below are kept by BuildWorld and BuildInterface so that
        /// Status can read them.
        /// </summary>
        public Text coinsLabel;
        public Text distanceLabel;
        public Text bestLabel;
        public Text cooldownText;
        public Animator skinAnimator;

        /// <summary>
        /// Assigned last in BuildInterface. The button lambdas read it when clicked, not when they
        /// are built, so they see it even though they are created before it.
        /// </summary>
        private GUIController gui;
        #endregion

        #region Commands

        /// <summary>
        /// Runs one typed command; false once the app has closed.
        /// </summary>
        public bool Command(string line)
        {
            // The count of 2 keeps everything after the first word as one argument, so "click Main
            // Camera" gives the name "Main Camera". An empty or blank line gives no words and
            // falls through to the help text.
            string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string argument = words.Length > 1 ? words[1] : "";
            switch (words.Length == 0 ? "" : words[0])
            {
                case "click":
                    if (!Click(argument))
                    {
                        Console.WriteLine("no active button " + argument);
                    }
                    // Half a second is run after every click, whether a button was found or not,
                    // so whatever the press starts gets time to run before the next command.
                    EngineLoop.Run(0.5f);
                    break;
                case "swipe":
                    // The invariant culture makes "1.5" parse the same under any system locale.
                    Swipe(float.Parse(argument, CultureInfo.InvariantCulture));
                    break;
                case "wait":
                    EngineLoop.Run(float.Parse(argument, CultureInfo.InvariantCulture));
                    break;
                case "pause":
                case "resume":
                    // Both words share this case; the flag is true only for pause.
                    EngineLoop.Pause(words[0] == "pause");
                    break;
                case "quit":
                    EngineLoop.Quit();
                    return false;
                default:
                    Console.WriteLine("commands: click NAME, swipe PIXELS, wait SECONDS, pause, resume, quit");
                    break;
            }
            return true;
        }

        /// <summary>
        /// Presses the active, interactable button of that name.
        /// </summary>
        public bool Click(string name)
        {
            // Without the includeInactive argument, GetComponentsInChildren skips inactive
            // objects. So of the several buttons called Back, only the one in the open window is
            // found, and the first match in hierarchy order wins.
            Button button = root.GetComponentsInChildren<Button>().FirstOrDefault(b => b.name == name && b.interactable && b.enabled);
            if (button == null)
            {
                return false;
            }
            // Invoking onClick calls the listeners directly, without any pointer event or raycast.
            button.onClick.Invoke();
            return true;
        }

        /// <summary>
        /// Drags a finger sideways over a few frames; negative pixels drag to the left.
        /// </summary>
        public void Swipe(float pixels)
        {
            // The finger starts at the horizontal centre of the screen, at a fixed height of 600
            // pixels.
            float startX = Screen.width / 2f;
            Input.SetTouches(new Touch { position = new Vector2(startX, 600), phase = TouchPhase.Began });
            EngineLoop.Step();
            // Ten Moved frames each add a tenth of the distance. With a width of 1080 and -200
            // pixels, the finger goes to 520, 500 and so on down to 340.
            for (int i = 1; i <= 10; i++)
            {
                Input.SetTouches(new Touch { position = new Vector2(startX + pixels * i / 10f, 600), phase = TouchPhase.Moved });
                EngineLoop.Step();
            }
            // The Ended touch sits at the full offset, one step after the last Moved touch at that
            // same place.
            Input.SetTouches(new Touch { position = new Vector2(startX + pixels, 600), phase = TouchPhase.Ended });
            EngineLoop.Step();
            // Called with no touches after the Ended frame, so later frames are not fed this
            // finger again.
            Input.SetTouches();
        }

        /// <summary>
        /// The open window, the coin label, the distance or best label, the skin worn and the gacha
        /// cooldown when it shows.
        /// </summary>
        public string Status()
        {
            // Gives for example "[Gameplay] coins 12 | best 57 | skin " followed by the animator's
            // state. The word best appears only while bestLabel is enabled, and the number after
            // it always comes from distanceLabel.
            string status = string.Format("[{0}] coins {1} | {2}{3} | skin {4}", gui.m_currentWindowType, coinsLabel.text,
                bestLabel.enabled ? "best " : "", distanceLabel.text, skinAnimator.state);
            // activeInHierarchy is false while the Gacha window above this label is inactive, so
            // the cooldown is reported only while that window is open.
            if (cooldownText.gameObject.activeInHierarchy)
            {
                status += " | gacha " + cooldownText.text;
            }
            return status;
        }

        /// <summary>
        /// The object of that name in the scene, active or not.
        /// </summary>
        public GameObject Find(string name)
        {
            // includeInactive reaches objects in closed windows and disabled chunks. Where names
            // repeat (Coin, Saw, Back), the first in hierarchy order is returned, and First throws
            // InvalidOperationException when no object has the name.
            return root.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;
        }
        #endregion

        #region Building

        /// <summary>
        /// Builds every object under an inactive root, then activates it, so that each script wakes
        /// with its fields set, as when a scene loads.
        /// </summary>
        public static GameScene Build()
        {
            var scene = new GameScene { root = new GameObject("Scene") };
            // Components added under an inactive root get no Awake until the root is activated,
            // which is what lets Add set their fields first.
            scene.root.SetActive(false);
            scene.BuildWorld();
            scene.BuildInterface();
            Transform services = scene.Obj("Services").transform;
            Add<GameManager>(scene.Obj("GameManager", services));
            Add<AdsManager>(scene.Obj("AdsManager", services));
            Add<SocialHelper>(scene.Obj("SocialHelper", services));
            Add<PushNotificationManager>(scene.Obj("PushNotifications", services),
                "m_list", Resources.Load<PushNotificationSettings>("Notifications/LocalPushNotificationSettings"));
            scene.root.SetActive(true);
            // One frame is stepped, so the first frame's work has run before Build returns.
            EngineLoop.Step();
            return scene;
        }

        private void BuildWorld()
        {
            // The camera sits at z -10 and the background at z 10, so the background stays behind
            // everything built at z 0.
            GameObject camera = Obj("Main Camera", null, 0, 1, -10);
            // The MainCamera tag is what Camera.main looks up.
            camera.tag = "MainCamera";
            Add<Camera>(camera);
            Add<CameraFollow>(camera, "fovCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)),
                "fovSpeed", 2f, "observFovValue", 3f, "playerYoffset", -2f);

            // The background wakes before the player, so its restart handler runs first.
            GameObject background = Obj("Background", null, 0, 0, 10);
            Add<BackgroundController>(background, "bgSettings", Resources.Load<BgSettingsSO>("Background/BgSettings"),
                "bgRenderer", Add<SpriteRenderer>(background));

            GameObject player = Obj("Player");
            player.tag = "Player";
            GameObject skin = Obj("Skin", player.transform);
            skinAnimator = Add<Animator>(skin);
            var skinRenderer = Add<SpriteRenderer>(skin);
            // A gravity scale of 0 keeps physics gravity off the player's body.
            Add<Rigidbody2D>(player, "gravityScale", 0f);
            // The player's box is solid (trigger false). The boxes on saws, rocks, coins and
            // triggers are triggers, which is Box's default.
            Box(player, 0.8f, 0.8f, false);
            Add<TrailRenderer>(player);
            var playerController = Add<PlayerController>(player, "fallSpeed", 5f, "increaseSpeedStep", 1f,
                "inputSens", 10f, "invincibleDuration", 0.5f, "tomSpriteRenderer", skinRenderer);

            var helpers = new List<ObstaclesPool.ObstacleHelper>();
            // One saw prefab and one rock prefab are built per Themes value. They come from
            // EngineLoop.NewPrefab rather than Obj, so Obj does not put them under root. Saw speed
            // rises by 0.5 per theme index: index 0 gives 2, index 2 gives 3.
            foreach (Themes theme in Enum.GetValues(typeof(Themes)))
            {
                GameObject saw = EngineLoop.NewPrefab("Saw" + theme);
                Add<SpriteRenderer>(saw);
                Box(saw, 1.2f, 0.6f);
                Add<KillOnCollision>(saw);
                GameObject rock = EngineLoop.NewPrefab("Rock" + theme);
                Add<SpriteRenderer>(rock);
                Box(rock, 0.8f, 0.8f);
                Add<KillOnCollision>(rock);
                Add<FallingObstacle>(rock);
                helpers.Add(new ObstaclesPool.ObstacleHelper
                {
                    theme = theme,
                    horizontalPrefab = saw,
                    horizontalMoveSpeed = 2f + (int)theme * 0.5f,
                    horizontalMoveCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)),
                    verticalPrefab = rock,
                });
            }
            Add<ObstaclesPool>(Obj("ObstaclesPool"), "obstacleHelpers", helpers);

            GameObject obstacles = Obj("Obstacles");
            var manager = Add<ObstaclesManager>(obstacles);
            // Three chunks are built: chunk i puts its coin column at coinX[i] and its origin at
            // chunkY[i]. Within each chunk the three coins sit at local y -2, -2.8 and -3.6.
            float[] coinX = { 0f, 1.5f, -1.5f };
            float[] chunkY = { -4f, -17f, -100f };
            for (int i = 0; i < coinX.Length; i++)
            {
                GameObject chunk = Obj("Chunk" + i, obstacles.transform, 0, chunkY[i]);
                // ChunkStart and ChunkEnd are found by tag and lie 10 units apart, at local y 0
                // and -10. The chunk's own trigger at -14 sits 4 units under the end.
                Obj("ChunkStart", chunk.transform, -6, 0).tag = "ChunkStart";
                Obj("ChunkEnd", chunk.transform, -6, -10).tag = "ChunkEnd";
                for (int c = 0; c < 3; c++)
                {
                    GameObject coin = Obj("Coin", chunk.transform, coinX[i], -2 - c * 0.8f);
                    Add<SpriteRenderer>(coin);
                    Box(coin, 0.6f, 0.6f);
                    Add<Coin>(coin);
                }
                GameObject saw = Obj("Saw", chunk.transform, -3, -5);
                Obj("PatrolPoint", saw.transform, 6, 0);
                Add<HorizontalObstacle>(saw);
                GameObject fallTrigger = Obj("FallTrigger", chunk.transform, 0, -7.5f);
                Box(fallTrigger, 8f, 0.5f);
                // The falling rock's start point is a child placed 8 units above the trigger and 2
                // to its right.
                Add<FallingObstacleTrigger>(fallTrigger, "fallFrom", Obj("FallFrom", fallTrigger.transform, 2, 8).transform);
                GameObject wind = Obj("Wind", chunk.transform, 0, -1);
                Box(wind, 8f, 0.5f);
                Add<SoundTrigger>(wind, "sfxClipName", "Wind");
                // The chunk's own trigger lies under its end, so it is recycled once out of view.
                Box(chunk, 20f, 1f, true, 0, -14);
                Add<ObstaclesGroupController>(chunk, "obstaclesManager", manager);
                // Only chunks 0 and 1 start active; chunk 2 starts disabled.
                chunk.SetActive(i < 2);
            }

            Add<FallingObstaclesManager>(Obj("FallingObstacles"), "minDelay", 2f, "maxDelay", 4f, "upOffset", 6f);
            GameObject coinEmitter = Obj("CoinEmitter");
            Add<ParticleSystem>(Obj("CoinParticles", coinEmitter.transform));
            Add<CoinEmitter>(coinEmitter);

            GameObject car = Obj("Car", null, 0, -50);
            var carRenderer = Add<SpriteRenderer>(car);
            Add<Animator>(car);
            Box(car, 3f, 2f);
            Add<CarCrashTrigger>(car, "crashParticles", Add<ParticleSystem>(Obj("CrashParticles", car.transform)));
            Add<GameOverController>(car, "crashSpeed", 2f, "carRenderer", carRenderer,
                "groundRenderer", Add<SpriteRenderer>(Obj("Ground", car.transform, 0, -1)),
                "spriteRenderer", Add<SpriteRenderer>(Obj("Driver", car.transform)),
                "fallPoint", Obj("FallPoint", car.transform, 2.5f, 1.5f).transform, "playerController", playerController);

            GameObject screenshots = Obj("ScreenshotCamera", null, 0, 0, -10);
            // One render texture, 360 by 640 with a 24-bit depth buffer, is both the screenshot
            // camera's target and the Screenshooter's m_texture, so the Screenshooter is handed
            // what that camera renders.
            var renderTexture = new RenderTexture(360, 640, 24);
            Add<Camera>(screenshots, "targetTexture", renderTexture);
            Add<NativeShare>(screenshots);
            Add<Screenshooter>(screenshots, "m_texture", renderTexture);

            GameObject music = Obj("BackgroundSound");
            // The menu source loops its one clip. The game source loops too but starts at volume
            // 0, and its two tracks are handed to the controller as gameBgClips rather than set as
            // its clip.
            Add<BackgroundSoundController>(music,
                "menuBgSource", Add<AudioSource>(Obj("MenuMusic", music.transform), "clip", new AudioClip { name = "MenuMusic", length = 60 }, "loop", true),
                "gameBgSource", Add<AudioSource>(Obj("GameMusic", music.transform), "loop", true, "volume", 0f),
                "gameBgClips", new[] { new AudioClip { name = "GameTrack1", length = 90 }, new AudioClip { name = "GameTrack2", length = 90 } },
                "crossfadeSpeed", 2f);
        }

        private void BuildInterface()
        {
            Transform canvas = Obj("Canvas", null, 1000, 0).transform;
            GameObject topMenu = Obj("TopMenu", canvas);
            Add<Animator>(topMenu);
            coinsLabel = Label("Coins", topMenu.transform);
            GameObject distance = Obj("Distance", topMenu.transform);
            // The shadow is a child offset 0.05 to the right and down. The distance label is a
            // TextWithShadow whose m_text holds that shadow, and as a Text it is also what Status
            // reads.
            var shadow = Add<TextWithShadow>(Obj("Shadow", distance.transform, 0.05f, -0.05f));
            distanceLabel = Add<TextWithShadow>(distance, "m_text", shadow);
            bestLabel = Label("Best", topMenu.transform, "BEST");
            Add<TopMenuVisualization>(topMenu, "coinsLabel", coinsLabel);
            GameObject distanceCounter = Obj("DistanceCounter", canvas);
            // Two more labels, for the run's distance and best, go to the counter as
            // totalDistanceLabel, in that order.
            Add<DistanceCounter>(distanceCounter, "currentDistanceLabel", distanceLabel, "bestLabel", bestLabel,
                "totalDistanceLabel", new[] { Label("RunDistance", distanceCounter.transform), Label("RunBest", distanceCounter.transform) });

            var shopGoods = Resources.Load<ShopGoods>("Shop/ShopGoods");
            // One slot per WindowType name, indexed by the enum's value. Slot 0 is a None entry
            // with no window, and any type that no window call fills stays null.
            var windows = new GUIController.WindowEntity[Enum.GetNames(typeof(GUIController.WindowType)).Length];
            windows[0] = new GUIController.WindowEntity { name = "None" };
            // Builds one window under the canvas, adds the given window type and a CanvasGroup,
            // and files it in windows at the index of the WindowType with the same name.
            // Enum.Parse throws if the name is not one of those types.
            Func<string, Type, BaseGUIWindow> window = (name, type) =>
            {
                GameObject go = Obj(name, canvas);
                var entity = new GUIController.WindowEntity { name = name };
                entity.window = (BaseGUIWindow)go.AddComponent(type);
                entity.window.canvasGroup = Add<CanvasGroup>(go);
                windows[(int)Enum.Parse(typeof(GUIController.WindowType), name)] = entity;
                // Only Start and Shop begin active; every other window starts inactive.
                go.SetActive(name == "Start" || name == "Shop");
                return entity.window;
            };

            Transform start = window("Start", typeof(DefaultMenu)).transform;
            // The NoAds button is kept so it can be passed to GUIController as noAdsButton.
            Button noAds = Btn("NoAds", start, () => gui.NoAdsClick());
            Btn("Play", start, () => gui.SwitchToGameplay());
            Btn("Shop", start, () => gui.SwitchToShop());
            Btn("Gacha", start, () => gui.SwitchGacha());
            Btn("Restore", start, () => gui.RestorIAPClick());
            Btn("Leaderboard", start, () => gui.LederboardClick());
            // Achievements goes to SocialHelper.Instance directly; every other Start button goes
            // through gui.
            Btn("Achievements", start, () => SocialHelper.Instance.ShowAchievements());
            Btn("Rate", start, () => gui.ApplicationPageClick());
            // Mute passes false and Unmute passes true to MuteClick.
            Btn("Mute", start, () => gui.MuteClick(false));
            Btn("Unmute", start, () => gui.MuteClick(true));
            Btn("Reset", start, () => gui.ResetAllData());
            window("Gameplay", typeof(DefaultMenu));

            var shop = (ShopMenu)window("Shop", typeof(ShopMenu));
            Btn("Back", shop.transform, () => gui.SwitchToStart());
            Transform skins = Obj("Skins", shop.transform).transform;
            // One button is built per goods entry and named after its item. m_clips holds the
            // closed, opened and selected clips, in that order.
            for (int i = 0; i < shopGoods.Length; i++)
            {
                ShopItem goods = shopGoods[i];
                GameObject button = Obj(goods.item.ToString(), skins);
                Add<Image>(Obj("Icon", button.transform), "sprite", goods.openedImage);
                Add<Animator>(button);
                Add<Button>(button);
                Add<ShopButton>(button, "m_type", goods.item, "m_price", Label("Price", button.transform, goods.price.ToString()),
                    "m_clips", new[] { goods.clipsClosed, goods.clipsOpened, goods.clipsSelected },
                    "m_openingClip", new AnimationClip { name = goods.item + "Opening", length = 1f });
            }
            GameObject moreCoins = Obj("MoreCoins", shop.transform);
            Add<CanvasGroup>(moreCoins);
            var getMoney = Add<GetMoneyButtonControll>(moreCoins);
            // The MoreCoins button forwards its click to the GetMoneyButtonControll on the same
            // object.
            Add<Button>(moreCoins).onClick.AddListener(() => getMoney.OnClick());
            Set(shop, "m_shopGoods", shopGoods);
            Set(shop, "m_buttonContainer", skins);
            Set(shop, "m_noMoneyColor", new Color(1, 0.3f, 0.3f));
            Set(shop, "m_enoughMoneyColor", Color.white);
            Set(shop, "m_currentCurencyCount", coinsLabel);
            Set(shop, "m_particles", Add<ParticleSystem>(Obj("UnlockParticles", shop.transform)));
            Set(shop, "m_ambientParticles", Add<ParticleSystem>(Obj("AmbientParticles", shop.transform)));

            var gacha = (GachaMenu)window("Gacha", typeof(GachaMenu));
            // A 1.5-second Show clip carries an event at 1 second that names EmitPrizeParticles.
            Add<Animator>(gacha.gameObject, "clips", new[] { new AnimationClip
            {
                name = "Show", length = 1.5f,
                events = new[] { new AnimationEvent { time = 1f, functionName = "EmitPrizeParticles" } },
            } });
            Btn("Back", gacha.transform, () => gui.SwitchToStart());
            // Spin is called with null.
            Btn("Spin", gacha.transform, () => gacha.Spin(null));
            GameObject wheel = Obj("Wheel", gacha.transform);
            // Seven pins sit on a circle of radius 2, each centred in its 360/7-degree slot. Pin
            // 0, at about 25.7 degrees, gives x -0.87 and y 1.80, and the angles run anticlockwise
            // from the top.
            for (int i = 0; i < 7; i++)
            {
                float angle = (i + 0.5f) * 360f / 7 * Mathf.Deg2Rad;
                GameObject pin = Obj("Pin", wheel.transform, -2 * (float)Math.Sin(angle), 2 * (float)Math.Cos(angle));
                pin.tag = "GachaElements";
                Box(pin, 0.3f, 0.3f);
            }
            // The arrow sits at (0, 2), the top of the pin circle. Because the pins are offset by
            // half a slot, that point falls between pins 6 and 0.
            GameObject arrow = Obj("Arrow", gacha.transform, 0, 2);
            Add<Animator>(arrow);
            Add<Rigidbody2D>(arrow, "gravityScale", 0f);
            Box(arrow, 0.3f, 0.3f);
            Add<GachaArrow>(arrow);
            GameObject coinsPrize = Obj("CoinsPrize", gacha.transform);
            Label("Amount", coinsPrize.transform);
            coinsPrize.SetActive(false);
            GameObject skinPrize = Obj("SkinPrize", gacha.transform);
            Add<Image>(skinPrize);
            Add<Image>(Obj("SkinImage", skinPrize.transform));
            skinPrize.SetActive(false);
            cooldownText = Label("Cooldown", gacha.transform);
            Set(gacha, "m_circle", Add<Image>(wheel));
            Set(gacha, "m_prizes", Resources.Load<GachaPrizes>("Shop/GachaPrizes"));
            Set(gacha, "m_shopGoods", shopGoods);
            Set(gacha, "m_particles", Add<ParticleSystem>(Obj("PrizeParticles", gacha.transform)));
            // The coins prize comes first and the skin prize second.
            Set(gacha, "m_prizeTransforms", new[] { coinsPrize.transform, skinPrize.transform });
            Set(gacha, "m_cooldownText", cooldownText);
            Set(gacha, "animationCurves", new List<AnimationCurve>
            {
                new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)),
                new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 0.8f), new Keyframe(1, 1)),
            });

            // Both windows are built the same way, and only GameOverRecord gets a Share button.
            // gameOver is declared inside the loop, so each Revive lambda calls its own window.
            foreach (string name in new[] { "GameOver", "GameOverRecord" })
            {
                var gameOver = (GameOverRecordMenu)window(name, typeof(GameOverRecordMenu));
                Add<RawImage>(Obj("Screenshot", gameOver.transform));
                Btn("Restart", gameOver.transform, () => gui.OnRestartClick());
                Btn("Home", gameOver.transform, () => gui.OnHomeClick());
                // The Revive button's transform, not the button itself, is stored as
                // m_reviveButton.
                Set(gameOver, "m_reviveButton", Btn("Revive", gameOver.transform, () => gameOver.ShowVideoAndRevive()).transform);
                if (name == "GameOverRecord")
                {
                    Btn("Share", gameOver.transform, () => gui.ShareClick());
                }
            }
            Btn("Back", window("LeaderBoard", typeof(DefaultMenu)).transform, () => gui.SwitchToStart());

            GameObject guiObject = Obj("GUI", canvas);
            // GameOverAds shares the GUI object with the controller and gets a count range of 2 to
            // 4.
            Add<GameOverAds>(guiObject, "minCount", 2, "maxCount", 4);
            // Created after every window and the noAds button exist, since it is given both.
            gui = Add<GUIController>(guiObject, "m_windows", windows, "noAdsButton", noAds, "fadeSpeed", 4f);
        }
        #endregion

        #region Helpers

        private GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
        {
            var go = new GameObject(name);
            // With worldPositionStays false, the given coordinates stay local to the parent; a
            // null parent means root.
            go.transform.SetParent(parent ?? root.transform, false);
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        /// <summary>
        /// Adds a component and sets its serialized fields from name and value pairs.
        /// </summary>
        private static T Add<T>(GameObject go, params object[] fields) where T : Component
        {
            var component = go.AddComponent<T>();
            // Names and values alternate, so fields must have an even count; an odd count makes
            // fields[i + 1] throw IndexOutOfRangeException.
            for (int i = 0; i < fields.Length; i += 2)
            {
                Set(component, (string)fields[i], fields[i + 1]);
            }
            return component;
        }

        private static void Set(object target, string field, object value)
        {
            // Walks from the runtime type up through its base types with DeclaredOnly, because
            // GetField does not return private fields declared on a base class.
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public
                    | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    // SetValue throws ArgumentException when the value's type does not fit the
                    // field.
                    info.SetValue(target, value);
                    return;
                }
            }
            // Reached only when no type in the chain declares the field.
            throw new MissingFieldException(target.GetType().Name, field);
        }

        private static void Box(GameObject go, float width, float height, bool trigger = true, float x = 0, float y = 0)
        {
            // Boxes are triggers by default; only the player passes false.
            Add<BoxCollider2D>(go, "size", new Vector2(width, height), "isTrigger", trigger, "offset", new Vector2(x, y));
        }

        private Button Btn(string name, Transform parent, UnityAction action)
        {
            var button = Add<Button>(Obj(name, parent));
            button.onClick.AddListener(action);
            return button;
        }

        private Text Label(string name, Transform parent, string text = "")
        {
            var label = Add<Text>(Obj(name, parent));
            label.text = text;
            return label;
        }
        #endregion
    }
}
