/*
 * Fills a prerequisite block with one prefabText instance per entry under ParentText, each holding
 * that entry's text.
 */
using UnityEngine;

public class PrerquisiteController : MonoBehaviour
{
    public GameObject prefabText;
    public Transform ParentText;

    public void NewPrerquisite(string text)
    {
        var instance = Instantiate(prefabText, ParentText);
        instance.GetComponent<TMPro.TMP_Text>().text = text;
    }
}
