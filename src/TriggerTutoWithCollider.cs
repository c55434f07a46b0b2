/*
 * Unlocks the tutorial set in TutorielEnter when the player character enters this object's
 * trigger.
 */
using EasyButtons;
using MimeRia.Character;
using UnityEngine;

public class TriggerTutoWithCollider : DataMonoBehavior
{
    public Collider Collider;
    public bool TutorielEnterTrigger = false;
    public IAController.TUTO TutorielEnter;
    private bool gameLoading = true;


    #region Singelton Logic

    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);
        // Entries during the first 3 s after initialization are ignored, and only objects carrying
        // a ControllerChar count. Unlock ignores repeats.
        this.InstructionWithDelay(3f, () => gameLoading = false, false);
    }

    #endregion

    [Button]
    private void OnTriggerEnter(Collider other)
    {
        if (gameLoading) return;
        if (other.GetComponent<ControllerChar>() == null) return;
        IAController.Access.Unlock(TutorielEnter);
    }

}
