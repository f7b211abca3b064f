using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using SiegeCastles.Host;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityUtilities;
using Xunit;
using static SiegeCastles.Tests.BootTests;

namespace SiegeCastles.Tests
{
    /// <summary>The options and the rest of the core, through the host: a returning player in the Kingdom opens the options.</summary>
    public class OptionsTests
    {
        private static PlayerData Player => GenericManager<PlayerManager>.Instance.PlayerData;

        /// <summary>A new player ends the first-time experience and leaves the app; with the PlayFab tag Developer if asked.</summary>
        internal static string NewReturningPlayer(bool developer = false)
        {
            string data = NewDataFolder();
            PlayThroughFirstTimeExperience(data);
            if (developer)
            {
                EditServerState(data, state =>
                {
                    foreach (JProperty account in ((JObject)state["Accounts"]).Properties())
                    {
                        ((JArray)account.Value["Tags"]).Add("Developer");
                    }
                });
            }
            return data;
        }

        /// <summary>Taps the button once it is shown, then runs a frame.</summary>
        internal static void Tap(string button)
        {
            bool tapped = false;
            Assert.True(Engine.RunUntil(() => tapped = tapped || GameHost.Tap(button), 300), "tapped " + button);
            Engine.Step();
        }

        internal static void OpenOptions(int tab)
        {
            Tap("ToggleOptionsPanel");
            Tap($"OpenTab({tab})");
        }

        private static string TextOf(string name) => GameObject.Find(name).GetComponent<TextMeshProUGUI>().text;

        [Fact]
        public void ChosenLanguageChangesEveryLocalizedTextAndIsAppliedAtTheNextStart()
        {
            string data = NewReturningPlayer();
            BootToKingdom(data);
            OpenOptions(3);
            Assert.Equal("Profile Page Settings", TextOf("Text_ProfilePageSettings"));

            Tap("Language.ChangeIndexArrowPressed(1)");

            Assert.Equal(SystemLanguage.German, Player.SelectedLanguage);
            Assert.Equal("Einstellungen", TextOf("Text_ProfilePageSettings"));
            Assert.Equal("Musik", TextOf("Text_SettingsVolumeMusic"));
            Assert.Equal("Settings Restore Purchases", TextOf("Text_SettingsRestorePurchases")); // no German text: English

            Engine.SetApplicationFocus(false);
            BootToKingdom(data);
            Assert.Equal(SystemLanguage.German, GenericManager<TranslationService>.Instance.CurrentLanguage);
            OpenOptions(3);
            Assert.Equal("Einstellungen", TextOf("Text_ProfilePageSettings"));
        }

        /// <summary>Types into the input field once it is shown, then runs the frames PlayFab's answer takes.</summary>
        private static void Type(string field, string text)
        {
            bool typed = false;
            Assert.True(Engine.RunUntil(() => typed = typed || GameHost.Type(field, text), 300), "typed into " + field);
            Engine.Run(5);
        }

