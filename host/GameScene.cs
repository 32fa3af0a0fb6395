// Stands in for the Game scene file: builds its objects, components, inspector values and prefabs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Object = UnityEngine.Object;

namespace ObroVik.Host
{
    /// <summary>
    /// Builds the Game scene's hierarchy in code and gives its scripts their inspector values.
    /// Prefab hierarchies are built by separate methods, and Build stores the results in fields.
    /// Fill then gives a value to every serialized field the wiring left empty.
    /// </summary>
    public static class GameScene
    {
        /// <summary>The components of the hierarchy being built (the scene, or one prefab).</summary>
        static List<Component> parts = new List<Component>();

        /// <summary>
        /// Program registers this as the Game scene's builder. It sets every cross-reference
        /// directly, component by component, then ends with a Fill over all scene components for
        /// whatever is still unassigned.
        /// </summary>
        public static void Build()
        {
            // Every scene component is collected here. Fill(sceneParts, true) at the end fills
            // their empty fields and may hand one scene component to another's reference field.
            var sceneParts = new List<Component>();
            parts = sceneParts;

            // Creation order is Awake order, and so the order in which run events reach the scripts:
            // the tutorial decides whether a run is a tutorial run before the others hear of it, and
            // the hud counts a finished run before the statistics save it.
            Tutorial tutorial = Add<Tutorial>(Obj("Tutorial"));

            // ---------------------------------------------------------------- services
            GameObject gameManager = Obj("GameManager");
            // The hud and its helper scripts share the GameManager object. Fill resolves a missing
            // component reference from the owner's own object before anything else, so this
            // grouping decides what those fields receive.
            TTHudManager hud = Add<TTHudManager>(gameManager);
            hud.inputListener = Add<InputListener>(gameManager);
            hud.networkCheck = Add<NetworkCheck>(gameManager);
            PerformanceLevelController performance = Add<PerformanceLevelController>(gameManager);
            hud.performanceLevelController = performance;

            // Program polls GameObject.Find for this exact name to decide that the scene has
            // loaded. Renaming the object would make its boot wait run its full 600 frames and
            // print a load error.
            GameObject services = Obj("GameServices");
            Add<TTGameFlow>(services);
            Add<AudioListener>(services);
            TTAudioManager audio = Add<TTAudioManager>(services);
            Add<TTStatisticsManager>(services);
            Add<GameSpeedManager>(services);
            audio.bgAudioHolder = Obj("bgAudioHolder", services);
            // This creates two background sources, bgAudioSource1 and bgAudioSource2, as children
            // of the holder. The audio manager is given only the holder object, never the sources
            // themselves.
            for (int i = 1; i <= 2; i++)
                Add<AudioSource>(Obj("bgAudioSource" + i, audio.bgAudioHolder));
            audio.sfxAudioHolder = Obj("sfxAudioHolder", services);
            // This creates eight effect sources, sfxAudioSource1 to sfxAudioSource8, under their
            // own holder, which is likewise the only thing assigned.
            for (int i = 1; i <= 8; i++)
                Add<AudioSource>(Obj("sfxAudioSource" + i, audio.sfxAudioHolder));
            audio.comboAudioSource = Add<AudioSource>(Obj("comboAudioSource", services));
            // Clip makes a silent mono clip of the given length: 16 seconds here, which is 705600
            // samples at 44100 Hz.
            audio.comboAudioSource.clip = Clip("combo_loop", 16);
            audio.comboAudioSource.loop = true;
            audio.intro = Clip("intro", 24);
            // The four loops and two break clips are all 16 seconds long. The list order is the
            // order the audio manager receives them in.
            audio.loops = new List<AudioClip> { Clip("loop_1", 16), Clip("loop_2", 16), Clip("loop_3", 16), Clip("loop_4", 16) };
            audio.breaks = new List<AudioClip> { Clip("brake_1", 16), Clip("brake_2", 16) };
            audio.comboStartSfx = Clip("combo_start", 1);
            // Sounds supplies one half-second clip for every SoundId value, so no id is left
            // without a SoundData entry.
            audio.soundsData = Sounds();

            // ---------------------------------------------------------------- camera
            GameObject cameraGO = Obj("Main Camera", null, 0, 5, -10);
            cameraGO.tag = "MainCamera";
            Camera camera = Add<Camera>(cameraGO);
            camera.orthographic = true;
            // In Unity the orthographic size is half the view height. With the camera at y 5, the
            // view spans 20 world units, from y -5 to y 15.
            camera.orthographicSize = 10;
            Add<CameraController2>(cameraGO);
            BloomOptimized bloom = Add<BloomOptimized>(cameraGO);
            // This starting threshold equals combo.bloomEffectNormalValue, set further down to
            // 1.5.
            bloom.threshold = 1.5f;

            // A wide trigger below the platform that moves with the camera.
            GameObject death = Obj("DeathTrigger", cameraGO);
            // This sets the world position after parenting, unlike Obj's local arguments. With the
            // camera at (0, 5, -10), the trigger's local position becomes (0, -11, 10).
            death.transform.position = new Vector3(0, -6, 0);
            death.tag = "Death";
            BoxCollider2D deathCollider = Add<BoxCollider2D>(death);
            // The trigger is 200 units wide and 2 high. Being a child of the camera, it moves
            // along with it.
            deathCollider.size = new Vector2(200, 2);
            deathCollider.isTrigger = true;

            // ---------------------------------------------------------------- menu canvas
            GameObject menuCanvas = Obj("MenuCanvas");
            GameObject mainScreen = Obj("MainScreen", menuCanvas);
            // Obj creates plain objects, so Rect adds a RectTransform, or reuses one already
            // there, to give the hud the screen as a RectTransform.
            hud.mainScreen = Rect(mainScreen);

            GameObject menuHud = Obj("MenuHud", mainScreen);
            hud.menuHud = menuHud;
            hud.buildVersionText = Label("BuildVersionText", menuHud, "");
            hud.debugButton = Obj("DebugButton", menuHud);
            hud.howToPlayButton = Obj("HowToPlayButton", menuHud);
            hud.noAdsButton = Obj("NoAdsButton", menuHud);
            hud.levelLoadingText = Obj("LevelLoadingText", menuHud);

            GameObject debugPanel = Obj("DebugPanel", menuHud);
            hud.debugDialog = debugPanel;
            // The chain builds DebugPanel/ParamsScroll/Viewport/DebugContent inside out. Only the
            // innermost object carries the debug manager.
            GameObject debugContent = Obj("DebugContent", Obj("Viewport", Obj("ParamsScroll", debugPanel)));
            Add<TTDebugManager>(debugContent);

            GameObject speedPanel = Obj("gameSpeedDropListPanel", debugPanel);
            DropDownPanelController speedPanelController = Add<DropDownPanelController>(speedPanel);
            Dropdown speedDropdown = Add<Dropdown>(Obj("Dropdown", speedPanel));
            // The option order matters because the dropdown reports indices: 0 is "0.8", 1 is "1"
            // and 2 is "1.2".
            speedDropdown.options = new List<Dropdown.OptionData>
            {
                new Dropdown.OptionData { text = "0.8" },
                new Dropdown.OptionData { text = "1" },
                new Dropdown.OptionData { text = "1.2" },
            };
            // This selects option 1, the "1" entry. The value is set before the listener is
            // attached, so this initial selection is never reported to the panel controller.
            speedDropdown.value = 1;
            speedDropdown.onValueChanged.AddListener(speedPanelController.ValueChanged);

            // Program's toggle command finds an object by name and sets the first Toggle at or
            // beneath it. This Toggle is therefore reached as "toggle DebugTriggerObject on". The
            // object it activates is the DebugStates group assigned further down.
            GameObject debugTrigger = Obj("DebugTriggerObject", debugPanel);
            DebugTriggerObject debugTriggerObject = Add<DebugTriggerObject>(debugTrigger);
            Add<Toggle>(Obj("Toggle", debugTrigger));

            GameObject settingsHud = Obj("SettingsHud", mainScreen);
            hud.settingsHud = settingsHud;
            // The hud receives the settings screen both as an object and as the Animator on that
            // same object.
            hud.settingsAnimator = Add<Animator>(settingsHud);
            hud.musicIsOnButton = Obj("MusicOnButton", settingsHud);
            hud.musicIsOffButton = Obj("MusicOffButton", settingsHud);
            hud.soundIsOnButton = Obj("SoundOnButton", settingsHud);
            hud.soundIsOffButton = Obj("SoundOffButton", settingsHud);
            hud.vibrateIsOnButton = Obj("VibrateOnButton", settingsHud);
            hud.vibrateIsOffButton = Obj("VibrateOffButton", settingsHud);
            hud.socialConnectButton = Obj("SocialConnectButton", settingsHud);
            hud.socialDisconnectButton = Obj("SocialDisconnectButton", settingsHud);
            hud.restorePurcahseButton = Obj("RestorePurchaseButton", settingsHud);

            GameObject gameoverHud = Obj("GameoverHud", mainScreen);
            hud.gameoverHud = gameoverHud;
            hud.gameoverAnimator = Add<Animator>(gameoverHud);
            hud.gameoverScoreText = Label("GameoverScoreText", gameoverHud, "0");
            hud.gameoverNewHighscoreGO = Obj("GameoverNewHighscore", gameoverHud);
            hud.gameoverBestScoreGO = Obj("GameoverBestScore", gameoverHud);
            hud.gameoverBestScoreText = Label("GameoverBestScoreText", hud.gameoverBestScoreGO, "0");

            hud.howToPlayHud = Obj("HowToPlayHud", mainScreen);
            // The how-to-play screen is the only menu screen switched off at build time. The
            // others start active.
            hud.howToPlayHud.SetActive(false);
            hud.noInternetHud = Obj("NoInternetHud", mainScreen);
            hud.restorePurchaseHud = Obj("RestorePurchaseHud", mainScreen);
            hud.restorePurchaseText = Label("RestorePurchaseText", hud.restorePurchaseHud, "");
            hud.splashResetHud = Obj("SplashResetHud", mainScreen);
            hud.menuParticlesAnimator = Add<Animator>(Obj("MenuParticles", mainScreen));

            GameObject logoGO = Obj("Logo", mainScreen);
            Logo logo = Add<Logo>(logoGO);
            hud.logo = logo;
            logo.logo = Obj("LogoImage", logoGO);
            logo.playGameButton = Obj("PlayButton", logoGO);
            logo.hint = Obj("Hint", logoGO);
            BreathInMenu breath = Add<BreathInMenu>(logo.playGameButton);
            breath.breathIn = Vector3.one;
            // The play button's two scales differ only in x and y, by ten percent: 1 for breath in
            // and 1.1 for breath out.
            breath.breathOut = new Vector3(1.1f, 1.1f, 1);
            Add<ViewportPosition>(logoGO).viewportPosition = new Vector2(0.5f, 0.75f);

            hud.appStartBlackPanel = Obj("AppStartBlackPanel", mainScreen);

            // ---------------------------------------------------------------- game canvas
            GameObject gameCanvas = Obj("GameCanvas");
            GameObject gameScreen = Obj("GameScreen", gameCanvas);
            hud.gameScreen = Rect(gameScreen);

            GameObject gameHud = Obj("GameHud", gameScreen);
            hud.gameHud = gameHud;
            hud.gameScoreText = Label("GameScoreText", gameHud, "0");
            // The best score text and icon are children of GameScreen, not GameHud. They therefore
            // stay active when GameHud alone is switched off.
            hud.gameBestScoreText = Label("BestScoreText", gameScreen, "0");
            hud.gameBestScoreIcon = Obj("BestScoreIcon", gameScreen);
            hud.pauseButton = Obj("PauseButton", gameHud);
            hud.scoreColor = Color.white;
            hud.bestScoreColor = Color.yellow;

            // The combo object, its Animator and its text are created here inside GameHud, but
            // they are handed to ComboModeManager only after that manager exists.
            GameObject comboGO = Obj("Combo", gameHud);
            Animator comboAnimator = Add<Animator>(comboGO);
            Text comboText = Label("ComboText", comboGO, "");

            // The hint background and the four step screens are assigned to the tutorial later, in
            // the tutorial section, once the platform and ball exist.
            GameObject hintBG = Obj("TutorialHintBG", gameHud);
            GameObject step1Hud = Obj("TutorialStep1Hud", gameHud);
            GameObject step2Hud = Obj("TutorialStep2Hud", gameHud);
            GameObject step3Hud = Obj("TutorialStep3Hud", gameHud);
            GameObject step4Hud = Obj("TutorialStep4Hud", gameHud);
            Obj("CatchTheBallBlocker", step4Hud);
            GameObject step4TapText = Obj("TutorialStep4TapText", step4Hud);

            // Debug read-outs of the ball's and platform's states, shown by the debug panel's toggle.
            GameObject debugStates = Obj("DebugStates", gameHud);
            Text ballHorizontalText = Label("BallHorizontalStateText", debugStates, "");
            Text ballVerticalText = Label("BallVerticalStateText", debugStates, "");
            Text platformHorizontalText = Label("PlatformHorizontalStateText", debugStates, "");
            Text platformVerticalText = Label("PlatformVerticalStateText", debugStates, "");
            // The debug read-outs start inactive. The debug panel's DebugTriggerObject is given
            // this group as the object it activates.
            debugStates.SetActive(false);
            debugTriggerObject.activateObject = debugStates;

            GameObject pauseHud = Obj("PauseHud", gameScreen);
            hud.pauseHud = pauseHud;
            hud.pauseAnimator = Add<Animator>(pauseHud);

            GameObject reviveHud = Obj("ReviveHud", gameScreen);
            hud.reviveHud = reviveHud;
            hud.reviveAnimator = Add<Animator>(reviveHud);
            hud.reviveScoreText = Label("ReviveScoreText", reviveHud, "0");
            hud.reviveNewHighscoreGO = Obj("ReviveNewHighscore", reviveHud);
            hud.reviveBestScoreGO = Obj("ReviveBestScore", reviveHud);
            hud.reviveBestScoreText = Label("ReviveBestScoreText", hud.reviveBestScoreGO, "0");
            GameObject reviveCounterGO = Obj("ReviveCountdown", reviveHud);
            ReviveCountdownProgressBar reviveCounter = Add<ReviveCountdownProgressBar>(reviveCounterGO);
            hud.reviveCounter = reviveCounter;
            // The countdown keeps a back-reference to the hud, and the hud keeps one to the
            // countdown. Both sides are set here.
            reviveCounter.hudManager = hud;
            reviveCounter.duration = 5;
            reviveCounter.countText = Label("ReviveCountText", reviveCounterGO, "");
            // The fill bar is passed as the Transform of a sprite child, not as the sprite object
            // itself.
            reviveCounter.fillBar = Sprite("ReviveCountFill", reviveCounterGO).transform;

            hud.tapAfterRVHud = Obj("TapAfterRVHud", gameScreen);
            hud.blackFaderForRunStart = Obj("BlackFaderForRunStart", gameScreen);

            // ---------------------------------------------------------------- world: platform
            GameObject platformGO = Obj("Platform", null, 0, 0);
            // The platform's scripts share its root object. The physics body is a separate child,
            // PlatformRB.
            PlatformController2 platform = Add<PlatformController2>(platformGO);
            PlatformColors colors = Add<PlatformColors>(platformGO);
            PlatformSides sides = Add<PlatformSides>(platformGO);

            GameObject platformRB = Obj("PlatformRB", platformGO, 0, 0);
            platformRB.tag = "Platform";
            Rigidbody2D platformBody = Add<Rigidbody2D>(platformRB);
            // Gravity scale is zero, so only the spring joint and the scripts move the body, and
            // the platform does not fall.
            platformBody.gravityScale = 0;
            SpringJoint2D spring = Add<SpringJoint2D>(platformRB);
            spring.frequency = 3;
            spring.dampingRatio = 0.3f;

            // Unit-wide bodies sized by PlatformSides through their x scale: the centre around its
            // pivot, the sides outwards from the centre's edges.
            GameObject centerBody = Body("CenterBody", platformRB, 0);
            GameObject leftBody = Body("LeftBody", platformRB, -0.5f);
            GameObject rightBody = Body("RightBody", platformRB, 0.5f);
            // The strokes are children of the centre body at ±0.5, its unscaled edges. Child
            // positions scale with the parent, so when the centre is scaled to 2 in x, they sit 1
            // unit either side of its pivot.
            GameObject leftStroke = Obj("LeftStroke", centerBody, -0.5f, 0);
            GameObject rightStroke = Obj("RightStroke", centerBody, 0.5f, 0);

            platform.platformRB = platformRB;
            platform.effects = Obj("PerfectHitEffects", platformGO);
            platform.effects.SetActive(false);
            platform.platformColors = colors;
            platform.platformSides = sides;
            platform.speedCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            platform.horizontalStateText = platformHorizontalText;
            platform.verticalStateText = platformVerticalText;

            sides.platformRB = platformRB;
            sides.centerBody = centerBody;
            sides.leftBody = leftBody;
            sides.rightBody = rightBody;
            sides.centerWidth = 2;
            // This chained assignment gives the start width and both current side widths the same
            // 1.5.
            sides.startSideWidth = sides.leftSideWidth = sides.rightSideWidth = 1.5f;
            // FallingPiece points parts at a fresh list on each call. The reset after these calls
            // puts the later stroke renderers back into sceneParts.
            sides.leftSideFallingPiecePrefab = FallingPiece("LeftSideFallingPiece");
            sides.rightSideFallingPiecePrefab = FallingPiece("RightSideFallingPiece");
            parts = sceneParts;

            // These lookups rely on Body having added a SpriteRenderer to each of the three
            // bodies.
            colors.centerSR = centerBody.GetComponent<SpriteRenderer>();
            colors.leftSideSR = leftBody.GetComponent<SpriteRenderer>();
            colors.rightSideSR = rightBody.GetComponent<SpriteRenderer>();
            colors.leftStrokeSR = Add<SpriteRenderer>(leftStroke);
            colors.rightStrokeSR = Add<SpriteRenderer>(rightStroke);
            colors.normalCenterColor = Color.white;
            colors.normalMarginsColor = Color.gray;
            colors.normalSideColor = Color.gray;
            colors.breakSideColor = Color.red;
            colors.perfectSideColor = Color.green;
            colors.comboCenterColor = Color.yellow;
            colors.comboMarginsColor = Color.magenta;
            colors.comboSideColor = Color.magenta;
            colors.comboBreakSideColor = Color.red;
            colors.comboPerfectSideColor = Color.cyan;

            // The shadow is a root object at y -0.6, not a child of the platform. It receives the
            // platform's and bodies' transforms so it can follow them.
            GameObject shadowGO = Obj("PlatformShadow", null, 0, -0.6f);
            PlatformShadow shadow = Add<PlatformShadow>(shadowGO);
            shadow.platformTransform = platformGO.transform;
            shadow.centerTransform = centerBody.transform;
            shadow.leftTransform = leftBody.transform;
            shadow.rightTransform = rightBody.transform;
            GameObject shadowImage = Obj("ShadowImage", shadowGO);
            Add<SpriteRenderer>(shadowImage);
            shadow.imageTransform = shadowImage.transform;

            // ---------------------------------------------------------------- world: ball
            GameObject ballGO = Obj("Ball", null, 0, 8);
            ballGO.tag = "Ball";
            Rigidbody2D ballBody = Add<Rigidbody2D>(ballGO);
            CircleCollider2D ballCollider = Add<CircleCollider2D>(ballGO);
            ballCollider.radius = 0.3f;
            Add<SpriteRenderer>(ballGO);
            TrailRenderer trail = Add<TrailRenderer>(ballGO);
            BallTrail ballTrail = Add<BallTrail>(ballGO);
            BallVisualEffects visualEffects = Add<BallVisualEffects>(ballGO);
            BallTrajectory trajectory = Add<BallTrajectory>(ballGO);
            BallController2 ball = Add<BallController2>(ballGO);
            ball.rb = ballBody;
            ball.trajectory = trajectory;
            ball.horizontalStateText = ballHorizontalText;
            ball.verticalStateText = ballVerticalText;
            // The platform and the ball reference each other through these fields, and the
            // trajectory references the ball and the tutorial. All of these exist only once this
            // section has run.
            platform.ball = ball;
            trajectory.ball = ball;
            trajectory.tutorial = tutorial;
            // A time step of 0.05 is the interval the trajectory script is given for its
            // prediction steps.
            trajectory.timeStep = 0.05f;
            visualEffects.normalHitEffect = Obj("NormalHitEffect", ballGO);
            visualEffects.perfectHitEffect = Obj("PerfectHitEffect", ballGO);
            visualEffects.jumpEffect = Obj("JumpEffect", ballGO);

            ballTrail.trailRenderer = trail;
            ballTrail.trailTimeCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            // Both width curves fall linearly from 0.6 at time 0 to 0 at time 1.
            ballTrail.whiteWidthCurve = new AnimationCurve(new Keyframe(0, 0.6f), new Keyframe(1, 0));
            ballTrail.perfectAnimationCurve = new AnimationCurve(new Keyframe(0, 0.6f), new Keyframe(1, 0));

            // ---------------------------------------------------------------- world: tutorial, combo
            tutorial.platform = platform;
            tutorial.ball = ball;
            tutorial.step1Hud = step1Hud;
            tutorial.step2Hud = step2Hud;
            tutorial.step3Hud = step3Hud;
            tutorial.step4Hud = step4Hud;
            tutorial.step4TapText = step4TapText;
            tutorial.hintBG = hintBG;
            tutorial.decelerateStopX = 0;
            // The tutorial, platform and ball reference each other in both directions. Both sides
            // are assigned here by hand rather than left to Fill.
            platform.tutorial = tutorial;
            ball.tutorial = tutorial;

            ComboModeManager combo = Add<ComboModeManager>(Obj("ComboModeManager"));
            combo.comboGO = comboGO;
            combo.comboText = comboText;
            combo.animator = comboAnimator;
            // The ripple effects are a child of the camera, so they move with it.
            combo.rippleEffects = Obj("RippleEffects", cameraGO, 0, 0);
            combo.bloomEffect = bloom;
            combo.bloomEffectBrightValue = 0.5f;
            // The normal value matches the bloom threshold the camera starts with. The bright
            // value, 0.5, is a lower threshold.
            combo.bloomEffectNormalValue = 1.5f;
            platform.comboModeManager = combo;
            colors.comboModeManager = combo;

            // ---------------------------------------------------------------- world: score lines
            GameObject scoreLinesGO = Obj("ScoreLineManager", null, 0, 0);
            ScoreLineManager scoreLines = Add<ScoreLineManager>(scoreLinesGO);
            scoreLines.cameraTransform = cameraGO.transform;
            // ScoreLinePrefab replaces parts, and the next line points it back at the scene list
            // before any further Add.
            scoreLines.scoreLinePrefab = ScoreLinePrefab();
            parts = sceneParts;
            platform.scoreLineManager = scoreLines;
            combo.scoreLineManager = scoreLines;

            // ---------------------------------------------------------------- world: floor
            GameObject floorGO = Obj("Floor", null, 0, -4);
            FloorManager floor = Add<FloorManager>(floorGO);
            floor.cameraTransform = cameraGO.transform;
            floor.linesParent = Obj("FloorLines", floorGO).transform;
            floor.normalLightsTransform = Obj("NormalLights", floorGO).transform;
            GameObject comboLights = Obj("ComboLights", floorGO);
            comboLights.SetActive(false);
            floor.comboLightsTransform = comboLights.transform;
            floor.floorWidth = 40;
            floor.paralaxSpeed = 0.5f;
            // The single tile prefab is built once and shared by both line prefabs. Each line
            // prefab also builds its own Tile_1 child inside.
            GameObject floorTilePrefab = FloorTilePrefab("FloorTile");
            floor.floorLineNormalPrefab = FloorLinePrefab("FloorLineNormal", floorTilePrefab);
            floor.floorLineLightPrefab = FloorLinePrefab("FloorLineLight", floorTilePrefab);
            // This resets parts after the three prefab builds above, each of which swapped in its
            // own list.
            parts = sceneParts;
            combo.floorManager = floor;
            performance.floorManager = floor;

            // ---------------------------------------------------------------- world: spectrum
            GameObject spectrumGO = Obj("Spectrum", null, 0, -8);
            SpectrumManager spectrum = Add<SpectrumManager>(spectrumGO);
            spectrum.cameraTransform = cameraGO.transform;
            spectrum.spectrumWidth = 40;
            spectrum.paralaxSpeed = 0.5f;
            spectrum.bgNormalGO = Obj("SpectrumBgNormal", spectrumGO);
            spectrum.bgComboGO = Obj("SpectrumBgCombo", spectrumGO);
            spectrum.bgComboGO.SetActive(false);
            // SpectrumLinePrefab swaps parts, and the next line restores the scene list.
            spectrum.spectrumLinePrefab = SpectrumLinePrefab();
            parts = sceneParts;
            combo.spectrumManager = spectrum;
            performance.spectrumManager = spectrum;

            // ---------------------------------------------------------------- world: sky, background
            GameObject skyGO = Obj("Sky", null, 0, 12);
            SkyManager sky = Add<SkyManager>(skyGO);
            sky.cameraTransform = cameraGO.transform;
            // The three sky parts move at x speeds of 30, -15 and 0. Only Stars has no combo
            // variant enabled.
            SkyPart("Clouds", skyGO, 30, true);
            SkyPart("FarClouds", skyGO, -15, true);
            SkyPart("Stars", skyGO, 0, false);

            GameObject backgroundGO = Obj("Background");
            BackgroundController background = Add<BackgroundController>(backgroundGO);
            background.camera = camera;
            // The two background tiles are placed 20 units apart, which equals their x scale.
            Add<SpriteRenderer>(Obj("BackgroundTile1", backgroundGO, 0, 0)).transform.localScale = new Vector3(20, 40, 1);
            Add<SpriteRenderer>(Obj("BackgroundTile2", backgroundGO, 20, 0)).transform.localScale = new Vector3(20, 40, 1);

            // Inactive from the start (found later through their parents).
            debugPanel.SetActive(false);

            // Whatever the code reads and is still unassigned gets a blank placeholder.
            Fill(sceneParts, true);
        }

