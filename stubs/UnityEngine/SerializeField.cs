// Stand-in for UnityEngine.SerializeField (Unity engine): marks a private field as saved in the scene;
// the scene loader fills such fields that the scene builder leaves null.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
