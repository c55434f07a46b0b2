/*
 * Drives the grow unit's visuals from its upgrades. Installed block upgrades lengthen it and
 * reveal extra middle blocks, and a cycle speed upgrade lights UV lamps to match. The layout is
 * rebuilt at initialization and each time any upgrade reports installation.
 */
using MimeRia.Engine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EasyButtons;

public class SpatioCulture : ControllerProductor
{
    public Transform EndBlock;
    public List<float> EndBlockPos;
    public List<Transform> MidBlock;
    public List<Transform> LampesUV;

    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);
        RefreshBlock();

        Upgrades.ForEach(u => {
            u.OnInstalled += () =>
            {
                RefreshBlock();
            };
        });
    }

    [Button()]
    public void InstallNewBlock(int value)
    {
        // value indexes EndBlockPos and must be 0 to 2: 1 shows MidBlock[1], and 2 shows both
        // MidBlock[1] and MidBlock[2].
        EndBlock.localPosition = new Vector3(EndBlockPos[value], EndBlock.localPosition.y, EndBlock.localPosition.z);
        MidBlock[1].gameObject.SetActive(value >= 1);
        MidBlock[2].gameObject.SetActive(value == 2);
    }

    [Button()]
    public void ActiveUV(bool value)
    {
        LampesUV.ForEach(l =>
        {
            l.gameObject.SetActive(value);

        });
    }

    public void RefreshBlock()
    {
        int nbUpgrade = Upgrades.Count(u => u.Type == UPGRADE.INCREASE_BLOC && u.Installed);

        InstallNewBlock(nbUpgrade);

        if (Upgrades.Exists(u => u.Type == UPGRADE.CYCLE_SPEED && u.Installed))
        {
            for (int i = 0; i < LampesUV.Count; i++)
            {
                // Lamps up to index nbUpgrade turn on, so one block upgrade lights lamps 0 and 1;
                // without a cycle speed upgrade the lamps are left as they are.
                LampesUV[i].gameObject.SetActive(i <= nbUpgrade);
            }
        }
    }
}