        // ==================================================================== prefabs

        /// <summary>A score line: wide trigger, four state visuals and its value Text.</summary>
        static GameObject ScoreLinePrefab()
        {
            // A fresh list keeps this prefab's components apart from the scene's. Fill(parts,
            // false) then fills only these, and it never links a prefab field to a scene script.
            parts = new List<Component>();
            GameObject root = EngineHost.CreatePrefab("ScoreLine");
            ScoreLine line = Add<ScoreLine>(root);
            BoxCollider2D trigger = Add<BoxCollider2D>(root);
            // The trigger is 60 units wide and 0.5 high.
            trigger.size = new Vector2(60, 0.5f);
            trigger.isTrigger = true;
            line.normalOnGO = Sprite("NormalOn", root);
            line.normalOffGO = Sprite("NormalOff", root);
            line.comboOnGO = Sprite("ComboOn", root);
            line.comboOffGO = Sprite("ComboOff", root);
            line.scoreText = Label("ScoreLineText", root, "0");
            // The score text is offset 4 units right and 0.5 units up from the line's centre.
            line.scoreText.transform.localPosition = new Vector3(4, 0.5f, 0);
            line.noramlFontColor = Color.white;
            line.comboFontColor = Color.yellow;
            // In prefab mode, a reference to a game script type not found on the same object stays
            // null instead of pointing at a scene component.
            Fill(parts, false);
            return root;
        }

