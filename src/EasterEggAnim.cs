/*
 * Opens the attached Animator when this object is left-clicked more than five times within a
 * 2-second window. The window starts at the first click. On opening, the "open" bool is set and a
 * reset back to false is scheduled 5 seconds later.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class EasterEggAnim : DataMonoBehavior
{
    public CustomFloat counter;
    Animator _refAnimator;
    float _timer;
    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);
        _refAnimator = GetComponent<Animator>();
        Singleton<InputManager>.Access.OnLeftClick += MouseDown;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Singleton<InputManager>.Access.OnLeftClick -= MouseDown;
    }

    /// <summary>
    /// Reacts to every left click reported by the InputManager, so clicks on other colliders are
    /// filtered out first.
    /// </summary>
    void MouseDown(RaycastHit clickCollision, bool mouseOnUI)
    {
        if (clickCollision.collider.gameObject != this.gameObject)
            return;
        if (_refAnimator.GetBool("open"))
            return;
        // Only the first click of a series starts the 2-second timer, which sets counter back to 0
        // when it runs out.
        if (counter.Value == 0)
        {
            _timer = 0;
            StartCoroutine(Timer());
        }
            
        counter.Value += 1;
        if (counter.Value > 5)
        {
            _refAnimator.SetBool("open", true);
            // Stops the running Timer coroutine so the count is not cleared while the Animator is
            // open.
            StopAllCoroutines();
            this.InstructionWithDelay(5, () => _refAnimator.SetBool("open", false));
        }
    }

    IEnumerator Timer()
    {
        while (_timer < 2f)
        {
            _timer += Time.deltaTime;
            yield return null;
        }

        _timer = 0;
        counter.Value = 0;
    }

}
