// Stand-in for TrueSync.TSTransform (TrueSync): position, rotation and scale in FP, read from and written to the GameObject's Transform, so both always agree.
// As in TrueSync, each TSTransform holds its own world pose once it has woken: moving or turning one leaves the woken
// TSTransforms below it where they are (plain children follow it, as in Unity). One that has not woken yet (its object
// never active) is a plain transform: it follows its parents, and a pose written to it is dropped, as TrueSync takes
// its pose from the transform when it wakes.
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

        public TSVector position
        {
            get => transform.position.ToTSVector();
            set => KeepBelow(() => transform.position = ToVector3(value));
        }

        public TSQuaternion rotation
        {
            get => transform.rotation.ToTSQuaternion();
            set => KeepBelow(() => transform.rotation = value.ToQuaternion());
        }

        public TSVector scale
        {
            get => transform.localScale.ToTSVector();
            set => transform.localScale = ToVector3(value);
        }

        public TSVector right => rotation.Rotate(new TSVector(1, 0, 0));

        private void Awake()
        {
            m_Woke = true;
            Initialized = false;
        }

        private void Start()
        {
            Initialized = true;
        }

        private void KeepBelow(System.Action set)
        {
            if (!m_Woke)
            {
                return;
            }
            TSTransform[] below = GetComponentsInChildren<TSTransform>(true);
            var poses = new (Vector3 position, Quaternion rotation)[below.Length];
            for (int i = 0; i < below.Length; i++)
            {
                poses[i] = (below[i].transform.position, below[i].transform.rotation);
            }
            set();
            for (int i = 0; i < below.Length; i++)
            {
                if (below[i] != this && below[i].m_Woke)
                {
                    below[i].transform.position = poses[i].position;
                    below[i].transform.rotation = poses[i].rotation;
                }
            }
        }

        private static Vector3 ToVector3(TSVector v)
        {
            return new Vector3((float)v.x, (float)v.y, (float)v.z);
        }
    }
}