        [Fact]
        public void PlayerChangesNameAvatarAndIslandThemeAndSeesLevelAndExperience()
        {
            BootToKingdom(NewReturningPlayer());
            PlayFabManager playFab = GenericManager<PlayFabManager>.Instance;
            GenericManager<ResourceManager>.Instance.GiveResource(ResourceType.Experience, 3, "TEST", "TEST");
            Tap("ToggleOptionsPanel"); // opens on the profile tab
            Assert.Equal("1", TextOf("PlayerLevel"));
            int required = GenericManager<ResourceManager>.Instance.RequiredExperienceForNextLevel(1);
            Assert.Equal(3f / required, GameObject.Find("ExperienceMeter").GetComponent<UnityEngine.UI.Image>().fillAmount, 3);
            Assert.False(GameObject.Find("DeveloperCheats") != null, "no developer cheats without the tag");

            Tap("OnEditNameButtonPressed");
            Type("NameInputField", "<b>Sir Lancelot</b>");

            Assert.Equal("bSir Lancelot/b", Player.PlayerName);
            Assert.Equal("bSir Lancelot/b", playFab.UserName);
            Assert.True(playFab.UserDigits.All(char.IsDigit));
            Assert.Equal("<noparse>bSir Lancelot/b</noparse>", TextOf("PlayerName"));

            Type("NameInputField", "A");
            Assert.Equal("bSir Lancelot/b", playFab.UserName); // PlayFab refuses a name under 3 characters

            Tap("Avatar.ChangeIndexArrowPressed(1)");
            Assert.Equal(AvatarType.Queen, Player.CurrentAvatarType);
            Assert.Equal("Avatar_Queen_UI", GameObject.Find("PlayerProfile").GetComponentsInChildren<UnityEngine.UI.Image>(true).Single(i => i.name == "playerAvatarImage").sprite.name);

            GenericManager<PlayerManager>.Instance.UniqueAddTheme(IslandTheme.Winter); // as bought in the store
            Tap("Skin.ChangeIndexArrowPressed(1)");
            Assert.Equal(IslandTheme.Winter, Player.CurrentIslandTheme);
            Assert.NotNull(KingdomStateManager.Instance.KingdomController.transform.Find("KingdomIsland_Winter(Clone)"));
            Assert.NotNull(KingdomStateManager.Instance.KingdomController.GetBuilding(BuildingType.Farm));
        }

        [Fact]
        public void MusicFollowsStateAndThemeAndVolumeAndMuteSetTheMixers()
        {
            string data = NewReturningPlayer();
            BootToKingdom(data);
            AudioManager audio = GenericManager<AudioManager>.Instance;
            AudioSource Music(string track) => (AudioSource)GameHost.Get(GenericManager<AudioManager>.Instance, track);
            Engine.Run(100); // the music fades in over 3 s
            Assert.Equal(1f, Music("KingdomMusicGrass").volume, 2);

            Tap("GoToStore");
            Engine.Run(100);
            Assert.Equal(1f, Music("StoreMusicGrass").volume, 2);
            Assert.Equal(0f, Music("KingdomMusicGrass").volume, 2);
            Tap("BackToKingdom");
            Engine.Run(100);
            Tap("GoToBuilding");
            Engine.Run(100);
            Assert.Equal(1f, Music("BuildingMusicGrass").volume, 2);
            Tap("GoToKingdom");
            Engine.Run(100);
            GenericManager<PlayerManager>.Instance.UniqueAddTheme(IslandTheme.Winter); // as bought in the store
            GenericManager<PlayerManager>.Instance.ApplyIslandTheme(IslandTheme.Winter);
            Engine.Run(100);
            Assert.Equal(1f, Music("KingdomMusicWinter").volume, 2);

            OpenOptions(3);
            bool pressed = false;
            Assert.True(Engine.RunUntil(() => pressed = pressed || GameHost.Press("MusicSlider"), 30), "pressed the music slider"); // at its middle
            Engine.Run(3);
            Assert.True(audio.MusicAudioMixer.GetFloat("MusicVolume", out float decibels));
            Assert.Equal(-6.02f, decibels, 2);
            Tap("ToggleMute");
            Assert.True(audio.SoundEffectsMuted);
            Assert.Equal("Muted", audio.MusicAudioMixer.CurrentSnapshot.name);

            Engine.SetApplicationFocus(false);
            BootToKingdom(data);
            Assert.Equal(0.5f, Player.MusicVolume);
            Assert.True(GenericManager<AudioManager>.Instance.MusicAudioMixer.GetFloat("MusicVolume", out decibels));
            Assert.Equal(-6.02f, decibels, 2);

            Tap("GoToAutoBattle");
            Assert.True(Engine.RunUntil(() => InScene("AutoBattle", GameState.Battle), 1500), "in the battle");
            Engine.Run(160); // the battle music fades in over 5 s
            Assert.Equal(1f, Music("BattleMusicWinter").volume, 2);
        }