        /// <summary>A floor tile: sprites, light-mode objects, and entrance/exit points one unit apart.</summary>
        static GameObject FloorTilePrefab(string name)
        {
            parts = new List<Component>();
            GameObject root = EngineHost.CreatePrefab(name);
            // Tile adds its components to the prefab root itself, not to a child.
            Tile(root);
            Fill(parts, false);
            return root;
        }

        /// <summary>
        /// This is shared by the tile prefab and by each line prefab's Tile_1 child. It returns the
        /// FloorTile so the caller can set fields such as index.
        /// </summary>
        static FloorTile Tile(GameObject go)
        {
            FloorTile tile = Add<FloorTile>(go);
            // The entrance sits at x -1 and the exit at x 1, relative to the tile.
            Obj("TileEntrance", go, -1, 0);
            Obj("TileExit", go, 1, 0);
            Add<SpriteRenderer>(go);
            tile.lightModeNormalGO = Sprite("LightModeNormal", go);
            tile.lightModeComboGO = Sprite("LightModeCombo", go);
            tile.lightModeComboGO.SetActive(false);
            tile.normalColor = Color.gray;
            tile.comboColor = Color.magenta;
            return tile;
        }

        /// <summary>A floor line two units wide (edges at -1 and 1) holding one tile.</summary>
        static GameObject FloorLinePrefab(string name, GameObject tilePrefab)
        {
            parts = new List<Component>();
            GameObject root = EngineHost.CreatePrefab(name);
            FloorLine line = Add<FloorLine>(root);
            line.floorTilePrefab = tilePrefab;
            line.numTiles = 1;
            line.leftEdge = Obj("LeftEdge", root, -1, 0);
            line.rightEdge = Obj("RightEdge", root, 1, 0);
            // The line is built already holding one tile child, matching numTiles = 1. Its index
            // is 1, the same as its name suffix.
            FloorTile tile = Tile(Obj("Tile_1", root));
            tile.index = 1;
            Fill(parts, false);
            return root;
        }

