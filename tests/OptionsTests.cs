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

namespace SiegeCastles.Tests
{
    /// <summary>The options and the rest of the core, through the host: a returning player in the Kingdom opens the options.</summary>
    public class OptionsTests
    {
        private static string NewDataFolder() => Path.Combine(Path.GetTempPath(), "sc-test-" + Path.GetRandomFileName());

        private static PlayerData Player => GenericManager<PlayerManager>.Instance.PlayerData;

        /// <summary>A new player ends the first-time experience and leaves the app; with the PlayFab tag Developer if asked.</summary>
        private static string NewReturningPlayer(bool developer = false)
        {
            string data = NewDataFolder();
            BootTests.BootNewPlayerToTutorial(data);
            GenericManager<TutorialManager>.Instance.EndFirstTimeExperience();
            Engine.SetApplicationFocus(false);
            if (developer)
            {
                string state = Path.Combine(data, "playfab-state.json");
                JObject json = JObject.Parse(File.ReadAllText(state));
                foreach (JProperty account in ((JObject)json["Accounts"]).Properties())
                {
                    ((JArray)account.Value["Tags"]).Add("Developer");
                }
                File.WriteAllText(state, json.ToString());
            }
            return data;
        }

        /// <summary>Starts the game in the folder and runs to the Kingdom.</summary>
        private static void BootToKingdom(string data)
        {
            GameHost.Boot(data);
            Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "Kingdom" && GameHost.CurrentState == GameState.Kingdom, 3000), "reached the Kingdom");
        }

        /// <summary>Taps the button once it is shown, then runs a frame.</summary>
        private static void Tap(string button)
        {
            bool tapped = false;
            Assert.True(Engine.RunUntil(() => tapped = tapped || GameHost.Tap(button), 300), "tapped " + button);
            Engine.Step();
        }

        private static void OpenOptions(int tab)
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
    }
}
