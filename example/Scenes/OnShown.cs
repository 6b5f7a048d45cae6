// What a page's opening animation calls in the scene: the callback runs each time its page is shown.
using UnityEngine;

namespace Example.Scenes
{
    public class OnShown : MonoBehaviour
    {
        public EventDelegate.Callback callback;

        private void OnEnable()
        {
            callback?.Invoke();
        }
    }
}
