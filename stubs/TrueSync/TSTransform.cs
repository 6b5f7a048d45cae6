// Stand-in for TrueSync.TSTransform (TrueSync): position, rotation and scale in FP, read from and written to the GameObject's Transform, so both always agree.
using UnityEngine;

namespace TrueSync
{
    public class TSTransform : MonoBehaviour
    {
        // False from Awake until this component's Start, as callers test it to tell the first enable from later ones.
        public bool Initialized;

        public TSVector firstPosition { get; set; }

        public TSVector lastPosition { get; set; }

        public TSVector position
        {
            get => transform.position.ToTSVector();
            set => transform.position = ToVector3(value);
        }

        public TSQuaternion rotation
        {
            get => transform.rotation.ToTSQuaternion();
            set => transform.rotation = value.ToQuaternion();
        }

        public TSVector scale
        {
            get => transform.localScale.ToTSVector();
            set => transform.localScale = ToVector3(value);
        }

        public TSVector right => rotation.Rotate(new TSVector(1, 0, 0));

        private void Awake()
        {
            Initialized = false;
        }

        private void Start()
        {
            Initialized = true;
        }

        private static Vector3 ToVector3(TSVector v)
        {
            return new Vector3((float)v.x, (float)v.y, (float)v.z);
        }
    }
}