        /// <summary>A spectrum line two units wide (its x scale) with a column of tiles.</summary>
        static GameObject SpectrumLinePrefab()
        {
            parts = new List<Component>();
            GameObject root = EngineHost.CreatePrefab("SpectrumLine");
            // The x scale of 2 is the line's width. The tiles, at local x 0, scale with it.
            root.transform.localScale = new Vector3(2, 1, 1);
            SpectrumLine line = Add<SpectrumLine>(root);
            line.tiles = new List<SpectrumTile>();
            for (int i = 0; i < 6; i++)
            {
                // Tiles are stacked half a unit apart starting at the line's pivot. Tile i + 1
                // sits at y = i * 0.5, so SpectrumTile6 is at y 2.5.
                GameObject tileGO = Obj("SpectrumTile" + (i + 1), root, 0, i * 0.5f);
                SpectrumTile tile = Add<SpectrumTile>(tileGO);
                tile.tileSR = Add<SpriteRenderer>(tileGO);
                tile.normalColor = Color.blue;
                tile.comboColor = Color.magenta;
                line.tiles.Add(tile);
            }
            Fill(parts, false);
            return root;
        }

        /// <summary>A side piece that breaks off the platform (art only).</summary>
        static GameObject FallingPiece(string name)
        {
            // This hierarchy holds only a SpriteRenderer on its root. Fill still runs but finds no
            // game script to fill.
            parts = new List<Component>();
            GameObject root = EngineHost.CreatePrefab(name);
            Add<SpriteRenderer>(root);
            Fill(parts, false);
            return root;
        }

