using UnityEngine;
using UnityEngine.StandIn;

namespace SiegeCastles.Host
{
    /// <summary>
    /// The prefabs: the ManagerLoader with the AudioManager and ParticleManager prefabs that the boot instantiates,
    /// and the scenes' prefabs. They are registered before the data is loaded, since the data names them.
    /// </summary>
    public static class Prefabs
    {
        public static void Register()
        {
            GameObject audio = Engine.CreatePrefab("AudioManager");
            Scenes.AudioMixers(audio.AddComponent<AudioManager>());
            GameHost.Fill(audio.GetComponent<AudioManager>());
            GameObject particles = Engine.CreatePrefab("ParticleManager");
            GameHost.Fill(particles.AddComponent<ParticleManager>());

            GameObject loader = Engine.CreatePrefab("ManagerLoader");
            ManagerLoader managerLoader = loader.AddComponent<ManagerLoader>();
            GameHost.Set(managerLoader, "_defaultStateInSceneStart", GameState.Starting);
            GameHost.Set(managerLoader, "_audioManagerPrefab", audio);
            GameHost.Set(managerLoader, "_particleManagerPrefab", particles);

            GameHost.AddPrefab(audio);
            GameHost.AddPrefab(particles);
            GameHost.AddPrefab(loader);
            GameHost.AddPrefab(Engine.CreatePrefab("AppsFlyerObject"));
            Scenes.RegisterKingdomPrefabs();
            Scenes.RegisterBuildingPrefabs();
            Scenes.RegisterQuestPrefabs();
            RoomPrefabs.Register();
            InteriorPrefabs.Register();
            Scenes.RegisterBattlePrefabs();
            Scenes.RegisterGenericRewardPrefabs();
        }
    }
}
