/*
 * Turns a sulfur lake between solid, liquid and gas as the heat around it changes. State is a
 * float in which 0, 1 and 2 are the three phases. Each Animation method tweens State over 10
 * seconds through SetState, which moves the mesh and drives its shader. The solid phase makes the
 * lake walkable for pathfinding, while the other two turn its collider into a trigger. Refresh
 * samples the heat map, picks the phase from two balancing thresholds, and starts no new change
 * while one is still playing. The trigger handlers give characters inside the lake a buff.
 */
using UnityEngine;
using EasyButtons;
using DG.Tweening;
using System.Linq;
using MimeRia;
using MimeRia.Character;

public class SulfureLacController : SistemicElement
{
    public GameObject SulfureGO;
    MeshRenderer SulfureMesh;
    HeatManager _heatMapManager;
    public float SolidTemp => EquilibrageManager.Value<float>(BalancingKey.SYSTEMIC_SULFURE_TEMP_SOLID);
    public float GazTemp => EquilibrageManager.Value<float>(BalancingKey.SYSTEMIC_SULFURE_TEMP_GAZEU);
    Tweener ChangeState;
    public CustomFloat State;
    Collider refCollider;

    /// <summary>
    /// froid donc solid
    /// </summary>
    [Button]
    public void AnimationToSolid(bool refreshPath = true)
    {
        // Tweens from the current State to 0 over 10 seconds. Turning AutoKill off keeps the
        // finished tween in ChangeState for Refresh to query. The walkable switch happens when the
        // tween starts, not when it ends.
        ChangeState = DOTween.To(() => State.Value, (v) => SetState(v), 0, 10).OnStart(() =>
        {
            if (refreshPath)
            {
                ActivePathFindingOnLava(true);
            }
        }).SetAutoKill(false).Play();

    }

    /// <summary>
    /// liquid
    /// </summary>
    [Button]
    public void AnimationToLiquid(bool refreshPath = true)
    {
        // Liquid and gas both take the lake out of the walkable terrain at the start of their
        // tween.
        ChangeState = DOTween.To(() => State.Value, (v) => SetState(v), 1, 10).OnStart(() =>
        {
            if (refreshPath)
            {
                ActivePathFindingOnLava(false);
            }
        }).SetAutoKill(false).Play();

    }
    /// <summary>
    /// chaud donc gaz
    /// </summary>
    [Button]
    public void AnimationToGaz(bool refreshPath = true)
    {
        ChangeState = DOTween.To(() => State.Value, (v) => SetState(v), 2, 10).OnStart(() =>
        {
            if (refreshPath)
            {
                ActivePathFindingOnLava(false);
            }
        }).SetAutoKill(false).Play();
    }

    public override void Initialization(bool newGame, DataManager dataManager)
    {
        // The collider and heat manager are fetched before the base initialization, which
        // registers the element with SistemicManager.
        refCollider = SulfureGO.GetComponent<Collider>();
        _heatMapManager = Singleton<HeatManager>.Access;
        base.Initialization(newGame, dataManager);
        SulfureMesh = SulfureGO.GetComponent<MeshRenderer>();
        // The stored State is applied at once, then the lake animates to the whole phase of its
        // band: 0.6 goes to 0, 1.4 to 1, and 2 or above to 2.
        SetState(State.Value);
        if (State.Value < 1)
        {
            AnimationToSolid();
        }
        else if (State.Value < 2)
        {
            AnimationToLiquid();
        }
        else
        {
            AnimationToGaz();
        }

        MeshCollider mc = SulfureGO.GetComponentInChildren<MeshCollider>();
        // Rebuilds pathfinding over a radius of 1.3 times the larger horizontal extent of the mesh
        // collider; a 20 by 10 collider gives 26.
        Singleton<PathfindingManager>.Access.RefreshTerrain(transform.position, Mathf.Max(mc.bounds.size.x, mc.bounds.size.z) * 1.3f);





    }

    public override void Refresh(float tickTime)
    {
        // A transition in progress is left to finish before the phase is judged again.
        if (ChangeState != null && ChangeState.IsPlaying())
        {
            return;
        }

        float lastTemp = LacTemperature();
        // Example: with SolidTemp 20 and GazTemp 80, a lake at 50 goes liquid, one at 19 goes
        // solid and one at 80 goes gas.
        if (lastTemp < SolidTemp)
        {
            if (State.Value != 0)
            {
                AnimationToSolid();
            }
        }
        else if (lastTemp < GazTemp)
        {
            if (State.Value != 1)
            {
                AnimationToLiquid();
            }
        }
        else
        {
            if (State.Value != 2)
            {
                AnimationToGaz();
            }
        }
    }

    public override void OnSeism(float magnitude, float globalMagnitude)
    {

    }

    float LacTemperature()
    {
        // Takes the hottest of five heat-map samples: the centre, plus one full collider width or
        // depth away on each horizontal side. The global temperature is then added.
        return Mathf.Max(new float[]{
            _heatMapManager.GetHeat(transform.position),
            _heatMapManager.GetHeat(transform.position+new Vector3(refCollider.bounds.size.x,0,0)),
            _heatMapManager.GetHeat(transform.position+new Vector3(-refCollider.bounds.size.x,0,0)),
            _heatMapManager.GetHeat(transform.position+new Vector3(0,0, refCollider.bounds.size.z)),
            _heatMapManager.GetHeat(transform.position+new Vector3(0,0, -refCollider.bounds.size.z))
        }) + Singleton<HeatManager>.Access.GlobalTemperature;
    }