        // ==================================================================== pieces

        static GameObject Body(string name, GameObject parent, float offsetX)
        {
            GameObject body = Obj(name, parent);
            BoxCollider2D box = Add<BoxCollider2D>(body);
            // Each body's collider is 1 by 0.5. The offset shifts the left box to span x -1..0 and
            // the right one to span 0..1, before the object's own scale is applied.
            box.size = new Vector2(1, 0.5f);
            box.offset = new Vector2(offsetX, 0);
            Add<SpriteRenderer>(body);
            return body;
        }

        static void SkyPart(string name, GameObject sky, float xSpeed, bool supportCombo)
        {
            GameObject go = Obj(name, sky);
            SkyElement element = Add<SkyElement>(go);
            // Every sky part gets the same x range, from -20 to 20, regardless of its speed.
            element.xRange = new FloatRange(-20, 20);
            element.xSpeed = xSpeed;
            element.supportCombo = supportCombo;
            // The normal and combo sprites are children named after the part, for example
            // CloudsNormal and CloudsCombo.
            element.normalGO = Sprite(name + "Normal", go);
            element.comboGO = Sprite(name + "Combo", go);
        }

        /// <summary>One blank clip per SoundId, named after it.</summary>
        static ScriptableSounds Sounds()
        {
            ScriptableSounds sounds = ScriptableObject.CreateInstance<ScriptableSounds>();
            sounds.sounds = new List<SoundData>();
            // Enum.GetValues returns every declared SoundId. Each gets an entry whose name and
            // clip name are the id's own name, with a 0.5 second clip of 22050 samples.
            foreach (SoundId id in Enum.GetValues(typeof(SoundId)))
                sounds.sounds.Add(new SoundData { soundName = id.ToString(), soundId = id, clip = Clip(id.ToString(), 0.5f) });
            return sounds;
        }

