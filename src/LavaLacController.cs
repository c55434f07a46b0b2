/*
 * A lava lake rises into place when a seism reaches its activation level, heats up, then cools
 * back. Its material switches between a liquid and a solid look as the global temperature crosses
 * a balancing threshold. The rise and both state animations share one tween handle, ChangeState,
 * and Refresh starts a state animation only while nothing is playing on it. IsSolid gates the lava
 * buff for players in the trigger. The lava collider is enabled while the lake solidifies and
 * disabled when it liquefies, and pathfinding is refreshed each time. The mesh's visibility is
 * saved, and on load the state is replayed from the saved temperature.
 */
using DG.Tweening;
using EasyButtons;
using MimeRia.Character;
using UnityEngine;
using Color = UnityEngine.Color;

public class LavaLacController : SistemicElement
{
    public GameObject LavaMesh;
    MeshRenderer Lava;
    public float SecondToCool;
    DG.Tweening.Tweener ChangeState;

    /// <summary>
    /// Read from the balancing table on every access.
    /// </summary>
    public float SolidTemp => EquilibrageManager.Value<float>(BalancingKey.SYSTEMIC_CALDEIRA_TEMP_SOLID);
    private HeatManager _heatMapManager;

    public bool IsSolid = false;

    [Button]
    public void AnimationLavaToSolid()
    {
        // Tweens a 0-to-1 factor over 10 seconds into SetLavaSolid. The getter always returns 0,
        // so the animation always starts from the full liquid look. The collider switches on at
        // the start, but IsSolid becomes true only at the end, so players still get the buff
        // during the tween.
        ChangeState = DG.Tweening.DOTween.To(() => 0, (v) => SetLavaSolid(v), 1, 10)
            .OnComplete(() => { IsSolid = true; }).OnStart(() => { ActivePathFindingOnLava(true); }).Play();
    }

