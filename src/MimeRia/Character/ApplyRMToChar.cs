using UnityEngine;

namespace MimeRia.Character
{
    /// <summary>
    /// Sits on the character's model (beside its Animator) and passes the animation's root motion
    /// on to the character itself. Disabled while a script moves the character by hand.
    /// </summary>
    public class ApplyRMToChar : MonoBehaviour
    {
        private Animator _animator;
        private ControllerChar _character;

        private void Awake()
        {
            _animator = GetComponent<Animator>();
            _character = GetComponentInParent<ControllerChar>();
        }

        private void OnAnimatorMove()
        {
            if (!enabled || _animator == null || _character == null) return;
            _character.transform.position += _animator.deltaPosition;
            _character.transform.rotation = _animator.deltaRotation * _character.transform.rotation;
        }
    }
}
