/*
 * Offers public methods that hide, destroy or switch off colliders on objects, clear Animator bool
 * flags and mark a linked Army as dead. Deactive, DeactiveCollider and DestroyGo act on
 * deactiveObject when it has items, and fall back to this object when it is empty.
 */
using UnityEngine;

public class AnimationDeactive : MonoBehaviour {

    public GameObject[] deactiveObject;
    public Army army;
    private Animator _animator;

    private void Start () {
        // The Deactive*Animation methods use _animator, so they need Start to have run first.
        _animator = GetComponent<Animator>();
    }

    public void Deactive () {
        if (deactiveObject.Length == 0) {
            NGUITools.SetActive (gameObject, false);
        } else {
            foreach (var item in deactiveObject) {
                NGUITools.SetActive (item, false);
            }
        }
    }
    public void DestroyGo () {
        // A null array is handled like an empty one here, which destroys this object.
        if (deactiveObject != null && deactiveObject.Length != 0) {
            foreach (var item in deactiveObject) {
                Destroy (item);
            }
        } else {
            Destroy (gameObject);
        }
    }

    public void DeactiveCollider () {
        if (deactiveObject.Length == 0) {
            ColliderManager.SetActiveColider (gameObject, false);
        } else {
            foreach (var item in deactiveObject) {
                ColliderManager.SetActiveColider (item, false);
            }
        }
    }
    public void DestroyCollider () {
        // There is no fallback here: with an empty array nothing happens.
        foreach (var item in deactiveObject) {
            Destroy (item);
            ColliderManager.SetActiveColider (item, false);
        }
    }

    public void DeactiveHeadShotAnimation () {
            _animator.SetBool ("headShot", false);
    }

    public void DeactiveHitAnimation () {
            _animator.SetBool ("hit", false);
    }

    public void DeactiveAttackAnimation () {
            _animator.SetBool ("attack", false);
    }

    public void DeactiveReloadAnimation () {
            _animator.SetBool ("reload", false);
    }

    public void DeactiveTeslaAnimation () {
            _animator.SetBool ("tesla", false);
    }

    /// <summary>
    /// Clears, in one call, all five flags that the single-flag methods above clear.
    /// </summary>
    public void DeactiveallAnimations()
    {
        _animator.SetBool ("attack", false);
        _animator.SetBool ("hit", false);
        _animator.SetBool ("headShot", false);
        _animator.SetBool ("reload", false);
        _animator.SetBool ("tesla", false);
    }
    
    /// <summary>
    /// Does nothing when no Army is linked. Otherwise it zeroes that Army's health and sets its
    /// Dead flag.
    /// </summary>
    public void Dead () {
        if (army == null)
            return;

        army.Health = 0;
        army.Dead = true;
    }
}
