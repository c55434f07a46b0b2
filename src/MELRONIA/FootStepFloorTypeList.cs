/*
 * Maps each named station floor kind to the FOOTSTEPS_TYPE its footsteps should use, in a static
 * table that Init fills. GetFootStepType returns the type of the first matching entry, so Init
 * must run before any lookup. Calling Init again appends duplicates, which never change the
 * result.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using MELRONIA;

namespace MELRONIA
{
    [System.Serializable] public static class FootStepFloorTypeList
    {
        static List<FloorTypes> footStepGroundList = new List<FloorTypes>();
        public struct FloorTypes
        {
            public enum FOOTSTEPS_GROUND_TYPE { STATION_ROUND_PATTERN, STATION_SMOOTH_INSIDE, STATION_SMOOTH_OUTSIDE, STATION_METAL }
            public FOOTSTEPS_GROUND_TYPE name;
            public FOOTSTEPS_TYPE type;
            public FloorTypes(FOOTSTEPS_GROUND_TYPE name, FOOTSTEPS_TYPE type)
            {
                this.name = name;
                this.type = type;
            }
        }

        public static void Init()
        {
            footStepGroundList.Add(new FloorTypes(FloorTypes.FOOTSTEPS_GROUND_TYPE.STATION_ROUND_PATTERN, FOOTSTEPS_TYPE.PLASTIC));
            footStepGroundList.Add(new FloorTypes(FloorTypes.FOOTSTEPS_GROUND_TYPE.STATION_SMOOTH_INSIDE, FOOTSTEPS_TYPE.METAL));
            footStepGroundList.Add(new FloorTypes(FloorTypes.FOOTSTEPS_GROUND_TYPE.STATION_SMOOTH_OUTSIDE, FOOTSTEPS_TYPE.BASE));
            footStepGroundList.Add(new FloorTypes(FloorTypes.FOOTSTEPS_GROUND_TYPE.STATION_METAL, FOOTSTEPS_TYPE.METAL));
        }

        public static FOOTSTEPS_TYPE GetFootStepType(FloorTypes.FOOTSTEPS_GROUND_TYPE name)
        {
            // First throws InvalidOperationException when no entry matches name, which is the case
            // for every name before Init has run.
            return footStepGroundList.Where(x => x.name == name).First().type;
        }
    }
}
