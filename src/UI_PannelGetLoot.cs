/*
 * Lists the resources a loot object holds, each amount shown with a plus sign, and prepares a
 * collect action that TriggerClick runs.
 */
using UnityEngine;
using EasyButtons;
using TMPro;
using MimeRia.Engine;
using UnityEngine.Events;
using MimeRia.Loot;
using MimeRia.Character;

public class UI_PannelGetLoot : MonoBehaviour
{
    public GameObject RessourcePrefab;
    public Transform RessourceMaster;
    public UnityAction OnClick;
    public void TriggerClick()
    {
        // Initialize must run first; until then OnClick is null and invoking it throws.
        OnClick();
    }
    public void Initialize(ControllerLoot loot, ControllerChar character)
    {
        foreach (var r in loot.Ressources)
        {
            // Each key is turned into its resource record so NewRessource can look up the symbol
            // and name.
            NewRessource(RessourceManager.Access.RessourceByType(r.Key), r.Value);
        }

        OnClick = () =>
        {
            // Switches the loot to state index 1 for the given character, runs that state at once,
            // then closes the panel.
            loot.SetStateByIndex(character, 1, false, false, 1, true).Invoke();
            PannelManager.Access.CloseCurrentPannel();
        };

    }

    public void ClosePanel()
    {
        PannelManager.Access.CloseCurrentPannel();
    }

    public void NewRessource(Ressource ressource, float amount)
    {
        UI_LootRessourceController test = Instantiate(RessourcePrefab, RessourceMaster).GetComponent<UI_LootRessourceController>();

        test.Initialize(RessourceManager.Access.RessourceSymbol(ressource.Type), RessourceManager.Access.RessourceName(ressource.Type), amount, "+");
    }
}
