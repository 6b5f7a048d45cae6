// Stand-in for TrueSync.TSTransform (TrueSync): position, rotation and scale in FP. As in TrueSync, each TSTransform
// holds its own world pose once it has woken and writes it to the GameObject's Transform when set; a pose written
// to the Transform directly does not change it. Moving or turning one leaves the woken TSTransforms below it where
// they are (plain children follow it, as in Unity). One that has not woken yet (its object never active) is a plain
// transform: it follows its parents, and a pose written to it is dropped, as TrueSync takes its pose from the
// transform when it wakes.
using UnityEngine;

namespace TrueSync
{
    public class TSTransform : MonoBehaviour
    {
        // False from Awake until this component's Start, as callers test it to tell the first enable from later ones.
        public bool Initialized;

        public TSVector firstPosition { get; set; }

        public TSVector lastPosition { get; set; }

        private bool m_Woke;
        private TSVector m_Position;
        private TSQuaternion m_Rotation;

        public TSVector position
        {
            get => m_Woke ? m_Position : transform.position.ToTSVector();
            set => KeepBelow(() => m_Position = value);
        }

        public TSQuaternion rotation
        {
            get => m_Woke ? m_Rotation : transform.rotation.ToTSQuaternion();
            set => KeepBelow(() => m_Rotation = value);
        }

        public TSVector scale
        {
            get => transform.localScale.ToTSVector();
            set => transform.localScale = ToVector3(value);
        }

        public TSVector right => rotation.Rotate(new TSVector(1, 0, 0));

        private void Awake()
        {
            m_Position = transform.position.ToTSVector();
            m_Rotation = transform.rotation.ToTSQuaternion();
            m_Woke = true;
            Initialized = false;
        }

        private void Start()
        {
            Initialized = true;
        }

        // Sets the pose, writes it to the Transform, and puts the woken TSTransforms below back on theirs.
        private void KeepBelow(System.Action set)
        {
            if (!m_Woke)
            {
                return;
            }
            set();
            foreach (TSTransform below in GetComponentsInChildren<TSTransform>(true))
            {
                if (below.m_Woke)
                {
                    below.transform.position = ToVector3(below.m_Position);
                    below.transform.rotation = below.m_Rotation.ToQuaternion();
                }
            }
        }

        private static Vector3 ToVector3(TSVector v)
        {
            return new Vector3((float)v.x, (float)v.y, (float)v.z);
        }
    }
}
