using System;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SiegeCastles.Host
{
    /// <summary>
    /// The Kingdom's options: the options canvas with its master panel (PlayerProfileAndSettingsPanelController and its
    /// profile and settings tabs: profile, name, avatar, island theme, language, volume and mute, links, restore and
    /// redeem, credits, the developer cheats), which Escape closes. Buttons that call a method with an argument are named "Method(argument)".
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>The options canvas of the "Kingdom" scene; its button panel is what OptionsPanelController.SetOptionsButtonActive toggles.</summary>
        private static OptionsPanelController BuildOptions(KingdomStateManager kingdom)
        {
            Canvas optionsCanvas = UiRoot("OptionsCanvas");
            GameObject optionsButtonPanel = GameHost.Make("OptionsButtonPanel", optionsCanvas.transform, ui: true);
            GameHost.MakeButton("ToggleOptionsPanel", optionsButtonPanel.transform, () => kingdom.GoToOptions());
            GameObject optionsMaster = GameHost.Make("OptionsMasterPanel", optionsCanvas.transform, ui: true);
            optionsMaster.SetActive(false);
            GameObject optionsBlocker = GameHost.Make("OptionsBGBlocker", optionsCanvas.transform, ui: true);
            optionsBlocker.SetActive(false);
            OptionsPanelController options = optionsCanvas.gameObject.AddComponent<OptionsPanelController>();
            GameHost.Set(options, "_optionsBGBlocker", optionsBlocker);
            GameHost.Set(options, "_optionsButtonPanel", optionsButtonPanel);
            GameHost.Set(options, "_optionsMasterPanel", optionsMaster);
            GameHost.Set(options, "_playerProfilePanel", BuildProfileAndSettings(optionsMaster.transform));
            GameObject appleRestore = GameHost.MakeButton("RestoreAppleTransactions", optionsMaster.transform, options.RestoreAppleTransactions).gameObject;
            GameHost.Set(options, "_appleRestoreTransactionsButton", appleRestore);
            EscapeCloses(optionsMaster, options.ToggleOptionsPanel);

            // The scene's EventSystem, which the name field's edit button selects the field through.
            GameHost.Make("EventSystem").AddComponent<EventSystem>();
            return options;
        }

        /// <summary>
        /// The panel's EscapeButton as its prefab holds it: a persistent call of close(false), so that Escape closes the panel
        /// while it is the last shown one with such a call (EscapeButton registers only those).
        /// </summary>
        private static void EscapeCloses(GameObject panel, UnityAction<bool> close)
        {
            EscapeButton escape = panel.AddComponent<EscapeButton>();
            escape._onPressed = new UnityEvent();
            UnityEventTools.AddBoolPersistentListener(escape._onPressed, close, false);
        }

        /// <summary>The master panel's tabs: 0 = profile, 1 = achievements, 2 = records (not mapped by the game), 3 = settings.</summary>
        private static PlayerProfileAndSettingsPanelController BuildProfileAndSettings(Transform optionsMaster)
        {
            GameObject panelObject = GameHost.Make("PlayerProfilePanel", optionsMaster, ui: true);
            PlayerProfileAndSettingsPanelController panel = panelObject.AddComponent<PlayerProfileAndSettingsPanelController>();

            ProfileAndSettingsTabController profileTab = Tab("ProfileTab", panel, 0, out Transform profile);
            BuildProfile(profile);

            ProfileAndSettingsTabController settingsTab = Tab("SettingsTab", panel, 3, out Transform settings);
            GameHost.Set(settingsTab, "_playerIdField", Text("PlayerId", settings));
            GameHost.Set(settingsTab, "_matchmakingConnectedField", Text("MatchmakingConnected", settings));
            GameHost.MakeButton("GoToCredits", settings, settingsTab.GoToCredits);
            GameObject redeem = GameHost.MakeButton("RedeemCodeButton", settings, () => { }).gameObject;
            redeem.AddComponent<RedeemCodeButton>();
            GameHost.Set(settingsTab, "_redeemCodeButton", redeem);
            Button restore = GameHost.MakeButton("RestoreTransactions", settings, () => { });
            restore.onClick.AddListener(restore.gameObject.AddComponent<RestoreTransactionsButton>().RestoreTransactions);
            BuildSettings(settings);
            GameHost.Set(settingsTab, "_developerCheats", BuildDeveloperTools(settings));

            GameHost.Set(panel, "_allTabsList", new System.Collections.Generic.List<ProfileAndSettingsTabController> { profileTab, null, null, settingsTab });
            GameHost.Set(panel, "_tabDefaultSortingOrder", 10);
            GameHost.Fill(profileTab);
            GameHost.Fill(settingsTab);
            return panel;
        }

        /// <summary>A tab: its canvas, content and decoration, and the menu button that opens it.</summary>
        private static ProfileAndSettingsTabController Tab(string name, PlayerProfileAndSettingsPanelController panel, int index, out Transform content)
        {
            GameObject tabObject = GameHost.Make(name, panel.transform, ui: true);
            ProfileAndSettingsTabController tab = tabObject.AddComponent<ProfileAndSettingsTabController>();
            GameHost.Set(tab, "_tabCanvas", tabObject.AddComponent<Canvas>());
            content = GameHost.Make("Content", tabObject.transform, ui: true).transform;
            GameHost.Set(tab, "_contentPanel", content.gameObject);
            GameHost.Set(tab, "_decoration", GameHost.Make("Decoration", tabObject.transform, ui: true));
            GameHost.Set(tab, "_menuSelectionTab", GameHost.MakeButton($"OpenTab({index})", tabObject.transform, () => panel.OpenTab(index)));
            return tab;
        }

        /// <summary>The profile tab: level, experience, avatar and name; the name field; avatar and island theme choices.</summary>
        private static void BuildProfile(Transform profile)
        {
            GameObject profileObject = GameHost.Make("PlayerProfile", profile, ui: true);
            PlayerProfilePanelController profilePanel = profileObject.AddComponent<PlayerProfilePanelController>();
            GameHost.Set(profilePanel, "_experienceMeter", GameHost.Make("ExperienceMeter", profileObject.transform, ui: true).AddComponent<Image>());
            GameHost.Set(profilePanel, "_playerLevelText", Text("PlayerLevel", profileObject.transform));
            GameHost.Set(profilePanel, "_playerNameText", Text("PlayerName", profileObject.transform));
            GameHost.Fill(profilePanel);

            GameObject nameObject = GameHost.Make("PlayerNameChange", profile, ui: true);
            PlayerNameChangeController nameChange = nameObject.AddComponent<PlayerNameChangeController>();
            TMP_InputField nameField = GameHost.Make("NameInputField", nameObject.transform, ui: true).AddComponent<TMP_InputField>();
            nameField.onEndEdit.AddListener(_ => nameChange.OnEndEdit());
            GameHost.Set(nameChange, "_nameInputField", nameField);
            GameHost.Set(nameChange, "_nameTagField", Text("NameTag", nameObject.transform));
            GameHost.Set(nameChange, "_playerLevelField", Text("PlayerLevelField", nameObject.transform));
            GameHost.MakeButton("OnEditNameButtonPressed", nameObject.transform, nameChange.OnEditNameButtonPressed);

            SelectPanel<AvatarSelectionController>("Avatar", profile);
            SelectPanel<SkinSelectionController>("Skin", profile);
        }

        /// <summary>The settings tab: language, volume sliders and mute, links; localized labels follow the language.</summary>
        private static void BuildSettings(Transform settings)
        {
            SelectPanel<LanguageSelectionController>("Language", settings);
            foreach (LocalizationKey key in new[] { LocalizationKey.LanguageName, LocalizationKey.ProfilePageProfile, LocalizationKey.ProfilePageSettings, LocalizationKey.SettingsVolumeMusic, LocalizationKey.SettingsVolumeSound, LocalizationKey.SettingsRestorePurchases })
            {
                Localized(key, settings);
            }

            GameObject volumeObject = GameHost.Make("VolumeControl", settings, ui: true);
            VolumeControl volume = volumeObject.AddComponent<VolumeControl>();
            Slider music = VolumeSlider("MusicSlider", volumeObject.transform, volume.SetMusicLevel, volume.OnSliderDragEnd);
            Slider sound = VolumeSlider("SFXSlider", volumeObject.transform, volume.SetSFXLevel, volume.OnSliderDragEnd);
            GameHost.Set(volume, "_musicSlider", music);
            GameHost.Set(volume, "_SFXSlider", sound);
            GameHost.Set(volume, "_muteButtons", new[] { GameHost.Make("MusicMuted", music.transform, ui: true), GameHost.Make("SFXMuted", sound.transform, ui: true) });
            GameHost.Set(volume, "_texts", new TMP_Text[] { Localized(LocalizationKey.SettingsVolumeMusic, music.transform), Localized(LocalizationKey.SettingsVolumeSound, sound.transform) });
            GameHost.Fill(volume);

            Button mute = GameHost.MakeButton("ToggleMute", settings, () => { });
            AudioButtonScript audioButton = mute.gameObject.AddComponent<AudioButtonScript>();
            GameHost.Set(audioButton, "_buttonSprites", GameHost.Assets.Get<SpriteList>("AudioButtonSprites"));
            mute.onClick.AddListener(audioButton.ToggleMute);

            foreach (OpenURLButton.RemoteURLType type in Enum.GetValues(typeof(OpenURLButton.RemoteURLType)))
            {
                if (type == OpenURLButton.RemoteURLType.Unspecified)
                {
                    continue;
                }
                Button link = GameHost.MakeButton($"OpenURL({type})", settings, () => { });
                OpenURLButton url = link.gameObject.AddComponent<OpenURLButton>();
                url.RemoteResourceType = type;
                link.onClick.AddListener(() => url.OpenURL(""));
            }
        }

        /// <summary>The developer cheats (shown to players with the PlayFab tag Developer); ToggleDevButtons shows their buttons.</summary>
        private static GameObject BuildDeveloperTools(Transform settings)
        {
            GameObject cheats = GameHost.Make("DeveloperCheats", settings, ui: true);
            DeveloperTools tools = cheats.AddComponent<DeveloperTools>();
            GameObject buttons = GameHost.Make("DevButtons", cheats.transform, ui: true);
            buttons.SetActive(false);
            GameHost.Set(tools, "DevButtons", buttons);
            GameHost.Set(tools, "BattleResultCount", GameHost.Make("BattleResultCount", buttons.transform, ui: true).AddComponent<TMP_InputField>());
            GameHost.Set(tools, "DebugBattleIndex", GameHost.Make("DebugBattleIndex", buttons.transform, ui: true).AddComponent<TMP_InputField>());
            GameHost.Set(tools, "AnalyticsStateText", Text("AnalyticsState", buttons.transform));
            GameHost.Fill(tools);
            GameHost.MakeButton("ToggleDevButtons", cheats.transform, tools.ToggleDevButtons);

            Transform b = buttons.transform;
            GameHost.MakeButton("SetLevel(10)", b, () => tools.SetLevel(10));
            GameHost.MakeButton("CheatResourcesAndItems", b, () => tools.CheatResourcesAndItems());
            GameHost.MakeButton("CheatResourcesAndItems(100000,100,20)", b, () => tools.CheatResourcesAndItems(100000, 100, 20));
            GameHost.MakeButton("CheatGold(1000)", b, () => tools.CheatGold(1000));
            GameHost.MakeButton("CheatGems(100)", b, () => tools.CheatGems(100));
            GameHost.MakeButton("CheatChest(100)", b, () => tools.CheatChest(100));
            GameHost.MakeButton("CheatScrap(100)", b, () => tools.CheatScrap(100));
            GameHost.MakeButton("ManipulateBread(10)", b, () => tools.ManipulateBread(10));
            GameHost.MakeButton("UpgradeBuildings(1)", b, () => tools.UpgradeBuildings(1));
            GameHost.MakeButton("UpgradeBuildings(-1)", b, () => tools.UpgradeBuildings(-1));
            GameHost.MakeButton("TimeskipButtonPressed", b, tools.TimeskipButtonPressed);
            GameHost.MakeButton("CheatHours", b, tools.CheatHours);
            GameHost.MakeButton("CheatMinutes", b, tools.CheatMinutes);
            GameHost.MakeButton("ResetStarterPacks", b, tools.ResetStarterPacks);
            GameHost.MakeButton("ExpireCurrentBundle", b, tools.ExpireCurrentBundle);
            GameHost.MakeButton("StartDebugBattle", b, tools.StartDebugBattle);
            GameHost.MakeButton("StartGauntletBattle", b, tools.StartGauntletBattle);
            GameHost.MakeButton("ShowAFKReward", b, tools.ShowAFKReward);
            GameHost.MakeButton("ShowRewarded", b, tools.ShowRewarded);
            GameHost.MakeButton("ShowInterstitial", b, tools.ShowInterstitial);
            GameHost.MakeButton("ShowReviewPopup", b, tools.ShowReviewPopup);
            GameHost.MakeButton("GenericRewardsTest", b, tools.GenericRewardsTest);
            GameHost.MakeButton("AdvanceActiveQuest", b, tools.AdvanceActiveQuest);
            GameHost.MakeButton("ToggleAnalytics", b, tools.ToggleAnalytics);
            GameHost.MakeButton("PrintActiveFeature", b, tools.PrintActiveFeature);
            GameHost.MakeButton("PrintSaves", b, tools.PrintSaves);
            GameHost.MakeButton("PrintState", b, tools.PrintState);
            GameHost.MakeButton("ResetAndRestartGame", b, tools.ResetAndRestartGame);
            return cheats;
        }

        /// <summary>The AudioManager prefab's mixers, with the "Normal" and "Muted" snapshots AudioButtonScript transitions to.</summary>
        public static void AudioMixers(AudioManager audio)
        {
            audio.MusicAudioMixer = Mixer("MusicMixer");
            audio.SoundEffectAudioMixer = Mixer("SFXMixer");
        }

        private static AudioMixer Mixer(string name)
        {
            var mixer = (AudioMixer)AssetLoader.BlankArt(typeof(AudioMixer), name);
            mixer.AddSnapshot("Normal");
            mixer.AddSnapshot("Muted");
            return mixer;
        }

        /// <summary>A select panel (image, name, arrows) whose arrow buttons call ChangeIndexArrowPressed(-1 / 1).</summary>
        private static T SelectPanel<T>(string name, Transform parent) where T : BaseSelectPanelController
        {
            GameObject go = GameHost.Make(name + "Selection", parent, ui: true);
            T panel = go.AddComponent<T>();
            GameObject arrows = GameHost.Make("SelectionArrows", go.transform, ui: true);
            GameHost.Set(panel, "_selectionArrows", arrows);
            GameHost.Set(panel, "_nameText", Text("Name", go.transform));
            GameHost.MakeButton($"{name}.ChangeIndexArrowPressed(-1)", arrows.transform, () => panel.ChangeIndexArrowPressed(-1));
            GameHost.MakeButton($"{name}.ChangeIndexArrowPressed(1)", arrows.transform, () => panel.ChangeIndexArrowPressed(1));
            GameHost.Fill(panel);
            return panel;
        }

        /// <summary>
        /// A volume slider as Unity's default slider holds it (160 × 20): its handle (NAME + "Handle") stands at the value in
        /// the handle slide area, which a press or drag maps to a value from 0 (left end) to 1 (right end); letting go saves.
        /// </summary>
        private static Slider VolumeSlider(string name, Transform parent, UnityAction onValueChanged, UnityAction onDragEnd)
        {
            GameObject go = GameHost.Make(name, parent, ui: true);
            ((RectTransform)go.transform).sizeDelta = new Vector2(160f, 20f);
            RectTransform area = (RectTransform)GameHost.Make("HandleSlideArea", go.transform, ui: true).transform;
            area.anchorMin = Vector2.zero;
            area.anchorMax = Vector2.one;
            area.sizeDelta = new Vector2(-20f, 0f);
            Image handle = GameHost.Make(name + "Handle", area, ui: true).AddComponent<Image>();
            handle.rectTransform.sizeDelta = new Vector2(20f, 20f);
            Slider slider = go.AddComponent<Slider>();
            slider.handleRect = handle.rectTransform;
            slider.value = 1f;
            slider.onValueChanged.AddListener(_ => onValueChanged());
            EventTrigger.Entry release = new EventTrigger.Entry { eventID = EventTriggerType.PointerUp };
            release.callback.AddListener(_ => onDragEnd());
            go.AddComponent<EventTrigger>().triggers.Add(release);
            return slider;
        }

        /// <summary>A text that TMProToLocalized keeps in the current language.</summary>
        private static TextMeshProUGUI Localized(LocalizationKey key, Transform parent)
        {
            GameObject go = GameHost.Make("Text_" + key, parent, ui: true);
            TextMeshProUGUI text = go.AddComponent<TextMeshProUGUI>();
            TMProToLocalized localized = go.AddComponent<TMProToLocalized>();
            GameHost.Set(localized, "_textComponent", text);
            GameHost.Set(localized, "_localizationKey", key);
            return text;
        }
    }
}