        [Fact]
        public void DeveloperCheatsChangeTheGameAsNamed()
        {
            BootToKingdom(NewReturningPlayer(developer: true));
            ResourceManager resources = GenericManager<ResourceManager>.Instance;
            resources.GetResource(ResourceType.Gold, out int gold);
            System.DateTime now = TimeManager.GetCurrentTime();
            OpenOptions(3);
            Tap("ToggleDevButtons");

            Tap("CheatGold(1000)");
            Assert.True(resources.GetResource(ResourceType.Gold, out int cheatedGold));
            Assert.Equal(gold + 1000, cheatedGold);
            Tap("SetLevel(10)");
            Tap("TimeskipButtonPressed");
            resources.GetResource(ResourceType.Gold, out int levelled); // with the level-up's rewards
            Tap("CheatResourcesAndItems");

            Assert.True(resources.GetResource(ResourceType.Gold, out int cheated));
            Assert.Equal(levelled + 10000, cheated);
            Assert.Equal(10, Player.PlayerLevel);
            Assert.True(TimeManager.GetCurrentTime() >= now.AddDays(1));
            Assert.Contains(IslandTheme.Autumn, Player.OwnedIslandThemes);
            Assert.Contains(GenericManager<SaveLoadManager>.Instance.CurrentInventoryData.Interiors, item => item.Interior == RoomInterior.StarCaller);
            TimeManager.CheatedDays = 0;
        }

        /// <summary>The player changes the avatar in the options and leaves; back in the app, the save reaches the cloud (checked every 10 s).</summary>
        private static void ChangeAvatarAndSyncToCloud()
        {
            Tap("ToggleOptionsPanel");
            Tap("Avatar.ChangeIndexArrowPressed(1)");
            Engine.SetApplicationFocus(false);
            Engine.SetApplicationFocus(true);
            WaitForCloudSave();
        }

        /// <summary>A second device logged in to the same account: the same PlayFab stand-in state and device id, no local save.</summary>
        private static void CopyAccount(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in new[] { "playfab-state.json", "device-id.txt" })
            {
                File.Copy(Path.Combine(from, file), Path.Combine(to, file), true);
            }
        }

        [Fact]
        public void PlayerOnASecondDeviceGetsTheNewerSaveFromTheCloud()
        {
            string first = NewReturningPlayer();
            BootToKingdom(first);
            ulong firstVersion = GenericManager<SaveLoadManager>.Instance.SaveVersion;
            Engine.SetApplicationFocus(false);

            string second = NewDataFolder();
            CopyAccount(first, second);
            Boot(second);
            Tap("AcceptPrivacyPolicy");
            Assert.True(Engine.RunUntil(() => GameHost.CurrentState == GameState.Kingdom, 3000), "reached the Kingdom");
            Assert.Equal(AvatarType.King, Player.CurrentAvatarType);
            ChangeAvatarAndSyncToCloud();
            ulong secondVersion = GenericManager<SaveLoadManager>.Instance.SaveVersion;
            Assert.True(secondVersion > firstVersion);

            CopyAccount(second, first);
            BootToKingdom(first);

            Assert.Equal(AvatarType.Queen, Player.CurrentAvatarType);
            Assert.True(GenericManager<SaveLoadManager>.Instance.SaveVersion >= secondVersion);
        }

        [Fact]
        public void OlderCloudSaveNeverOverwritesTheNewerLocalOne()
        {
            string data = NewReturningPlayer();
            BootToKingdom(data);
            Engine.SetApplicationFocus(true);
            Engine.Run(400);
            string olderCloud = File.ReadAllText(Path.Combine(data, "playfab-state.json"));
            ChangeAvatarAndSyncToCloud();
            Engine.SetApplicationFocus(false);
            ulong localVersion = GenericManager<SaveLoadManager>.Instance.SaveVersion;
            File.WriteAllText(Path.Combine(data, "playfab-state.json"), olderCloud); // the cloud has an older save

            BootToKingdom(data);

            Assert.Equal(AvatarType.Queen, Player.CurrentAvatarType);
            Assert.True(GenericManager<SaveLoadManager>.Instance.SaveVersion >= localVersion);
            Assert.True(Engine.RunUntil(() => GenericManager<PlayFabManager>.Instance.GetCurrentCloudSaveVersion() >= localVersion, 1500), "the newer local save reached the cloud");
        }

