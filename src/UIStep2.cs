/*
 * Runs the party-selection step. Selection events from the button grid fill the first empty
 * portrait slot or clear the slot holding the deselected character. StartGame fills any remaining
 * empty slots with random characters not already chosen. It then marks exactly the portrait
 * characters as SelectedForGame in DataManager.CharData and loads the loading screen as a new
 * game.
 */
using MimeRia.Character;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

public class UIStep2 : MonoBehaviour
{
    public List<UIStep2Portrait> Portraits;
    public UIStep2SelectionButton Selection;
    private void Start()
    {
        Selection.OnSelectionAction.AddListener(OnSelection);
        Selection.OnUnSelectionAction.AddListener(OnUnselected);
    }

    public void OnDestroy()
    {
        Selection.OnSelectionAction.RemoveAllListeners();
        Selection.OnUnSelectionAction.RemoveAllListeners();
    }

    public void StartGame()
    {
        CheckForRandom();
        // All flags are cleared first so that only characters currently in a portrait end up
        // selected.
        Singleton<DataManager>.Access.CharData.ForEach((c) => c.SelectedForGame = false);
        Portraits.ForEach(p =>
        {
            // Each portrait's Data must be the CharSO of some CharData entry; otherwise FindIndex
            // returns -1 and the indexer throws.
            Singleton<DataManager>.Access.CharData[Singleton<DataManager>.Access.CharData.FindIndex(d => d.CharSO == p.Data)].SelectedForGame = true;
        });
        Singleton<DataManager>.Access.IsNewGame = true;
        SceneManager.LoadScene("LoadingScreen");
    }

    private void CheckForRandom()
    {
        CharDesignData data = Singleton<DataManager>.Access.CharData[UnityEngine.Random.Range(0, Singleton<DataManager>.Access.CharData.Count)].CharSO;
        // Picks random characters until every slot is filled, redrawing whenever a pick is already
        // placed. This needs at least as many distinct characters in CharData as there are
        // portraits, or the loop never ends.
        while (!Portraits.TrueForAll(p => p.Data != null))
        {
            if (!Portraits.Select(p => p.Data).Contains(data))
                Portraits[Portraits.FindIndex(p => p.Data == null)].Data = data;
            else
                data = Singleton<DataManager>.Access.CharData[UnityEngine.Random.Range(0, Singleton<DataManager>.Access.CharData.Count)].CharSO;
        }
    }

    public void OnSelection(CharDesignData data)
    {
        // Fills the first empty slot. An empty slot is available as long as there are at least
        // three portraits, because the selection grid locks further picks at three.
        Portraits.FirstOrDefault(p => p.Data == null).RefreshPortrait(data);
    }
    public void OnUnselected(CharDesignData data)
    {
        Portraits.FirstOrDefault(p => p.Data == data).RefreshPortrait();
    }

}
