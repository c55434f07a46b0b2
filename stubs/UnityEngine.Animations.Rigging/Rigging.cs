// Stand-in for the Animation Rigging package's UnityEngine.Animations.Rigging types that the game
// uses: RigBuilder (the component holding the rig layers), RigLayer, Rig and TwoBoneIKConstraint
// with its data (root, mid, tip, target). Nothing is evaluated here: they keep the values set on
// them, and Build reports whether every layer has a rig.
using System.Collections.Generic;

namespace UnityEngine.Animations.Rigging
{
    public class Rig : MonoBehaviour
    {
    }

    public class RigLayer
    {
        public RigLayer(Rig rig, bool active = true)
        {
            this.rig = rig;
            this.active = active;
        }

        public Rig rig { get; }

        public bool active { get; set; }
    }

    public class RigBuilder : MonoBehaviour
    {
        public List<RigLayer> layers { get; set; } = new List<RigLayer>();

        public bool Build()
        {
            return layers.TrueForAll(l => l.rig != null);
        }
    }

    public struct TwoBoneIKConstraintData
    {
        public Transform root { get; set; }
        public Transform mid { get; set; }
        public Transform tip { get; set; }
        public Transform target { get; set; }
    }

    public class TwoBoneIKConstraint : MonoBehaviour
    {
        private TwoBoneIKConstraintData m_Data;

        public ref TwoBoneIKConstraintData data
        {
            get { return ref m_Data; }
        }

        public void Reset()
        {
            m_Data = new TwoBoneIKConstraintData();
        }
    }
}
