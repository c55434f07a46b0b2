/*
 * Arrow buttons of a left/right row: OnLeft and OnRight run the handlers a LeftRightAbstract
 * assigns, and do nothing when none is set.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class LeftRightController : MonoBehaviour
{
    public UnityAction OnLeftEvent;
    public UnityAction OnRightEvent;

    public TMP_Text Text;

    public void OnLeft()
    {
        OnLeftEvent?.Invoke();
    }

    public void OnRight()
    {
        OnRightEvent?.Invoke();
    }
}