    private void SetState(float value)
    {
        // Below 0.5 the _rive float heads to 0, otherwise to 15. This runs on every step of the
        // state tween, and each call starts its own 10-second tween.
        SulfureMesh.material.DOFloat(Mathf.RoundToInt(value) == 0 ? 0 : 15, "_rive", 10).Play();
        // Mathf.Lerp clamps its factor, so any state up to 1 keeps the lake at height 0, while 1.5
        // sinks it to -5 and 2 sinks it to -10.
        SulfureGO.transform.localPosition = new Vector3(SulfureGO.transform.localPosition.x, Mathf.Lerp(0, -10, value - 1), SulfureGO.transform.localPosition.z);
        // The mesh is hidden once it sits at -8 or lower, which is state 1.8 and above.
        SulfureMesh.enabled = SulfureGO.transform.localPosition.y > -8;
        State.Value = value;
    }

    void ActivePathFindingOnLava(bool value)
    {
        MeshCollider mc = SulfureGO.GetComponentInChildren<MeshCollider>();
        // Walkable means a solid, non-convex collider on a walkable layer; otherwise the collider
        // becomes a convex trigger, as Unity allows triggers only on convex mesh colliders.
        mc.convex = !value;
        mc.isTrigger = !value;
        SulfureGO.layer = LayerMask.NameToLayer(value ? "Terrain_walkableTrue_cameraTrue" : "ignore raycast manager");
        mc.gameObject.layer = LayerMask.NameToLayer(value ? "Terrain_walkableTrue_cameraTrue" : "ignore raycast manager");

        // Uses the same 1.3-times radius as at initialization.
        Singleton<PathfindingManager>.Access.RefreshTerrain(transform.position, Mathf.Max(mc.bounds.size.x, mc.bounds.size.z) * 1.3f);
    }

    [Button]
    public void RefreshPathFinding()
    {
        Singleton<PathfindingManager>.Access.RefreshTerrain(transform.position, Mathf.Max(SulfureGO.GetComponentInChildren<MeshCollider>().bounds.size.x, SulfureGO.GetComponentInChildren<MeshCollider>().bounds.size.z) * 1.3f);
    }


    public override void ActiveLevel1()
    {
        float lastTemp = LacTemperature();
        // At or above the gas threshold no tooltip is built.
        if (lastTemp >= GazTemp)
        {
            return;
        }
        InfoBulleV2 info = Singleton<InfoBulleV2>.Access;
        info.ClearInfobulle();
        info.AddNewLine();
        info.AddCstShortText(() => LocalizationManager.Translate("Systemic", Name.ToString()), InfoBulleV2.FontType.GilroyBold, () => Color.white);
        info.AddHorizontalSpace(30, false);
        info.AddCstShortText(() => HeatManager.PlayerTemperature(LacTemperature()).ToString("F0") + "°C", InfoBulleV2.FontType.TitiliumRegular, () => Color.white, true);
        info.AddNewLine();
        info.AddCstShortText(() => LocalizationManager.Translate("Systemic", "STATE") + " : ", InfoBulleV2.FontType.GilroyBold, () => Color.white);
        // The phase text follows the current temperature rather than State, so it can differ from
        // the mesh while a transition runs. Only SOLID or LIQUID is ever shown.
        if (lastTemp < SolidTemp)
        {
            info.AddCstShortText(() => LocalizationManager.Translate("Systemic", "SOLID"), InfoBulleV2.FontType.GilroyBold, () => Color.white);
        }
        else
        {
            info.AddCstShortText(() => LocalizationManager.Translate("Systemic", "LIQUID"), InfoBulleV2.FontType.GilroyBold, () => Color.red);
        }
        info.ToggleBubble();
    }

    public override void OnTriggerEnter(Collider other)
    {
        // Any nonzero State, including partway through a transition, lets entry add the buff.
        if (State.Value == 0)
        {
            return;
        }
        ControllerChar c = other.gameObject.GetComponent<ControllerChar>();
        if (c == null)
        {
            return;
        }
        if (!c.CharHasBuff(BUFFNAME.OFF_SULFURE_LAC))
        {
            c.AddNewBuff(BUFFNAME.OFF_SULFURE_LAC, c);
        }
    }

    public override void OnTriggerStay(Collider other)
    {
        // Staying re-adds the buff only when State is exactly 1, a fully liquid lake.
        if (State.Value != 1)
        {
            return;
        }
        ControllerChar c = other.gameObject.GetComponent<ControllerChar>();
        if (c == null)
        {
            return;
        }
        if (!c.CharHasBuff(BUFFNAME.OFF_SULFURE_LAC))
        {
            c.AddNewBuff(BUFFNAME.OFF_SULFURE_LAC, c);
        }
    }

    public override void OnTriggerExit(Collider other)
    {
        if (State.Value == 0)
        {
            return;
        }

        ControllerChar c = other.gameObject.GetComponent<ControllerChar>();
        if (c == null)
        {
            return;
        }
        if (c.CharHasBuff(BUFFNAME.OFF_SULFURE_LAC))
        {
            // Leaving keeps the buff but marks it as outside the lake and turns its head icon
            // blue.
            c.GetBuff(BUFFNAME.OFF_SULFURE_LAC).BlackBox["insideSulfure"] = false;
            (c.GetBuff(BUFFNAME.OFF_SULFURE_LAC).BlackBox["headUI"] as UI_IconeWorld).ChangeBackgroundColor(Color.blue);
        }
    }

    void OnApplicationQuit()
    {
        // The _rive float is returned to 0 on quit, the value SetState gives the solid phase.
        SulfureMesh.material.SetFloat("_rive", 0);
    }


}
