/*
 * Controls one post of a zipline pair through placement, installation, riding and removal. A post
 * spawned by TyrolienneManager.NewZipline runs Init, and Update then moves it with the mouse in
 * PLACING_FIRST_POST. A valid left click calls ContinueZipline, and the new partner follows the
 * mouse in PLACING_SECOND_POST until a second valid click sets PENDING. InstallZipLine swaps both
 * ghost posts for fresh ones that stay in the default INSTALLED state, where AvailableButton
 * offers removal or a ride through Escalader. A right click or a change of selected character
 * destroys both posts.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MimeRia.Character;
using MimeRia.Engine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.VFX;

public class TyrolienneController : ControllerInteractable
{
    /// <summary>
    /// These scale the emissive placement colours; for example, red becomes Color.red times 128.
    /// </summary>
    public float greenMultiplier = 50;
    public float whiteMultiplier = 50;
    public float redMultiplier = 128;
    public Sprite icon;
    public LocalizedString actionTooltip;
    /// <summary>
    /// SetData adds one entry to UIPos and entrances for each post that runs it, so after both
    /// posts run it each list holds both positions.
    /// </summary>
    public List<Transform> UIPos = new List<Transform>();
    public List<Transform> entrances = new List<Transform>();
    /// <summary>
    /// This is the partner post; Connect and SetData keep the link two-way.
    /// </summary>
    public TyrolienneController otherPost;
    public Transform head;
    public Transform cable;
    public Material EmissiveMaterial;
    /// <summary>
    /// Left unset, this is INSTALLED, the first enum value; only Init moves a post into placement.
    /// </summary>
    State state;
    public LayerMask mask;
    bool _canPlaceFirst;
    bool _canPlaceSecond;
    public string CharName;
    bool _escaladeON;
    /// <summary>
    /// The hook point that Escalader moves along the cable.
    /// </summary>
    Vector3 acroch_pos;
    public VisualEffect sparkle;
    /// <summary>
    /// Read from balancing data on every access; PlaceOther uses it as the maximum distance between
    /// the two posts.
    /// </summary>
    public float maxRadius => EquilibrageManager.Value<float>(BalancingKey.ACTION_CHARACTER_INSTALL_ZIPLINE_POWER);

    /// <summary>
    /// Starts placement. It subscribes to clicks and selection changes (DisableInput undoes this),
    /// hides this post's interaction trigger, applies the phantom look and shows a tooltip whose
    /// text is re-read through GetText.
    /// </summary>
    public void Init()
    {
        _uiPosition = head;

        state = State.PLACING_FIRST_POST;
        GetComponentInChildren<ViewInteractableTriggerCollider>().enabled = false;
        Singleton<InputManager>.Access.OnLeftClick += OnLeftClick;
        Singleton<InputManager>.Access.OnRightClick += OnRightClick;
        Singleton<CharacterManager>.Access.OnNewCharacterSelection += OnCharacterChange;
        
        DoGost(true);

        var bubble = InfoBulleV2.Access;
        
        bubble.ClearInfobulle();
        bubble.referenceObject = this.transform;
        bubble.AddNewLine(Color.white, false, false, true, true, false);
        bubble.AddCstShortText(() => GetText(), InfoBulleV2.FontType.TitiliumRegular, () => Color.green, upercase: false, italic: false, fontSize: 22);

        bubble.ToggleBubble(true);

    }
    /// <summary>
    /// Gives the first-post key only while the first post is being placed; every other state gives
    /// the last-post key.
    /// </summary>
    string GetText() => (state != State.PLACING_FIRST_POST) ? LocalizationManager.SmartTranslate("Action", "ZIPLINE_PLACE_LAST", this) : LocalizationManager.SmartTranslate("Action", "ZIPLINE_PLACE_FIRST", this);

    /// <summary>
    /// Links both posts. OnLeftClick has already set PLACING_SECOND_POST, so DoGost puts the
    /// phantom material on the new partner.
    /// </summary>
    public void Connect(TyrolienneController other)
    {
        otherPost = other;
        other.otherPost = this;

        // This stops the partner from being interacted with while it is being placed.
        other.GetComponentInChildren<ViewInteractableTriggerCollider>().enabled = false;

        DoGost(true);
    }
    /// <summary>
    /// Adds this post's Entrance and UI position to both posts' lists and points the partner back
    /// here; otherPost must already be set.
    /// </summary>
    public void SetData()
    {
        otherPost.entrances.Add(Entrance);
        entrances.Add(Entrance);
        otherPost.UIPos.Add(_uiPosition);
        UIPos.Add(_uiPosition);
        otherPost.otherPost = this;
    }

    /// <summary>
    /// Aims both heads at each other's cable point, then makes each head's former up axis its
    /// forward. The cable is stretched along z: posts 10 units apart with a partner scale of 1 give
    /// a z scale of 50.
    /// </summary>
    public void SetCable()
    {
        if (otherPost)
        {
            head.LookAt(otherPost.cable);
            otherPost.head.LookAt(cable);
            head.forward = head.up;
            otherPost.head.forward = otherPost.head.up;
            cable.transform.localScale = new Vector3(1, 1, Vector3.Distance(otherPost.transform.position, transform.position) * 5 / otherPost.transform.localScale.x);
            cable.LookAt(otherPost.cable);
        }
    }

    /// <summary>
    /// DoGost(false) replaces both posts, so this instance and its partner are destroyed.
    /// </summary>
    public void InstallZipLine()
    {
        DoGost(false);
    }

    /// <summary>
    /// Destroys the partner first and then this post; the manager skips a missing partner.
    /// </summary>
    public void RemoveZipLine()
    {
        Singleton<TyrolienneManager>.Access.RemoveZipLine(otherPost);
        Singleton<TyrolienneManager>.Access.RemoveZipLine(this);
    }

    /// <summary>
    /// Buttons appear only on installed posts (state 0) and only when the character is on terrain.
    /// Button 0 removes the zipline and is enabled only if the inventory can take one ZIPLINE item;
    /// button 1 rides it. UiTransform becomes the UI anchor nearest the character, and Aggregate
    /// throws if UIPos is empty.
    /// </summary>
    public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
    {
        List<ActionButton> actions = new List<ActionButton>();

        if (character.CharOnTerrain && state == 0)
        {
            CharName = character.CharacterStats.Name;
            UiTransform = FindClosestPosFromAnother(UIPos, character.transform.position);
            actions.Add(new ActionButton(
                Singleton<LocalizationManager>.Access.GetLocalizedText("Action", "ZIPLINE_REMOVE"),
                character,
                actionTarget,
                () => character.Inventory.CanAddItems(ITEM.ZIPLINE, 1),
                null,
                SetStateByIndex(character, 0, true, false, -1, false, true)
            ));
            actions.Add(new ActionButton(
                Singleton<LocalizationManager>.Access.GetLocalizedText("Action", "ZIPLINE_TAKE"),
                character,
                actionTarget,
                () => true,
                null,
                SetStateByIndex(character, 1, true, false, -1, false, true)
            ));
        }
        return actions;
    }

    public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
    {

        // Case 0 walks the character up, aligns it, then gives the item back to the inventory and
        // destroys both posts.
        switch (index)
        {
            case 0:
               

                var actions = new List<CharAction>()
                {
                    MoveToThisInteractable(character, 1),
                    AlignToThisInteractable(character, 0.5f),
                    TriggerAction(character, 3, () => { character.Inventory.AddItem(ITEM.ZIPLINE, 1); RemoveZipLine(); } , icon, SKILL.NONE)
                };

                return actions;


            case 1:
                // Picks the reachable entrance nearest the character from the entrances of both
                // posts.
                var closest = character.AnimController.GetClosestValidDestination(entrances.Select(e => e.position).ToList());



                List<CharAction> a = new List<CharAction>();

                a.Add(character
                    .MoveToSomeWhere(character, closest)
                    .AddGostPoints(new List<Vector3>() { head.position, otherPost.head.position })
                );
               
                a.Add(
                    character.RotateTowardSomething(character, otherPost.transform.position, length: 0.5f)
                );
                a.Add(
                    CoroutineAction(character, () => _escaladeON, ACTION.NONE)
                    .Do((MimeRia.Character.CharAction a) =>
                        a.EnterTrigger += () =>
                            {
                                // The post whose position equals the chosen entrance point runs
                                // the ride, so the slide starts from that end. Find returns null
                                // if neither post matches.
                                var z = new List<TyrolienneController>
                                {
                                    this,
                                    otherPost
                                };

                                StartCoroutine(
                                    z.Find(d => d.transform.position == closest).Escalader(character)
                                    );
                            }
                    )
                );

                return a;
            default:
                return new List<CharAction>();
        }
    }

    /// <summary>
    /// Runs the placement step for the current state each frame; INSTALLED and PENDING do nothing
    /// here.
    /// </summary>
    void Update()
    {
        if (state == State.PLACING_FIRST_POST)
        {
            PlaceSelf();
        }
        if (state == State.PLACING_SECOND_POST)
        {
            PlaceOther();
        }
        if (state == State.CANCELED)
        {
            RemoveZipLine();
        }
    }

    enum State
    {
        INSTALLED,
        PLACING_FIRST_POST,
        PLACING_SECOND_POST,
        PENDING,
        CANCELED
    }

    /// <summary>
    /// Returns the transform nearest characterPos; on a tie the later element wins, because the
    /// comparison is strict.
    /// </summary>
    Transform FindClosestPosFromAnother(List<Transform> allPos, Vector3 characterPos) => allPos.Aggregate((p1, p2) => Vector3.Distance(p1.position, characterPos) < Vector3.Distance(p2.position, characterPos) ? p1 : p2);

    /// <summary>
    /// Replaces every material slot with the shared EmissiveMaterial and keeps the slot count.
    /// </summary>
    void AssignPhantomMaterial(Transform transform) =>
     transform.GetComponentsInChildren<Renderer>().ToList().ForEach(r => r.sharedMaterials = Enumerable.Repeat(EmissiveMaterial, r.materials.Length).ToArray());

    /// <summary>
    /// Sets _EmissiveColor on Renderer.materials, which are per-renderer copies. Once the first
    /// post is placed it also colours the partner, so otherPost must then be set.
    /// </summary>
    void Changecolor(Color color)
    {
        Enumerable.Concat(GetComponentsInChildren<Renderer>().SelectMany(r => r.materials), (state == State.PLACING_FIRST_POST) ? (new List<Material>()) : otherPost.GetComponentsInChildren<Renderer>().SelectMany(r => r.materials)
            ).ToList().ForEach(m => m.SetColor("_EmissiveColor", color));
    }

    /// <summary>
    /// Any new selection cancels placement the same way a right click does.
    /// </summary>
    void OnCharacterChange(ControllerChar pioneer, bool ok)
    {
        DisableInput();
        Singleton<TyrolienneManager>.Access.RemoveZipLine(otherPost);
        Singleton<TyrolienneManager>.Access.RemoveZipLine(this);
        Singleton<ClickRaycastManager>.Access.Disable = false;

        Singleton<InfoBulleV2>.Access.ToggleBubble(false);
    }

    /// <summary>
    /// The second-post branch is tested first. If the first-post branch came first, its state
    /// change would let the same click pass straight into the second-post branch.
    /// </summary>
    void OnLeftClick(RaycastHit ray, bool mouseOnUI)
    {
        if (state == State.PLACING_SECOND_POST)
        {
            if (!_canPlaceSecond) return;

            state = State.PENDING;
            var character = Singleton<CharacterManager>.Access.GetSelectedCharacter();
            character.SetStateByIndex(character, 17).Invoke();
            DisableInput();

            Singleton<ClickRaycastManager>.Access.Disable = false;

            Singleton<InfoBulleV2>.Access.ToggleBubble(false);

            // With the state now PENDING, DoGost tints both posts white.
            DoGost(true);

        }

        if (state == State.PLACING_FIRST_POST)
        {
            if (!_canPlaceFirst) return;

            state = State.PLACING_SECOND_POST;
            // Spawns the second post at this post's position and links it through Connect.
            Singleton<TyrolienneManager>.Access.ContinueZipline(this);
            Singleton<ClickRaycastManager>.Access.Disable = false;
        }
    }
    /// <summary>
    /// Only Init subscribes these handlers and DisableInput removes them, so this runs only during
    /// placement. It cancels by destroying both posts, re-enabling click raycasts and hiding the
    /// tooltip.
    /// </summary>
    void OnRightClick(RaycastHit ray, bool mouseOnUI)
    {
        DisableInput();
        Singleton<TyrolienneManager>.Access.RemoveZipLine(otherPost);
        Singleton<TyrolienneManager>.Access.RemoveZipLine(this);
        Singleton<ClickRaycastManager>.Access.Disable = false;
        Singleton<InfoBulleV2>.Access.ToggleBubble(false);
    }

    /// <summary>
    /// This runs before the posts are destroyed, so InputManager and CharacterManager keep no
    /// handlers of a destroyed post.
    /// </summary>
    void DisableInput()
    {
        Singleton<InputManager>.Access.OnLeftClick -= OnLeftClick;
        Singleton<InputManager>.Access.OnRightClick -= OnRightClick;
        Singleton<CharacterManager>.Access.OnNewCharacterSelection -= OnCharacterChange;
    }

    /// <summary>
    /// Each frame starts red and invalid. The post turns green only if the cursor ray hits mask
    /// within 500 units, the hit lies within 1 unit of the NavMesh, and the selected character has
    /// a valid path there. The post follows the hit even when it stays invalid.
    /// </summary>
    void PlaceSelf()
    {
        Changecolor(Color.red * redMultiplier);
        _canPlaceFirst = false;

        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, 500, mask) && UnityEngine.AI.NavMesh.SamplePosition(hit.point, out var myNavHit, 1f, UnityEngine.AI.NavMesh.AllAreas))
        {
            transform.position = hit.point;
            if (Singleton<CharacterManager>.Access.GetSelectedCharacter().AnimController.CheckPathValid(hit.point)) 
            {
                Changecolor(Color.green * greenMultiplier);
                _canPlaceFirst = true;
               
            }
        }
    }

    /// <summary>
    /// Moves the partner to the cursor hit and accepts it only if three checks pass. The hit must
    /// lie near the NavMesh, a 0.5-radius sphere cast from this head toward the partner's head must
    /// first meet an object named Zipline, and the posts must be within maxRadius. With a maxRadius
    /// of 20, a hit 25 units away stays red.
    /// </summary>
    void PlaceOther()
    {
        _canPlaceSecond = false;

        if (otherPost != null)
        {
            SetCable();
            Changecolor(Color.red * redMultiplier);

            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, 500, mask))
            {
                otherPost.transform.position = hit.point;
                Physics.SphereCast(head.position, 0.5f, otherPost.head.position - head.position, out RaycastHit r, Vector3.Distance(head.position, otherPost.head.position));

                if (UnityEngine.AI.NavMesh.SamplePosition(hit.point, out var myNavHit, 1f, UnityEngine.AI.NavMesh.AllAreas) && (r.collider) && r.collider.gameObject.name == "Zipline" && Vector3.Distance(transform.position, hit.point) <= maxRadius)
                {
                    Changecolor(Color.green * greenMultiplier);
                    _canPlaceSecond = true;
                }
            }
        }
    }

    /// <summary>
    /// This is the ride coroutine. It hides the selection circle, disables the NavMeshAgent so the
    /// agent does not move the character during the manual moves, snaps the character to this post,
    /// and waits until start_swing reaches 98% before sliding.
    /// </summary>
    IEnumerator Escalader(ControllerChar _character)
    {
        _character.SelectionCircle.EnableCircle(false);
        _escaladeON = true;
        Vector3 startPos = transform.position;

        _character.CharAgent.enabled = false;
        _character.transform.position = startPos;

        _character.AnimController.CrossFadeOnAnimation("start_swing", 0.3f);

        while (_character.AnimController.InTransition || !_character.AnimController.CheckAnimatorState("start_swing") || _character.AnimController.GetCurrentAnimatorState().normalizedTime < 0.98)
        {
            yield return null;
        }
        _character.AnimController.SetActiveLayer(10, 1);

        acroch_pos = cable.position;
        var effect = Instantiate(sparkle, Singleton<DrawingPathManager>.Access.transform).GetComponent<VisualEffect>();
        effect.transform.position = acroch_pos;
        while (Vector3.Distance(acroch_pos, otherPost.cable.position) > 0.5f)
        {
            // A Lerp factor of deltaTime covers that fraction of the remaining gap each frame,
            // about 1.7% at 60 fps, so the hook slows near the end and stops within 0.5 units.
            acroch_pos = Vector3.Lerp(acroch_pos, otherPost.cable.position, 1 * Time.deltaTime);
            // The character hangs 2.2 units under the hook and faces along the cable, with the
            // sparkle one unit ahead.
            _character.transform.position = acroch_pos + new Vector3(0, -2.2f, 0);
            _character.transform.forward = otherPost.cable.position - cable.position;
            effect.transform.position = acroch_pos + (otherPost.cable.position - cable.position).normalized;
            yield return null;
        }
        // Restores the layer weight, the agent and the idle animation so the character can walk
        // again.
        _character.AnimController.SetActiveLayer(10, 0);
        Destroy(effect);


        _character.CharAgent.enabled = true;
        _escaladeON = false;
        _character.AnimController.CrossFadeOnAnimation("Idle", 0.3f);
        _character.SelectionCircle.EnableCircle(true);
    }
    /// <summary>
    /// In ghost mode the state picks the target: this post while the first is placed, the partner
    /// while the second is placed, and a white tint on both when pending.
    /// </summary>
    void DoGost(bool isGost)
    {
        if (isGost)
        {
            if (state == State.PLACING_FIRST_POST)
            {
                AssignPhantomMaterial(transform);
            }
            if (state == State.PLACING_SECOND_POST)
            {
                AssignPhantomMaterial(otherPost.transform);
            }
            if (state == State.PENDING)
            {
                Changecolor(Color.white * whiteMultiplier);
            }
        }
        else
        {
            AssignNormalMaterial();
        }
    }

    /// <summary>
    /// Installs by swapping both ghost posts for fresh prefab instances. These skip Init and so
    /// stay INSTALLED with normal materials, while the old pair, including this instance, is
    /// destroyed. Both replacements run SetData, so each ends up with both entrances. Only newZip's
    /// cable stays visible, so one cable spans the pair.
    /// </summary>
    void AssignNormalMaterial()
    {
        var newZip = Singleton<TyrolienneManager>.Access.ReplaceZipline(otherPost);
        var newZip2 = Singleton<TyrolienneManager>.Access.ReplaceZipline(this);
        Singleton<TyrolienneManager>.Access.RemoveZipLine(otherPost);
        Singleton<TyrolienneManager>.Access.RemoveZipLine(this);
        newZip2.otherPost = newZip;
        newZip2.SetData();
        newZip.otherPost = newZip2;
        newZip.SetData();
        newZip.SetCable();

        newZip2.cable.gameObject.SetActive(false);

    }
}