        [Fact]
        public void TranslationsFallBackToEnglishAndKeepTheirParametersAcrossALanguageChange()
        {
            Boot(NewDataFolder());
            Assert.True(Engine.RunUntil(() => GenericManager<TranslationService>.Instance != null, 200), "translations loaded");
            TranslationService translations = GenericManager<TranslationService>.Instance;
            GameObject go = new GameObject("Cost", typeof(RectTransform));
            go.SetActive(false);
            TextMeshProUGUI text = go.AddComponent<TextMeshProUGUI>();
            TMProToLocalized localized = go.AddComponent<TMProToLocalized>();
            GameHost.Set(localized, "_textComponent", text);
            GameHost.Set(localized, "_localizationKey", LocalizationKey.KingdomBuildCost);
            go.SetActive(true);

            localized.SetParameters(250);
            Assert.Equal("Cost 250", text.text);
            translations.ChangeLanguage(SystemLanguage.German);
            Assert.Equal("Kosten 250", text.text);
            localized.SetParameters(1, 2); // the text has one parameter: refused
            Assert.Equal("Kosten 250", text.text);

            Assert.Equal("Settings Restore Purchases", translations.Get(LocalizationKey.SettingsRestorePurchases)); // not in German
            Assert.Equal("Missing localization", translations.Get("NoSuchKey"));
            translations.TryChangeLanguageOrDefault(SystemLanguage.French); // not shipped: English
            Assert.Equal(SystemLanguage.English, translations.CurrentLanguage);
            Assert.Equal("Cost 250", text.text);
        }

        [Fact]
        public void RenamedPlayerKeepsTheNameTagAndTheNameAtTheNextStart()
        {
            string data = NewReturningPlayer();
            BootToKingdom(data);
            PlayFabManager playFab = GenericManager<PlayFabManager>.Instance;
            string digits = playFab.UserDigits;
            Tap("ToggleOptionsPanel");

            Type("NameInputField", "Lancelot");
            Assert.Equal("Lancelot" + digits, playFab.UserNameFull);
            Assert.Equal("#" + digits, TextOf("NameTag"));
            Type("NameInputField", "Lancelot");
            Assert.Equal("Lancelot" + digits, playFab.UserNameFull);

            Engine.SetApplicationFocus(false);
            BootToKingdom(data);
            Assert.Equal("Lancelot", Player.PlayerName);
            Assert.Equal("Lancelot" + digits, GenericManager<PlayFabManager>.Instance.UserNameFull);
        }

        /// <summary>Presses a key once the scene is ready, then runs a frame.</summary>
        private static void Key(string key)
        {
            bool pressed = false;
            Assert.True(Engine.RunUntil(() => pressed = pressed || GameHost.Key(key), 300), "pressed " + key);
            Engine.Run(2);
        }

