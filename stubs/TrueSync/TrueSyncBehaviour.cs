// Stand-in for TrueSync.TrueSyncBehaviour (TrueSync): a MonoBehaviour that reaches its object's TSTransform.
using UnityEngine;

namespace TrueSync
{
    public class TrueSyncBehaviour : MonoBehaviour
    {
        public TSTransform tsTransform => GetComponent<TSTransform>();
    }
}