        // ==================================================================== helpers

        static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
                go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        static T Add<T>(GameObject go) where T : Component
        {
            T component = go.AddComponent<T>();
            // The component goes into whichever list parts currently points at. This is why the
            // prefab methods and Build swap and reset that field.
            parts.Add(component);
            return component;
        }

        static Text Label(string name, GameObject parent, string text)
        {
            Text label = Add<Text>(Obj(name, parent));
            label.text = text;
            return label;
        }

        static GameObject Sprite(string name, GameObject parent)
        {
            GameObject go = Obj(name, parent);
            Add<SpriteRenderer>(go);
            return go;
        }

        static RectTransform Rect(GameObject go)
        {
            // A RectTransform already on the object is reused, so calling Rect twice on one object
            // adds nothing.
            RectTransform rect = go.GetComponent<RectTransform>();
            if (rect == null)
                rect = go.AddComponent<RectTransform>();
            return rect;
        }

        static AudioClip Clip(string name, float seconds)
        {
            // The sample count is seconds times 44100, truncated. One second gives 44100 samples,
            // and 0.5 seconds gives 22050. The clip is mono and not streamed.
            return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
        }

        // ==================================================================== generic fill

        /// <summary>
        /// Gives each still unassigned serialized field of the game's scripts a value, as Unity's
        /// deserialization would: empty strings and lists, new serializable objects, and for object
        /// references a component on the same object, else (in the scene) an existing scene component
        /// of a game script type, else a blank placeholder child.
        /// </summary>
        static void Fill(List<Component> pool, bool isScene)
        {
            // Types from the assembly that defines MonoBehaviour count as engine types. Their
            // fields are never filled, and the walk up a script's base types stops when it reaches
            // them.
            Assembly engine = typeof(MonoBehaviour).Assembly;
            // Once this runs, parts stays on pool. Build therefore resets it after every prefab,
            // whose Fill leaves it on the prefab's list.
            parts = pool;
            // A snapshot is taken because Placeholder can append new components to pool. Adding to
            // a List while it is being enumerated would throw.
            foreach (Component c in pool.ToArray())
            {
                if (!(c is MonoBehaviour) || c.GetType().Assembly == engine)
                    continue;
                // This walks each base type up to the engine, so private serialized fields
                // declared on a script's game base classes are filled too. DeclaredOnly visits
                // each field once.
                for (Type t = c.GetType(); t != null && t.Assembly != engine; t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Read-only fields and fields marked [NonSerialized] are skipped, as
                        // Unity's serializer skips them.
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
                            continue;
                        // A non-public field counts only with [SerializeField]. Public fields
                        // always count.
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
                            continue;
                        object current = f.GetValue(c);
                        // A Unity object compares equal to null through its overloaded operator,
                        // so a destroyed reference counts as unassigned. A boxed value-type field
                        // is never null, so numbers, colours and vectors are never touched.
                        if (current is Object unityObject ? unityObject != null : current != null)
                            continue;
                        object value = Placeholder(f.FieldType, f.Name, c, pool, isScene);
                        // When Placeholder has nothing for the type, it returns null and the field
                        // keeps its current null.
                        if (value != null)
                            f.SetValue(c, value);
                    }
                }
            }
        }

