/*
 * Serializable mission objective. The type, status, respawn points, building objects and points
 * are saved with it. The unit, building and effect-marker lists are NonSerialized, so runtime code
 * must fill them.
 */
using System;
using System.Collections.Generic;

namespace melritec.unity.cosmo
{
    [Serializable]
    public class MissionObjective
    {
        public MissionObjectiveTypes missionObjectiveType;
        [NonSerialized]
        public List<Unit> units;
        public RespawnPoint[] unitsRespawn;
        [NonSerialized]
        public List<BaseBuilding> buildings;
        public UnityEngine.GameObject[] buildingsObjects;
        public UnityEngine.GameObject[] points;
        public MissionObjectiveStatus status;
        [NonSerialized]
        public List<UnityEngine.GameObject> effectMarkers;
    }
}
