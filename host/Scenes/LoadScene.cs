using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;

namespace SiegeCastles.Host
{
    public static partial class Scenes
    {
        /// <summary>The first scene: the intro video, which loads "LoadScene" when it ends.</summary>
        private static void BuildIntro()
        {
            BuildTransitionManager();
            GameObject intro = GameHost.Make("IntroVideo");
            VideoPlayer player = intro.AddComponent<VideoPlayer>();
            player.clip = new VideoClip("Intro", 2f);
            player.playOnAwake = true;
            intro.AddComponent<IntroVideoController>();
        }

        /// <summary>The boot scene: the transition, StartManager with its canvases, and every manager the boot reaches.</summary>
        private static void BuildLoadScene()
        {
            BuildTransitionManager();

            StartManager start = GameHost.Make("StartManager").AddComponent<StartManager>();
            GameObject splash = GameHost.Make("SplashCanvas", start.transform, ui: true);
            splash.AddComponent<Canvas>();
            splash.AddComponent<Animator>();
            GameObject privacy = GameHost.Make("PrivacyPolicyCanvas", start.transform, ui: true);
            privacy.AddComponent<Canvas>();
            privacy.SetActive(false);
            Button accept = GameHost.MakeButton("AcceptPrivacyPolicy", privacy.transform, start.AcceptPrivacyPolicy);
            start.AcceptPrivacyPolicyButton = accept.GetComponent<Image>();
            GameHost.Set(start, "_splashCanvas", splash);
            GameHost.Set(start, "_privacyPolicyCanvas", privacy);
            GameHost.Set(start, "_managerLoaderPrefab", GameHost.Prefab("ManagerLoader"));
            GameHost.Set(start, "_appsflyerObjectPrefab", GameHost.Prefab("AppsFlyerObject"));

            MigrationHandler migrations = GameHost.Make("MigrationHandler").AddComponent<MigrationHandler>();
            GameHost.Set(start, "_migrationHandler", migrations);
            GameHost.Set(migrations, "_startManager", start);

            StateManager state = GameHost.Make("StateManager").AddComponent<StateManager>();
            state.ConfigurationPreset = GameHost.Assets.Get<ConfigurationPreset>("ConfigurationPreset");

            Type[] managers =
            {
                typeof(SaveLoadManager), typeof(PlayFabManager), typeof(SocialManager), typeof(FacebookManager),
                typeof(TimeManager), typeof(AnalyticsManager), typeof(JobManager), typeof(KingdomManager),
                typeof(InventoryManager), typeof(ResourceManager), typeof(QuestManager), typeof(DeepLinkManager), typeof(EventManager),
                typeof(FeatureManager), typeof(MatchmakingManager), typeof(TutorialManager), typeof(CastleSaveLoader),
                typeof(AdManager), typeof(ProductManager), typeof(TranslationService), typeof(PlayerManager),
                typeof(PopupManager), typeof(UnlockManager), typeof(CouponManager),
                typeof(InputManager), typeof(VisualEffects),
            };
            Component[] created = managers.Select(type => GameHost.Make(type.Name).AddComponent(type)).ToArray();
            // DialogueManager finds its AvatarController on its own object.
            GameObject dialogue = GameHost.Make("DialogueManager");
            created = created.Concat(new Component[] { dialogue.AddComponent<AvatarController>(), dialogue.AddComponent<DialogueManager>() }).ToArray();
            BuildStoryCanvas(dialogue);
            GameHost.Set(created.OfType<TranslationService>().Single(), "_translationMappings", new[]
            {
                new TranslationAssetMapping { LanguageType = SystemLanguage.English, Asset = GameHost.Assets.Get<TextAsset>("English") },
                new TranslationAssetMapping { LanguageType = SystemLanguage.German, Asset = GameHost.Assets.Get<TextAsset>("German") },
            });

            BuildScreenBlockingLoadingPopup(created.OfType<PopupManager>().Single());
            BuildStorePopups(created.OfType<PopupManager>().Single());
            BuildLevelUpPopup(created.OfType<PopupManager>().Single());

            foreach (Component component in new Component[] { start, migrations, state }.Concat(created))
            {
                GameHost.Fill(component);
            }
            BuildPaymentConfirmationPopup(created.OfType<PopupManager>().Single());

            // Escape acts on the last shown EscapeButton with a persistent call (the exit confirmation's closes it); with none
            // shown, in the Kingdom, this one asks to exit. Made first, it is the first to see the key in a frame.
            PopupManager popups = created.OfType<PopupManager>().Single();
            GameHost.Make("EscapeButton", popups.transform).AddComponent<EscapeButton>()._onPressed = new UnityEvent();
            EscapeCloses(popups.ExitConfirmationPopup.gameObject, popups.ExitConfirmationPopup.gameObject.SetActive);
        }

        /// <summary>
        /// PopupManager's popup canvas (over the scenes' canvases, the screen's size, with its raycaster) and on it the
        /// ScreenBlockingLoadingPopup as the prefab holds it: its visual elements, shown while it loads, are a raycast-target
        /// image over the whole screen (which catches the touches) with the text.
        /// </summary>
        private static void BuildScreenBlockingLoadingPopup(PopupManager popups)
        {
            Canvas canvas = GameHost.Make("popupCanvas", popups.transform, ui: true).AddComponent<Canvas>();
            canvas.sortingOrder = 100;
            canvas.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            canvas.gameObject.AddComponent<GraphicRaycaster>();
            GameHost.Set(popups, "_popupCanvas", canvas);

            ScreenBlockingLoadingPopup popup = GameHost.Make("ScreenBlockingLoadingPopup", canvas.transform, ui: true).AddComponent<ScreenBlockingLoadingPopup>();
            Stretch((RectTransform)popup.transform);
            GameObject visuals = GameHost.Make("VisualElements", popup.transform, ui: true);
            Stretch(visuals.AddComponent<Image>().rectTransform);
            visuals.SetActive(false);
            GameHost.Set(popup, "_visualElements", visuals);
            GameHost.Set(popup, "_text", GameHost.Make("Text", visuals.transform, ui: true).AddComponent<TextMeshProUGUI>());
            GameHost.Fill(popup);
            GameHost.Set(popups, "_screenBlockingLoadingPopup", popup);
        }

        /// <summary>The transition canvas with its black screen, and the main camera with PinchZoom.</summary>
        private static void BuildTransitionManager()
        {
            TransitionManager transition = GameHost.Make("TransitionManager").AddComponent<TransitionManager>();
            GameObject cameraObject = GameHost.Make("Main Camera", transition.transform);
            cameraObject.tag = "MainCamera";
            transition.MainCamera = cameraObject.AddComponent<Camera>();
            transition.MainCamera.orthographicSize = 5f;
            transition.PinchZoom = cameraObject.AddComponent<PinchZoom>();
            transition.TransitionCanvas = GameHost.Make("TransitionCanvas", transition.transform, ui: true).AddComponent<Canvas>();
            transition.TransitionScreen = GameHost.Make("TransitionScreen", transition.TransitionCanvas.transform, ui: true).AddComponent<RawImage>();
            GameHost.Fill(transition.PinchZoom);
        }
    }
}
