// Stand-in for NGUI's UIDragScrollView: while enabled, a drag on its object scrolls the list instead of moving the item.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
}
