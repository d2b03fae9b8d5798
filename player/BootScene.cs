// The boot scene: the camera that loads the first scene, and the services kept across scenes.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Scene builder for the scene registered under Name; nothing here runs until EngineHost calls
    /// BuildScene.
    /// </summary>
    public static class BootScene
    {
        public const string Name = "Boot";

        public static void Register()
        {
            EngineHost.RegisterScene(Name, BuildScene);
        }

        /// <summary>The scene's main camera: orthographic, tagged MainCamera, looking at the origin.</summary>
        public static Camera MainCamera(float size = 5f)
        {
            GameObject go = Build.Obj("Main Camera", null, "MainCamera");
            // The camera sits at z = -10 so that objects at z = 0 lie in front of it and inside
            // its view.
            go.transform.position = new Vector3(0, 0, -10);
            Camera camera = go.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = size;
            return camera;
        }

        private static void BuildScene()
        {
            // The camera built here has the default half-height of 5. The game scenes build their
            // own camera with a half-height of 8.
            MainCamera().gameObject.AddComponent<MainCameraLoadScene>();

            // GlobalServices keeps its object (and so every service on it and under it) across scenes.
            GameObject services = Build.Obj("GlobalServices");
            GlobalServices global = services.AddComponent<GlobalServices>();
            // Each service is a component on the same object, so each one lasts across scenes
            // along with it.
            global.inAppPurchaser = services.AddComponent<Purchaser>();
            global.admob = services.AddComponent<GoogleMobileAdsDemoScript>();
            // The ads script is given a dispatcher that lives on the same persistent object, so
            // the dispatcher outlasts any scene the ads script is used from.
            global.admob.mainThreadDispatcher = services.AddComponent<AllInOneMainThreadDispatcher>();
            global.rateManager = services.AddComponent<RateManager>();
            services.AddComponent<FirebaseTracker>();
            global.canvasShopSubscriptionPrefab = EngineHost.Prefab(MainMenuScene.ShopSubscriptionPath);
            global.canvasPopupWatchAdsTempPrefab = EngineHost.Prefab(MainMenuScene.PopupWatchAdsTempPath);
            global.canvasPopupWatchAdsX2Prefab = EngineHost.Prefab(MainMenuScene.PopupWatchAdsX2Path);
            global.canvasTutorialPrefab = EngineHost.Prefab("Prefab/CanvasTutorial");
            global.canvasRankingNotification = EngineHost.Prefab(GamePrefabs.ShowNoti);

            Canvas loading = Build.Canvas("CanvasLoading", services.transform);
            Build.Label(loading.transform, "TextLoading", "Loading...");
            // The loading canvas is built inactive. It stays hidden until whatever holds
            // global.canvasLoading turns it on.
            loading.gameObject.SetActive(false);
            global.canvasLoading = loading.gameObject;

            global.screenshotCapturerSquare = Capturer(services.transform, "ScreenshotCapturerSquare");
            global.screenshotCapturerHex = Capturer(services.transform, "ScreenshotCapturerHex");

            Canvas fadeCanvas = Build.Canvas("CanvasFade", services.transform);
            FadeScene fade = fadeCanvas.gameObject.AddComponent<FadeScene>();
            fade.fadeImage = Build.Ui("FadeImage", fadeCanvas.transform).AddComponent<Image>();
            // With raycasting off, the fade image never catches taps meant for the UI beneath it,
            // even while it covers the screen.
            fade.fadeImage.raycastTarget = false;

            // AudioManager: the effects source has playOnAwake off, the music source on; birds sing on a child.
            GameObject audio = Build.Obj("AudioManager");
            AudioManager manager = audio.AddComponent<AudioManager>();
            manager.audioSource = audio.AddComponent<AudioSource>();
            manager.audioSource.playOnAwake = false;
            AudioSource music = audio.AddComponent<AudioSource>();
            music.playOnAwake = true;
            manager.audioBirdSing = Build.Child<AudioSource>(audio.transform, "BirdSing");
            manager.audioBirdSing.playOnAwake = false;
            // Build.Art(manager) runs first, so the next line reads whatever musicBackground holds
            // after it. Reading the clip before this call would take the field's earlier value.
            Build.Art(manager);
            music.clip = manager.musicBackground;

            Build.Obj("ThemeModeController").AddComponent<ThemeModeController>();
        }

        /// <summary>The off-screen layout that a share picture is taken of: its own camera, image, block and board spots, texts.</summary>
        private static ScreenshotCapturer Capturer(Transform parent, string name)
        {
            GameObject go = Build.Obj(name, parent);
            ScreenshotCapturer capturer = go.AddComponent<ScreenshotCapturer>();
            capturer.myCamera = Build.Child<Camera>(go.transform, "CaptureCamera");
            capturer.myCamera.orthographic = true;
            capturer.rawImage = Build.Ui("RawImage", go.transform).AddComponent<RawImage>();
            // The third argument is the depth-buffer bit count. 1080 x 1920 matches the size of
            // the root canvases built in code.
            capturer.rawImage.texture = new RenderTexture(1080, 1920, 24);
            capturer.posBlocks = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                capturer.posBlocks[i] = Build.Obj("PosBlock" + i, go.transform);
                // The block spots land at x = -3, 0, 3 for i = 0, 1, 2, all at y = -3.5.
                capturer.posBlocks[i].transform.localPosition = new Vector3(-3 + 3 * i, -3.5f, 0);
            }
            capturer.posBoard = Build.Obj("PosBoard", go.transform);
            capturer.textScore = Build.Label(go.transform, "TextScore");
            capturer.textHashtag = Build.Label(go.transform, "TextHashtag", "#" + VersionConfig.SHARE_SOCIAL_HASHTAG);
            capturer.textDuration = Build.Label(go.transform, "TextDuration");
            capturer.spModeName = Build.Child<SpriteRenderer>(go.transform, "ModeName");
            Build.Art(capturer);
            // The capturer is placed 100 units to the right of the origin, outside what the main
            // camera shows. Only its own CaptureCamera looks at it.
            go.transform.position = new Vector3(100, 0, 0);
            // The capturer stays inactive until it is needed for a picture.
            go.SetActive(false);
            return capturer;
        }
    }
}
