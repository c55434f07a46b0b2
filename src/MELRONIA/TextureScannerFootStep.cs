/*
 * Chooses a footstep type by reading one texture pixel at the hit point and indexing the
 * configured ground types with it.
 */
using UnityEngine;

namespace MELRONIA
{
    public class TextureScannerFootStep : TextureScanner
    {
        public FootStepFloorTypeList.FloorTypes.FOOTSTEPS_GROUND_TYPE[] footStepGroundType;

        public FOOTSTEPS_TYPE GetFootStep(Vector3 rayCastHit)
        {
            if (footStepGroundType.Length == 0) return FOOTSTEPS_TYPE.CONTINUE;

            // The value is scaled by the array length. With 3 types, 0.7 gives 2 and selects the
            // second entry, while 0 means CONTINUE.
            int scan = GetPixelScaledValueToInt(rayCastHit, footStepGroundType.Length);

            if (scan == 0) return FOOTSTEPS_TYPE.CONTINUE;
            return FootStepFloorTypeList.GetFootStepType(footStepGroundType[scan - 1]);
        }

    }
}