    [Button]
    public void AnimationLavaToLiquid()
    {
        // Both the getter and the end value are 0, so the factor stays at 0 for all 10 seconds.
        // This applies the liquid look and keeps ChangeState busy.
        ChangeState = DG.Tweening.DOTween.To(() => 0, (v) => SetLavaSolid(v), 0, 10).OnComplete(() =>
        {
            IsSolid = false;
        }).OnStart(() => { ActivePathFindingOnLava(false); }).Play();
    }
    
    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);

        _heatMapManager = Singleton<HeatManager>.Access;

        Lava = LavaMesh.GetComponent<MeshRenderer>();

        if (newGame)
        {
            // The magnitude equals ActivationLevel, which passes the >= test in OnSeism and starts
            // the rise.
            OnSeism(ActivationLevel, ActivationLevel);
        }
        else
        {
            if (LoadProperty<bool>("LavaMeshActive"))
            {
                Lava.gameObject.SetActive(true);
                // Lava saved as visible snaps straight to local y 0 instead of playing the rise
                // again.
                LavaMesh.transform.localPosition = new Vector3(LavaMesh.transform.localPosition.x, 0, LavaMesh.transform.localPosition.z);
            }

            if (CurrentTemperature.Value < SolidTemp)
            {
                AnimationLavaToSolid();
            }
            else
            {
                AnimationLavaToLiquid();
            }
        }
    }

    public override void Save(DataManager dataManager)
    {
        base.Save(dataManager);
        SaveProperty(Lava.gameObject.activeInHierarchy, "LavaMeshActive");
    }


    public override void Refresh(float tickTime)
    {
        // Hidden lava, or lava whose current and target temperatures are both exactly 0, skips all
        // updates, including the state animations.
        if (!Lava.gameObject.activeInHierarchy || (CurrentTemperature.Value == 0 && TargetTemperature.Value == 0))
        {
            return;
        }
        if (CurrentTemperature.Value != TargetTemperature.Value)
        {
            float delta = TargetTemperature.Value - CurrentTemperature.Value;

            // Snaps to the target once the gap is smaller than one tick of dissipation.
            if (Mathf.Abs(delta) < Dissipation * tickTime)
            {
                CurrentTemperature.Value = TargetTemperature.Value;
            }
            else
            {
                // Heating moves 1 unit per 100 seconds and cooling 1 unit per SecondToCool
                // seconds. For example, tickTime 0.5 with SecondToCool 50 lowers the temperature
                // by 0.01 per tick.
                CurrentTemperature.Value += Mathf.Sign(delta) * tickTime / (Mathf.Sign(delta) > 0 ? 100f : SecondToCool);
            }
        }

        // Reaching the active temperature, normally through the snap above, sets the target to 0,
        // so cooling starts right after the peak.
        if (CurrentTemperature.Value == TemperatureWhenActif)
            TargetTemperature.Value = 0;

        // SetLavaSolid maps factor 0 to _rive -10 and factor 1 to _rive 0. The _rive checks below
        // keep an animation from restarting once the material already shows that end state.
        if (!ChangeState.IsPlaying())
        {
            // change the is solid / is liquid state on lava based on the temperature
            if (GlobalTemperature < SolidTemp && Lava.material.GetFloat("_rive") != 0)
            {
                AnimationLavaToSolid();
            }
            else if (GlobalTemperature > SolidTemp && Lava.material.GetFloat("_rive") != -10)
            {
                AnimationLavaToLiquid();
            }
        }
    }

    [Button]
    public override void OnSeism(float magnitude, float globalMagnitude)
    {
        // A magnitude exactly equal to ActivationLevel still triggers.
        if (magnitude >= ActivationLevel)
        {
            TargetTemperature.Value = TemperatureWhenActif;

            // Only a lake still below local y 0 rises. A lake that is already up just gets the new
            // target temperature.
            if (LavaMesh.transform.localPosition.y < 0f)
            {
                Lava.gameObject.SetActive(true);
                // Starts just above SolidTemp so the lake begins liquid, matching the look set by
                // SetLavaSolid(0).
                CurrentTemperature.Value = SolidTemp + 0.01f;
                SetLavaSolid(0);
                // A 15-second rise. When it finishes, the collider is disabled and pathfinding is
                // refreshed around the liquid lava.
                ChangeState = LavaMesh.transform.DOLocalMove(new Vector3(LavaMesh.transform.localPosition.x, 0, LavaMesh.transform.localPosition.z), 15).SetUpdate(false)
                    .OnComplete(() =>
                    {
                        ActivePathFindingOnLava(false);
                    }).Play();

            }
        }
    }

    void SetLavaSolid(float value)
    {
        // Factor 0 gives _rive -10 and displacement 0.61, and factor 1 gives 0 and 0. For example,
        // 0.5 gives -5 and 0.305.
        Lava.material.SetFloat("_rive", Mathf.Lerp(-10, 0, value));
        Lava.material.SetFloat("_vertexDisplacement", Mathf.Lerp(0.61f, 0, value));
    }

    void ActivePathFindingOnLava(bool value)
    {
        Collider c = Lava.GetComponent<Collider>();
        c.enabled = value;
        // The refresh radius is the larger horizontal bounds size times 1.3, so 20 by 30 bounds
        // give 39.
        PathfindingManager.Access.RefreshTerrain(transform.position, Mathf.Max(c.bounds.size.x, c.bounds.size.z) * 1.3f);
    }

    public override void ActiveLevel1()
    {
        // The solid or liquid label is picked once here from the heat map, not inside the text
        // lambdas.
        float GlobalTemp = _heatMapManager.GetHeat(transform.position);

        InfoBulleV2 IB = InfoBulleV2.Access;
        IB.ClearInfobulle();


        IB.AddNewLine(Color.white);

        IB.AddCstShortText(() => LocalizationManager.Translate("Systemic", Name.ToString()), InfoBulleV2.FontType.GilroyBold, () => Color.white, fontSize: 22);

        IB.AddHorizontalSpace(30);
        IB.AddCstShortText(() => HeatManager.PlayerTemperature(GlobalTemperature).ToString("F0") + "°C", InfoBulleV2.FontType.TitiliumRegular, () => Color.white, true, fontSize: 22);
        IB.AddNewLine(Color.white);
        IB.AddCstShortText(() => LocalizationManager.Translate("Systemic", "STATE") + " : ", InfoBulleV2.FontType.GilroyBold, () => Color.white, fontSize: 22);

        if (GlobalTemp < SolidTemp)
        {
            IB.AddCstShortText(() => LocalizationManager.Translate("Systemic", "SOLID"), InfoBulleV2.FontType.GilroyBold, () => Color.white, fontSize: 22);
        }
        else
        {
            IB.AddCstShortText(() => LocalizationManager.Translate("Systemic", "LIQUID"), InfoBulleV2.FontType.GilroyBold, () => Color.red, fontSize: 22);
        }

        IB.ToggleBubble(true);
    }

    public override void OnTriggerEnter(Collider other)
    {
        // A solid lake has no effect on players.
        if (IsSolid)
            return;
        ControllerChar player = other.gameObject.GetComponent<ControllerChar>();
        if (player == null) return;

        // The buff is added only if the player does not already have it. OnTriggerStay repeats
        // this, so a player who is already inside when the lake turns liquid also gets it.
        if (!player.CharHasBuff(BUFFNAME.OFF_LAVA_LAC))
        {
            player.AddNewBuff(BUFFNAME.OFF_LAVA_LAC, player, false);
        }
    }


    public override void OnTriggerStay(Collider other)
    {
        if (!IsSolid)
        {
            ControllerChar player = other.gameObject.GetComponent<ControllerChar>();
            if (player == null) return;

            if (!player.CharHasBuff(BUFFNAME.OFF_LAVA_LAC))
            {
                player.AddNewBuff(BUFFNAME.OFF_LAVA_LAC, player, false);
            }
        }
    }

    public override void OnTriggerExit(Collider other)
    {
        if (IsSolid)
            return;
        ControllerChar player = other.gameObject.GetComponent<ControllerChar>();
        if (player == null) return;

        if (player.CharHasBuff(BUFFNAME.OFF_LAVA_LAC))
        {
            // The buff is not removed here. Its insideLava entry is set to false and its head icon
            // background turns blue.
            player.GetBuff(BUFFNAME.OFF_LAVA_LAC).BlackBox["insideLava"] = false;
            (player.GetBuff(BUFFNAME.OFF_LAVA_LAC).BlackBox["headUI"] as UI_IconeWorld).ChangeBackgroundColor(Color.blue);
        }
    }
}
