/*
 * Stores a count through Initialize. The coroutine waits one frame, turns off the
 * HorizontalLayoutGroup, waits another frame and then refreshes the gauge at zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using EasyButtons;

public class HasardJaugeController : MonoBehaviour
{
    private int _numberSub;

    [Button()]
    public void Initialize(int numberSub)
    {
        _numberSub = numberSub;
    }

    private IEnumerator disableLayoutDelay()
    {
        yield return null;
        GetComponent<HorizontalLayoutGroup>().enabled = false;
        yield return null;
        RefreshJauge(0);
    }

    public void RefreshJauge(int value)
    {
    }
}
