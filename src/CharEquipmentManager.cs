/*
 * Attaches and removes equipment models, a temporary vomit effect and arm IK constraints on a
 * Mixamo-rigged character, finding bones by their transform names under this object. Instantiated
 * equipment is tracked in InstanciedModel, and its presence is tested by substring match on the
 * object name. RefreshEquipment rebuilds that list from the character's inventory, while AddModel
 * and RemoveModel change single entries. AddHandConstraint adds one rig per call to a shared
 * RigBuilder and records each rig object in ConstraintsParent for DestroyConstraints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EasyButtons;
using MimeRia.Character;
using UnityEngine;
using UnityEngine.Animations.Rigging;

public class CharEquipmentManager : MonoBehaviour
{
    public List<GameObject> Prefabs;
    [SerializeField]
    private List<GameObject> InstanciedModel = new List<GameObject>();
    private List<GameObject> ConstraintsParent = new List<GameObject>();
    /// <summary>
    /// Instantiated models get a local scale of 1 / ArmatureScale, so with 0.01 they are scaled by
    /// 100 to offset a parent chain scaled by ArmatureScale.
    /// </summary>
    public float ArmatureScale = 1f;

    /// <summary>
    /// Walks every child transform on each access.
    /// </summary>
    public Transform Head => GetComponentsInChildren<Transform>().ToList().Find(s => s.gameObject.name == "mixamorig:Head");

    public void RemoveAllEquipment()
    {
        foreach (var model in InstanciedModel)
            Destroy(model.gameObject);
        InstanciedModel.Clear();
    }
    
    public void ActivateVFXEquipment()
    {
        // Reaches every component named ActivateVFX on this object and its children, such as
        // EquipmentController.ActivateVFX on spawned equipment.
        BroadcastMessage("ActivateVFX");
    }
    
    [Button]
    public void RefreshEquipment(ControllerChar character)
    {
        // The list is emptied before rebuilding, so the Exists check below only prevents
        // duplicates within this refresh.
        RemoveAllEquipment();
        foreach (var item in character.Inventory.Slots.FindAll(slot =>slot.CurrentItem.EnumName != ITEM.NONE).Select(slot => slot.CurrentItem))
        {
            // Each asset's Key is a prefab name and its Value the name of the bone to parent it
            // under. A model whose name already contains the key is skipped, and Unity's "(Clone)"
            // suffix keeps that match working.
            foreach (var permanentAsset in item.PermanentAssets)
                if(!InstanciedModel.Exists(model => model.name.Contains(permanentAsset.Key)))
                    if (item.IsIVA != character.HasEvaSuite.Value)
                    {
                        var equipment = Instantiate(Prefabs.Find(p => p.name == permanentAsset.Key), GetComponentsInChildren<Transform>().First(s => s.gameObject.name == permanentAsset.Value));
                        equipment.transform.localScale = new Vector3(1f / ArmatureScale, 1f / ArmatureScale, 1f / ArmatureScale);
                        InstanciedModel.Add(equipment);
                    }
        }
    }

    public void StartVomit(float time)
    {
        // Parented to the head bone with a fixed local pose, and destroyed by the callback once
        // StartAnim finishes.
        var vomitGO = Instantiate(Prefabs.Find(p => p.name == "VOMIT"), gameObject.GetComponentsInChildren<Transform>().ToList().Find(s => s.gameObject.name == "mixamorig:Head"));
        vomitGO.transform.localPosition = new Vector3(0.057f, -0.188f, 0.507f);
        vomitGO.transform.localRotation = new Quaternion(-0.39314565f, -0.5614815f, 0.44723317f,  0.5745935f);
        vomitGO.transform.localScale =new Vector3(0.051f, 0.19f, 0.051f);
        vomitGO.GetComponent<VomitAnimation>().StartAnim(time, () => Destroy(vomitGO));
    }

    [Button]
    public void AddModel(string name)
    {
        // Substring match, so a model whose name contains the requested name counts as already
        // present and nothing is added.
        if (InstanciedModel.Exists(m => m.name.Contains(name))) return;
        
        string parentTransform;
        switch (name)
        {
            case "SNACK":
                parentTransform = "mixamorig:RightHand";
                break;
            case "MULTITOOL":
                parentTransform = "mixamorig:RightHand";
                break;            
            case "MANUAL_DRILL":
                parentTransform = "mixamorig:RightHandMiddle4";
                break;
            case "PAINKILLER":
                parentTransform = "mixamorig:RightHand";
                break;            
            case "FARM_TOOL":
                parentTransform = "mixamorig:RightHandMiddle4";
                break;
            case "IVA_REPAIR_TOOL":
                parentTransform = "mixamorig:RightHandMiddle4";
                break;
            case "IDDLE_GAME":
                parentTransform = "mixamorig:Spine1";
                break;
            default:
                parentTransform = "";
                break;
        }
        // First throws when no child transform carries the chosen bone name.
        var equipment = Instantiate(Prefabs.Find(p => p.name == name), GetComponentsInChildren<Transform>().First(s => s.gameObject.name == parentTransform));
        
        equipment.transform.localScale = new Vector3(1f / ArmatureScale, 1f / ArmatureScale, 1f / ArmatureScale);
        InstanciedModel.Add(equipment);
    }
    
    public void RemoveModel(string name)
    {
        // Only the first model whose name contains the given text is removed, even if several
        // match.
        if (!InstanciedModel.Exists(m => m.name.Contains(name))) return;
        var go = InstanciedModel.Find(m => m.name.Contains(name));
        InstanciedModel.Remove(go);
        Destroy(go.gameObject);
    }
    
    [Button]
    public void AddHandConstraint(Transform target, bool leftArm = true)
    {
        // Compared with Unity's == null so a missing or destroyed RigBuilder is treated as absent.
        var rigBuilder = gameObject.GetComponent<RigBuilder>();
        if (rigBuilder == null)
            rigBuilder = gameObject.AddComponent<RigBuilder>();
        
        // Each call creates a new rig object under this character, so repeated calls stack rigs
        // and layers.
        var parentRig = new GameObject(leftArm ? "Left arm rig" : "Right arm rig").AddComponent<Rig>();
        parentRig.transform.parent = transform;
        ConstraintsParent.Add(parentRig.gameObject);
       
        var constraint = parentRig.gameObject.AddComponent<TwoBoneIKConstraint>();
        // Reset is called on the new constraint before its bones and target are filled in below.
        constraint.Reset();
        rigBuilder.layers.Add(new RigLayer(parentRig));

        constraint.data.root = GetComponentsInChildren<Transform>().First(s => s.gameObject.name == (leftArm ? "mixamorig:LeftArm" : "mixamorig:RightArm"));
        constraint.data.mid = GetComponentsInChildren<Transform>().First(s => s.gameObject.name == (leftArm? "mixamorig:LeftForeArm" : "mixamorig:RightForeArm"));
        constraint.data.tip = GetComponentsInChildren<Transform>().First(s => s.gameObject.name == (leftArm? "mixamorig:LeftHand" : "mixamorig:RightHand"));

        constraint.data.target = target;

        // Build runs only after root, mid, tip and target are set, so the built rig uses these
        // bones; Rebind then reinitialises the Animator.
        rigBuilder.Build();
        GetComponent<Animator>().Rebind();
    }
    
    [Button]
    public void DestroyConstraints()
    {
        // Unity's Destroy is deferred to the end of the frame, so the components still exist for
        // the rest of this frame.
        if(GetComponent<RigBuilder>() != null)
            Destroy(GetComponent<RigBuilder>());
        foreach (var constraint in ConstraintsParent)
            Destroy(constraint);
    }
}