        static object Placeholder(Type type, string name, Component owner, List<Component> pool, bool isScene)
        {
            Assembly engine = typeof(MonoBehaviour).Assembly;
            // The checks run in order, and the first match wins. For example, Transform is tested
            // before the general Component case, so a Transform field always gets a new child and
            // never the owner's own transform.
            if (type == typeof(string))
                return string.Empty;
            if (type.IsArray)
                return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return Activator.CreateInstance(type);
            // The new child is named after the field and placed under the owner. A field named
            // target on Ball, for instance, yields Ball/target.
            if (type == typeof(GameObject))
                return Obj(name, owner.gameObject);
            if (type == typeof(Transform))
                return Obj(name, owner.gameObject).transform;
            if (type == typeof(RectTransform))
                return Rect(Obj(name, owner.gameObject));
            if (typeof(Component).IsAssignableFrom(type))
            {
                // This search can return the owner itself when it has the field's type, so a field
                // typed as its own class points back at its owner.
                Component same = pool.FirstOrDefault(p => p.gameObject == owner.gameObject && type.IsInstanceOfType(p));
                if (same != null)
                    return same;
                if (type.Assembly != engine)
                    return isScene ? pool.FirstOrDefault(p => type.IsInstanceOfType(p)) : null;
                if (type.IsAbstract)
                    return null;
                // An engine component missing from the owner is added on a new child named after
                // the field. That component is then recorded in pool.
                Component added = Obj(name, owner.gameObject).AddComponent(type);
                pool.Add(added);
                return added;
            }
            if (type == typeof(AudioClip))
                return Clip(name, 1);
            if (typeof(ScriptableObject).IsAssignableFrom(type))
                return type.IsAbstract ? null : ScriptableObject.CreateInstance(type);
            // This creates plain serializable classes, and engine types such as AnimationCurve,
            // when they have a parameterless constructor. Anything else is left null.
            if (!type.IsAbstract && !type.IsInterface && type.GetConstructor(Type.EmptyTypes) != null
                && (type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly == engine))
                return Activator.CreateInstance(type);
            return null;
        }
    }
}
