using UnityEngine;
using melritec.unity.cosmo;

namespace Host
{
    // One builder for each scene name that the code loads, as Unity builds a scene from its file.
    public static class Scenes
    {
        public static void Register()
        {
            Engine.RegisterScene("StartScene", StartSceneBuilder.Build);
            Engine.RegisterScene("SelectMission", SelectMissionBuilder.Build);
            Engine.RegisterScene("Achivements", AchivementsBuilder.Build);
            foreach (MissionInfo mission in MissionsInfo.missionsInfo)
                Engine.RegisterScene(mission.sceneName, BattleBuilder.Build);
            Engine.RegisterScene("ChooseUnitsScene", ChooseUnitsSceneBuilder.Build);
        }
    }
}