        [Fact]
        public void EscapeClosesTheOpenPanelElseInTheKingdomAsksToExitAndExitQuits()
        {
            BootToKingdom(NewReturningPlayer());
            GameObject exit = GenericManager<PopupManager>.Instance.ExitConfirmationPopup.gameObject;
            Tap("ToggleOptionsPanel");
            GameObject options = GameObject.Find("OptionsMasterPanel");

            Key("Escape");
            Assert.False(options.activeSelf);
            Assert.False(exit.activeSelf);
            Key("Escape");
            Assert.True(exit.activeSelf);
            Key("Escape");
            Assert.False(exit.activeSelf);
            Key("Escape");
            Assert.True(exit.activeSelf);
            Tap("ExitPressed");
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void LinksOpenTheirAddresses()
        {
            BootToKingdom(NewReturningPlayer());
            var opened = new System.Collections.Generic.List<string>();
            Application.LogCallback log = (text, stack, type) => { if (text.StartsWith("Application.OpenURL: ")) opened.Add(text.Substring(21)); };
            Application.logMessageReceived += log;
            OpenOptions(3);
            Tap("OpenURL(Discord)");
            Tap("OpenURL(Feedback)");
            Application.logMessageReceived -= log;

            Assert.Equal("https://discord.gg/DISCORD_INVITE_CODE", opened[0]);
            Assert.EndsWith("entry.FEEDBACK_ENTRY_ID=" + GenericManager<PlayFabManager>.Instance.PlayFabId, opened[1]);
        }

        [Fact]
        public void DeepLinkIsActedOnWhenTheKingdomBegins()
        {
            string data = NewReturningPlayer();
            BootToKingdom(data);
            Player.PlayerLevel = 4; // the gauntlet is shown from level 4 while an event runs it
            Engine.SetApplicationFocus(false);
            PlayFab.PlayFabStandInServer.SetTitleData("Event", "{\"Events\":[{\"Id\":\"Halloween2026\",\"EventID\":\"Halloween\",\"DeeplinkID\":\"halloween\"," +
                "\"MinimumClientVersion\":\"1.7.0\",\"EventActive\":true,\"GauntletActive\":true,\"EventPopupSettings\":{\"ShowPopup\":true,\"PopupFrequencyHours\":24," +
                "\"HideIfOwnedAnyItemIDs\":[]},\"StartTimestamp\":\"2026-10-24T00:00:00\",\"EndTimestamp\":\"2099-12-31T00:00:00\",\"StaticProductID\":\"\",\"StoreEventCategoryRules\":[]}]}");
            try
            {
                Application.absoluteURL = "siegecastles://open"; // no id: no link
                BootToKingdom(data);
                Assert.Equal("NULL", GenericManager<DeepLinkManager>.Instance.DeepLinkID);

                Application.absoluteURL = "siegecastles://open?gauntlet";
                BootToKingdom(data);
                Engine.Run(2);
                Assert.True(((GauntletPopupController)GameHost.Get(KingdomStateManager.Instance.KingdomController.KingdomCanvasController, "_gauntletPopupController")).gameObject.activeSelf);
                Assert.Equal("NULL", GenericManager<DeepLinkManager>.Instance.DeepLinkID); // acted on once
            }
            finally
            {
                Application.absoluteURL = "";
            }
        }

        /// <summary>The player visits the store and comes back: the Kingdom begins again.</summary>
        private static void BackFromTheStore()
        {
            Tap("GoToStore");
            Tap("BackToKingdom");
            Assert.True(Engine.RunUntil(() => GameHost.CurrentState == GameState.Kingdom, 600), "back in the Kingdom");
            Engine.Run(2);
        }

        [Fact]
        public void ReviewRequestShowsWhenItsConditionsHoldAndRecordsTheAnswer()
        {
            BootToKingdom(NewReturningPlayer());
            BehaviourData behaviour = GenericManager<SaveLoadManager>.Instance.CurrentBehaviourData;
            GameObject review = GenericManager<PopupManager>.Instance.ReviewRequestPopup.gameObject;
            Player.PlayerLevel = 4; // the backup Review.Request feature: level 4, a win streak of 1, a battle this session
            Player.WinStreak = 1;
            BackFromTheStore();
            Assert.False(review.activeSelf, "no battle this session");

            behaviour.HasBattledInThisSession = true; // as a battle sets it
            BackFromTheStore();
            Assert.True(review.activeSelf);
            Tap("RatingPressed");
            Assert.True(behaviour.HasGivenRating);
            Assert.Contains("\\\"HasGivenRating\\\":true", File.ReadAllText(Path.Combine(Engine.DataFolder, "SaveData")));

            review.SetActive(false);
            BackFromTheStore();
            Assert.False(review.activeSelf, "not again within the interval");
        }
    }
}
