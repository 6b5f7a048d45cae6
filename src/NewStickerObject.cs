/*
 * Makes a sticker prefab start silent and still: OnEnable switches its animator and sound off
 * unless SetAnimationOnWithoutSound asked for animation on enable. ActiveSoundAndAnimation turns
 * both back on.
 */
using UnityEngine;

public class NewStickerObject : MonoBehaviour
{
    [SerializeField] private string _id;

    public string Id
    {
        get { return _id; }
    }

    public void SetAnimationOnWithoutSound()
    {
        // Looks the components up itself, so this works even before Awake has run.
        _animator = GetComponent<Animator>();
        _audioSource = GetComponent<AudioSource>();
        _activeAnimtionOnEnable = true;
        _animator.enabled = true;
        // The audio source is optional; each method that touches it checks for null first.
        if (_audioSource != null)
            _audioSource.enabled = false;
    }

    private void Awake()
    {
        _animator = GetComponent<Animator>();
        _audioSource = GetComponent<AudioSource>();
    }

    private void OnEnable()
    {
        if (!_activeAnimtionOnEnable)
            DeactiveSoundAndAnimation();
    }

    public void DeactiveSoundAndAnimation()
    {
        _animator.enabled = false;
        if (_audioSource != null)
            _audioSource.enabled = false;
    }

    public void ActiveSoundAndAnimation()
    {
        _animator.enabled = true;
        if (_audioSource != null)
            _audioSource.enabled = true;
    }

    private bool _activeAnimtionOnEnable;
    private AudioSource _audioSource;
    private Animator _animator;
}
