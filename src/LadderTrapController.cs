/*
 * Drives a ladder hatch: its decal and spot stay hidden until a ladder is installed, and opening
 * plays the open animation with a delayed visual effect.
 */
using System.Collections.Generic;
using EasyButtons;
using MimeRia.Engine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.VFX;

public class LadderTrapController : MonoBehaviour
{
    

    public Animator _animator;

    public GameObject Decal;
    
    public GameObject Spot;

   public LadderController RefLadder;

   public List<Renderer> RefHL;

   public VisualEffect Depre;
   
   public float offsetVFX = 0.1f;

   private void Start()
   {
      Decal.SetActive(false);
      Spot.SetActive(false);
   }

   public void InstallLadder(LadderController ladder)
   {
      Decal.SetActive(true);
      Spot.SetActive(true);
      RefLadder = ladder;
   }

   [Button]
   public void SwitchAnimation(bool open)
   {
      // The crossfade takes zero time; only opening schedules the VFX, after offsetVFX seconds.
      _animator.CrossFadeInFixedTime(open ? "open" : "close", 0f);
      if (open)
      {
        this.InstructionWithDelay(offsetVFX, () => Depre.Play());
      }
   }
}
