using UnityEngine;

public class CameraManager : MonoBehaviour
{
    private static CameraManager _instance;

    public static CameraManager Instance
    {
        get
        {
            // The scene's camera manager records itself in its constructor; failing that, it is
            // looked up among the active objects.
            if (_instance == null)
                _instance = FindObjectOfType<CameraManager>();
            return _instance;
        }
    }

    private Animator _animator;

    private CameraManager()
    {
        _instance = this;
    }

    void Start()
    {
        _animator = GetComponent<Animator>();
    }

    public void Shake()
    {
        // Shake is ignored until Start has fetched the Animator.
        if (_animator != null) _animator.SetBool("shake", true);
    }

    public void DactiveShake()
    {
        if (_animator != null) _animator.SetBool("shake", false);
    }
}
