using UnityEngine;

public class CameraManager : MonoBehaviour
{
    private static CameraManager _instance;

    public static CameraManager Instance
    {
        get
        {
            // Constructing a MonoBehaviour with new gives an object not attached to any
            // GameObject; the constructor only records itself as the instance.
            if (_instance == null)
                new CameraManager();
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
        _animator.SetBool("shake", false);
    }
}
