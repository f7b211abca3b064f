using TMPro;
using UnityEngine;
using UnityEngine.StandIn;

namespace SiegeCastles.Host
{
    /// <summary>The scene builders, by the names the game loads them with.</summary>
    public static partial class Scenes
    {
        public static void Register()
        {
            Engine.RegisterScene(GameHost.FirstScene, BuildIntro);
            Engine.RegisterScene("LoadScene", BuildLoadScene);
            Engine.RegisterScene("Tutorial", BuildTutorial);
            Engine.RegisterScene("Kingdom", BuildKingdom);
            Engine.RegisterScene("AutoBattle", BuildAutoBattle);
            RegisterOtherBattles();
        }

        /// <summary>A text on a new UI object.</summary>
        private static TextMeshProUGUI Text(string name, Transform parent) => GameHost.Make(name, parent, ui: true).AddComponent<TextMeshProUGUI>();
    }
}
