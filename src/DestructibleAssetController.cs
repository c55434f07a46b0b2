/*
 * Manages an object that can be broken into physics debris, left to settle and later cleared with
 * an explosive. Split swaps the intact LOD model for the debris. FallActivation then releases the
 * pieces from the top down, while CheckToFreeze waits and merges slowed pieces one by one into a
 * single combined mesh until no Rigidbody is left, and then marks the asset Fusionned. Once it is
 * fused, the character can walk to the nearest reachable piece and run OnExcavation until progress
 * reaches 100. That uses one explosive and hides the debris through TurnOff. Save and
 * Initialization keep track of whether the debris is active and of each piece's local transform.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Serialization;
using UnityEngine.Events;
using MimeRia.Character;
using MimeRia.Engine;
using Random = UnityEngine.Random;

public class DestructibleAssetController : ControllerInteractable
{
    public Transform AssetLod;
    public Transform DestructibleAsset;
    public bool SplitOnstart;
    public CustomFloat ExcavationProgression;
    public GameObject VFXexplosion;
    public Sprite SymbolExcavation;
    public MeshFilter CombinedMesh;
    public CustomBool Fusionned;
    public string loc_equipement;
    public bool IsIntact => AssetLod.gameObject.activeInHierarchy;

    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);
        Singleton<SistemicManager>.Access.RegisterDestructibleAsset(this);
        if (newGame)
        {
            AssetLod.gameObject.SetActive(true);
            DestructibleAsset.gameObject.SetActive(false);
            Fusionned.Value = false;
        }
        else if (this.LoadProperty<bool>("Destroyed"))
        {
            // When the debris was active at save time, the pieces are re-initialised and their
            // transforms restored before Split. Split restarts the fall only if the debris had not
            // fused yet; otherwise it freezes with no delay.
            foreach (DestructiblePiece slot in GetComponentsInChildren<DestructiblePiece>())
                slot.Initialization(newGame, dataManager);
            var load = this.LoadProperty<List<List<float>>>("DestructibleAssets");
            // Pieces are matched to saved entries by child order, so the hierarchy must match the
            // one Save saw; entries 0 to 2 are local position and 3 to 5 are local Euler angles.
            var loadValues = DestructibleAsset.GetComponentsInChildren<Transform>().Where(t => t != DestructibleAsset.transform).ToList();
            for (int i = 0; i < load.Count; i++)
            {
                loadValues[i].localPosition = new Vector3(load[i][0], load[i][1], load[i][2]);
                loadValues[i].localEulerAngles = new Vector3(load[i][3], load[i][4], load[i][5]);
            }

            Split(!Fusionned.Value);
        }
        else if (!Fusionned.Value)
        {
            AssetLod.gameObject.SetActive(true);
            DestructibleAsset.gameObject.SetActive(false);
        }
        else
        {
            // Fused but with the debris inactive is the state TurnOff leaves after excavation, so
            // both models stay hidden and pathfinding is refreshed over a radius of 150.
            AssetLod.gameObject.SetActive(false);
            DestructibleAsset.gameObject.SetActive(false);
            Singleton<PathfindingManager>.Access.RefreshTerrain(transform.position, 150);
        }

        this.InstructionWithDelay(3, () => { GetComponent<HighLightInteractable>().AccessRenderers().Clear(); });
    }

    public override void Save(DataManager dataManager)
    {
        base.Save(dataManager);
        // Destroyed records whether the debris object is active, so after TurnOff hides it this
        // saves false.
        this.SaveProperty(DestructibleAsset.gameObject.activeInHierarchy, "Destroyed");
        this.SaveProperty(DestructibleAsset.GetComponentsInChildren<Transform>().Where(t => t != DestructibleAsset.transform).Select(t => t.TransformToFloatArray().ToList()).ToList(), "DestructibleAssets");
    }

    public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
    {
        List<ActionButton> list = new List<ActionButton>();
        // A raycast that hits nothing leaves hit.point at Vector3.zero, and the button code below
        // takes that as no hit and keeps the default position.
        Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out var hit, 3000f);
        // Excavation is offered only once the debris has settled and fused, and the button is
        // enabled only while the character carries at least one explosive.
        if (Fusionned.Value)
            list.Add(new ActionButton(character,this, "EXCAVATION", delegate { return character.Inventory.NumberItem(ITEM.EXPLOSIVE) > 0; }, null, SetStateByIndex(character, 0), SKILL.NONE, IconeManager.Icone(ICON.ICON_ACTION_INSTALL))
                .Do(b =>
                {
                    if (hit.point != Vector3.zero)
                        b.overridePosition = () => hit.point;
                })
                .Do(button =>
                {
                    button.SpecificInfobullConstructor = () =>
                    {
                        if (character.Inventory.NumberItem(ITEM.EXPLOSIVE) <= 0)
                        {
                            loc_equipement = ItemManager.ItemName(ITEM.EXPLOSIVE);
                            Singleton<InfoBulleV2>.Access.DrawOnlyPrerequisite(new List<string> { LocalizationManager.Translate("PREREQUISITE", "HAVE_ITEM", this), });
                        }
                    };
                }));
        return list;
    }

    public int PieceMass = 1000;

    public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
    {
        switch (index)
        {
            case 0:
                // Each trigger collider that CheckToFreeze added is a candidate spot. A spot is
                // snapped to the NavMesh within 5 units and kept only if the agent gets a path
                // with at least one corner.
                ViewInteractableTriggerCollider[] posToGo = GetComponentsInChildren<ViewInteractableTriggerCollider>(true);
                List<NavMeshPath> path = new List<NavMeshPath>();
                foreach (ViewInteractableTriggerCollider go in posToGo)
                {
                    if (NavMesh.SamplePosition(go.transform.position, out NavMeshHit hit, 5f, -1))
                    {
                        var p = new NavMeshPath();
                        if (character.CharAgent.isActiveAndEnabled)
                        {
                            character.CharAgent.CalculatePath(hit.position, p);
                            if (p.corners.Length > 0)
                                path.Add(p);
                        }
                    }
                }
                if (path.Count == 0)
                    return new List<CharAction>();
                //Get the closest path
                NavMeshPath pathToApply = path.Aggregate((d1, d2) => Vector3.Distance(character.transform.position, d1.corners.Last()) < Vector3.Distance(character.transform.position, d2.corners.Last()) ? d1 : d2);
                // The character first moves to within 3 units of that end point, then runs
                // OnExcavation until progress equals 100, and the progress value drives the gauge.
                return new List<CharAction>
                {
                    character.MoveToSomeWhere(character, pathToApply.corners.Last(), 3f),
                    new CharAction(character, this, null, null, () => { OnExcavation(character); }, () => (ExcavationProgression.Value == 100), null, null, "",
                        true, IconeManager.Icone(ICON.ICON_ACTION_INSTALL), () => ExcavationProgression.Value, true, action: ACTION.CLEAR)
                };
            default:
                return new List<CharAction>();
        }
    }

    void OnExcavation(ControllerChar character)
    {
        // Each second progress grows by CharTaskSpeed × 100 divided by the clear length: with
        // speed 1 and a length of 20 it gains 5 per second and finishes in 20 seconds.
        ExcavationProgression.Value += character.CharTaskSpeed * 100f * Time.deltaTime / EquilibrageManager.Value<float>(BalancingKey.ACTION_ROCK_CLEAR_LENGTH);
        if (ExcavationProgression.Value >= 100)
        {
            // Clamped to exactly 100 so the action's end test, which checks for equality,
            // succeeds.
            ExcavationProgression.Value = 100;
            character.Inventory.AddItem(ITEM.EXPLOSIVE, -1);
            TurnOff(true);
            Singleton<PathfindingManager>.Access.RefreshTerrain(transform.position, 150);
        }
    }

    [EasyButtons.Button]
    public void TurnOff(bool withExplosion)
    {
        if (withExplosion)
            VFXexplosion.SetActive(true);
        // The debris is hidden after a delay of 0.5, once the explosion effect is active.
        this.InstructionWithDelay(0.5f, () => { DestructibleAsset.gameObject.SetActive(false); }, properties: false);
    }

    IEnumerator FallActivation()
    {
        // Each pass looks up the pieces again, releases the highest piece that is still kinematic
        // with a random push scaled by its mass × 100, and then waits 0.1 to 0.5 seconds.
        while (DestructibleAsset.GetComponentsInChildren<Rigidbody>().Any(r => r.isKinematic))
        {
            var rb = DestructibleAsset.GetComponentsInChildren<Rigidbody>().Where(r => r.isKinematic).Aggregate((r1, r2) => r1.transform.position.y > r2.transform.position.y ? r1 : r2);

            rb.isKinematic = false;
            rb.AddForce(new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1.0f)) * rb.mass * 100f);
            yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
        }
    }

    IEnumerator CheckToFreeze(float seconds = 10f)
    {
        yield return new WaitForSeconds(seconds);
        while (DestructibleAsset.GetComponentsInChildren<Rigidbody>().ToList().Count() > 0)
        {
            // The predicate sets the flag as well as testing it: each body slower than 0.03 is
            // made kinematic and collected, and faster ones are made non-kinematic.
            var rbk = DestructibleAsset.GetComponentsInChildren<Rigidbody>().ToList().FindAll(r => r.isKinematic = r.velocity.magnitude < 0.03f);
            // Only the first slow piece is merged in each pass; if none is slow, mesh is null and
            // the loop just waits.
            var mesh = rbk.Select(r => r.GetComponent<MeshFilter>()).FirstOrDefault();
            if (mesh != null)
                FreezePartWithParent(new List<MeshFilter> { mesh });
            yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
        }

        // After the last merge the asset counts as fused. Pathfinding is refreshed, the explosion
        // effect moves to the combined mesh's centre, and every piece gets a trigger collider that
        // serves as an excavation spot.
        Fusionned.Value = true;
        Singleton<PathfindingManager>.Access.RefreshTerrain(transform.position, 150);
        VFXexplosion.transform.position = DestructibleAsset.GetComponent<MeshRenderer>().bounds.center;
        GetComponent<HighLightInteractable>().enabled = true;
        DestructibleAsset.GetComponentsInChildren<Transform>().Where(t => t != DestructibleAsset.transform).ToList().ForEach(t => t.gameObject.AddComponent<ViewInteractableTriggerCollider>());
        var highLight = GetComponent<HighLightInteractable>();
        highLight.SetRenderers(new List<Renderer>{ DestructibleAsset.GetComponent<Renderer>() });
    }

    [EasyButtons.Button]
    public void Split(bool activateFall = true)
    {
        AssetLod.gameObject.SetActive(false);
        DestructibleAsset.gameObject.SetActive(true);
        // A loaded asset that had already settled passes false, so freezing starts at once and no
        // piece is released.
        StartCoroutine(CheckToFreeze(activateFall ? 10f : 0f));
        if (activateFall)
        {
            StartCoroutine(FallActivation());
        }

        CombinedMesh.mesh = new Mesh();
    }

    private void FreezePartWithParent(List<MeshFilter> meshFilters)
    {
        // Removing DestructiblePiece stops its per-frame velocity clamp on the merged part.
        Destroy(meshFilters[0].GetComponent<DestructiblePiece>());
        var combinedMesh = DestructibleAsset.GetComponent<MeshFilter>();

        // The existing combined mesh is merged back in so that parts merged earlier are kept.
        if (combinedMesh.mesh != null)
            meshFilters.Add(combinedMesh);

        var combine = new List<CombineInstance>();
        foreach (var filter in meshFilters)
        {
            var comb = new CombineInstance();
            comb.mesh = filter.sharedMesh;

            var t = filter.transform;
            // Local position, rotation and scale place each mesh relative to its own parent
            // transform.
            comb.transform = Matrix4x4.TRS(t.localPosition, t.localRotation, t.localScale);
            filter.gameObject.GetComponent<MeshRenderer>().enabled = false;
            // Removing the Rigidbody is what lets the loop in CheckToFreeze end; Destroy takes
            // effect at the end of the frame.
            Destroy(filter.gameObject.GetComponent<Rigidbody>());

            combine.Add(comb);
        }

        combine.ToList().RemoveAll(elem => elem.mesh == null);

        combinedMesh.mesh = new Mesh();
        combinedMesh.mesh.CombineMeshes(combine.ToArray(), true);

        combinedMesh.GetComponent<MeshRenderer>().enabled = true;
    }
}
