/*
 * Drives a character's jump, from aiming with the mouse to landing. Init reads balancing values,
 * subscribes to clicks and opens an info bubble; while _isJumping, Update recomputes the start
 * point each frame and calls TryJump, which raycasts the cursor, samples a parabola, checks it for
 * obstacles and the NavMesh, and grades the jump green, yellow or red. A left click on a valid
 * target unsubscribes input and invokes character state 18; a right click cancels. Sauter is a
 * coroutine that moves the character along given points with animations and boot flames, then
 * rolls for injury using potentialInjury from the last TryJump. Init must run first because it
 * sets character, which Update uses.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MimeRia.Character;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Localization;
using UnityEngine.VFX;

public class JumpCharController : MonoBehaviour
{
    public float maxRadius;
    /// <summary>
    /// Overwritten by Init with a third of JumpDistance; it is the extra reach graded as risky.
    /// </summary>
    public float unsafeDistance = 1.5f;
    public LayerMask mask;
    public Vector3 initialPos;
    /// <summary>
    /// Filled by TryJump each frame with SegmentCount + 1 points and read by CheckParabola.
    /// </summary>
    public List<Vector3> ParabolaPoints = new List<Vector3>();
    
    private float SegmentCount = 20f;
    private float MaxHeight = 1.5f;
    private float JumpDistance = 0f;
    public bool potentialInjury = false;
    public bool _isJumping = false;
    public bool _canJump = false;
    public bool _JumpON = false;
    
    private ControllerChar character;
    private bool character_have_boots = false;
    
    public LocalizedString LOC_State;

    public VisualEffect smoke_trail;
    public VisualEffect vfx_ironMan;
    
    public void Init()
    {
        Singleton<ClickRaycastManager>.Access.Disable = true;
        character = GetComponent<ControllerChar>();
        character_have_boots = character.Inventory.HaveItem(ITEM.PROPULSION_BOOTS);
        // MaxHeight caps the arc height: it takes the boots' power with propulsion boots,
        // otherwise the base jump effect.
        MaxHeight = character_have_boots ? EquilibrageManager.Value<float>(BalancingKey.ITEM_PROPULSION_BOOTS_POWER) : 1f * EquilibrageManager.Value<float>(BalancingKey.ACTION_CHARACTER_JUMP_EFFECT);
        var ahtleticismImpact =  EquilibrageManager.Value<float>(BalancingKey.ACTION_CHARACTER_JUMP_SKILL_IMPACT);
        maxRadius = EquilibrageManager.Value<float>(BalancingKey.ACTION_CHARACTER_JUMP_POWER);
        // Reach grows with athleticism, e.g. base 3, impact 0.5 and skill 2 give 4. unsafeDistance
        // (about 1.33 here) is taken before the sprain halving, so a sprained character keeps that
        // margin while JumpDistance drops to 2.
        JumpDistance = maxRadius + ahtleticismImpact * character.GetCharacterSkill(SKILL.ATHLETICISM);
        unsafeDistance = JumpDistance / 3f;
        if (character.CharHasBuff(BUFFNAME.SPRAIN))
            JumpDistance /= 2f;
        Singleton<InputManager>.Access.OnLeftClick += OnLeftClick;
        Singleton<InputManager>.Access.OnRightClick += OnRightClick;
        DrawingPathManager.NewPath();
        // With the programming overlay on, the jump starts from the first action destination of
        // the last queued state, and a zero destination falls back to the current position.
        if (!Singleton<InputManager>.Access.ProgramationOverlay.Value)
            initialPos = transform.position;
        else
        {
            initialPos = character.States.Last().Actions.First().Destination;
            initialPos = initialPos == Vector3.zero ? transform.position : initialPos;
        }
        initialPos = initialPos + Vector3.up;
        _isJumping = true;

        InfoBulleV2 infoBulleV2 = Singleton<InfoBulleV2>.Access;
        infoBulleV2.ClearInfobulle();
        infoBulleV2.referenceObject = transform;
        infoBulleV2.AddNewLine(Color.white);

        // Text and colour are supplied as delegates, so the bubble shows the latest result written
        // by Update.
        infoBulleV2.AddCstShortText(GetText, InfoBulleV2.FontType.TitiliumRegular,
            () => result.color);
        
        infoBulleV2.ToggleBubble(true);
    }
    
    
    /// <summary>
    /// Colour and distance from the last TryJump, read by GetText and by the bubble's colour
    /// delegate.
    /// </summary>
    private (Color color, float d) result;
    
    string GetText()
    {
        // KO when the jump is not allowed, otherwise UNSAFE when an injury is possible, or OK.
        string str = _canJump ? (potentialInjury ? LocalizationManager.SmartTranslate("Action", "JUMP_UNSAFE", this) : LocalizationManager.SmartTranslate("Action", "JUMP_OK", this)) : LocalizationManager.SmartTranslate("Action", "JUMP_KO",this);

        // Distance is printed with one decimal, e.g. 3.456 becomes "3.5 m , " followed by the
        // status text.
        return $"{result.d:F1}" + " m , " + str;
    }

    void DisableInput()
    {
        Singleton<InputManager>.Access.OnLeftClick -= OnLeftClick;
        Singleton<InputManager>.Access.OnRightClick -= OnRightClick;
        Singleton<ClickRaycastManager>.Access.Disable = false;
        Singleton<InfoBulleV2>.Access.ToggleBubble(false);
        // Stops every coroutine started on this component.
        StopAllCoroutines();
    }
    
    void OnLeftClick(RaycastHit ray, bool mouseOnUI)
    {
        // _canJump comes from the last TryJump, so a click is accepted only if the previous frame
        // graded the target green or yellow.
        if (_canJump)
        {
            DisableInput();
            
            Singleton<ClickRaycastManager>.Access.Disable = false;
            _isJumping = false;
            // Invokes the action returned for state index 18 on this character.
            character.SetStateByIndex(character, 18).Invoke();
            
            DrawingPathManager.RemovePath();
        } else
            _isJumping = true;
    }
    
    void OnRightClick(RaycastHit ray, bool mouseOnUI)
    {
        _isJumping = false;
        DrawingPathManager.RemovePath();
        DisableInput();
    }

    void Update()
    {
        if (_isJumping)
        {
            InfoBulleV2 infoBulleV2 = Singleton<InfoBulleV2>.Access;

            // Rebuilds the bubble whenever other code has cleared it during aiming.
            if (infoBulleV2.IsInfobulleCleared())
            {
                infoBulleV2.referenceObject = transform;
                infoBulleV2.AddNewLine(Color.white);

                infoBulleV2.AddCstShortText(GetText, InfoBulleV2.FontType.TitiliumRegular,
                    () => result.color);
                
                infoBulleV2.ToggleBubble(true);
            }
                
            // An empty state list or a last state without actions falls back to the current position.
            initialPos = Singleton<InputManager>.Access.ProgramationOverlay.Value && character.States.Count() > 0 && character.States.Last().Actions.Any() ? character.States.Last().Actions.First().Destination : transform.position;
            // Aiming starts a quarter unit above the ground point, while Init used a full unit.
            initialPos = initialPos + Vector3.up / 4f;
            result = TryJump();
        }
    }

    private void OnDrawGizmos()
    {
        if (_isJumping)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(initialPos, 0.2f);
        }
    }

    (Color, float) TryJump()
    {
        // Flags are reset on every call, so any failed check below leaves the jump red and
        // refused.
        potentialInjury = false;
        _canJump = false;
        Color result = Color.red;
        float distance = 0f;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit mouseHit;
        // A miss on the mask leaves the result red with distance 0 and the drawn parabola
        // unchanged.
        if (Physics.Raycast(ray, out mouseHit, 500f, mask.value))
        {
            var t = mouseHit.point;
            ParabolaPoints.Clear();
            float height = t.y - initialPos.y;
            // Only rise counts: a lower landing gives height 0.
            height = height > 0f ? height : 0f;
            distance = Vector3.Distance(t, initialPos);
            // The arc is distance / 5 high without boots and distance / 2 with them, capped at
            // MaxHeight. Without boots and MaxHeight 1, distance 3 gives 0.6 and distance 8 gives
            // 1.
            float finalParabolaHeight = !character_have_boots ? distance < MaxHeight * 5f ? distance / 5f : MaxHeight : distance < MaxHeight * 2f ? distance / 2f: MaxHeight;
            // SegmentCount + 1 samples, so t runs from 0 to 1 inclusive in steps of 1/20.
            for (float i = 0; i < SegmentCount + 1; i++)
            {
                Vector3 point = SampleParabola(initialPos, mouseHit.point, finalParabolaHeight, i / SegmentCount);
                ParabolaPoints.Add(point);
            }

            // The clicked point must lie within 0.4 of the NavMesh.
            bool validPos = NavMesh.SamplePosition(mouseHit.point, out var hit, 0.4f, NavMesh.AllAreas);
            
            if (validPos && CheckParabola())
            {
                // Cost is weighted rise plus distance. With effect 2, rise 0.5 and distance 3 the
                // cost is 4, which fails a JumpDistance of 4 but passes 4 + 1.33 and falls in the
                // risky band.
                if (height*EquilibrageManager.Value<float>(BalancingKey.ACTION_CHARACTER_JUMP_EFFECT) + distance < JumpDistance)
                {
                    result = Color.green;
                    _canJump = true;
                } else if (height*EquilibrageManager.Value<float>(BalancingKey.ACTION_CHARACTER_JUMP_EFFECT) + distance < JumpDistance + unsafeDistance)
                {
                    // With boots the risky band stays green and sets no injury risk.
                    if (!character_have_boots)
                    {
                        // Risky colour is stored in 0 to 1 range here and returned as is.
                        result = new Color(255f, 238f, 0f, 255f) / 255;
                        potentialInjury = true;
                    }
                    else result = Color.green;
                    _canJump = true;
                }
            }
            
            // The path is redrawn even when red, so the player sees why the target is refused.
            Singleton<DrawingPathManager>.Access.RefreshParabola(ParabolaPoints, result);
        }

        return (result, distance);
    }
    
    public IEnumerator Sauter(ControllerChar character, List<Vector3> points)
    {
        // On vérifie si le perso a des bottes et on cherche les bons objets
        Transform refBone_left = character.AnimatorRef.GetBoneTransform(HumanBodyBones.LeftFoot);
        Transform refBone_right = character.AnimatorRef.GetBoneTransform(HumanBodyBones.RightFoot);
        Transform ref_left = character.AnimatorRef.GetBoneTransform(HumanBodyBones.LeftLowerLeg);
        Transform ref_right = character.AnimatorRef.GetBoneTransform(HumanBodyBones.RightLowerLeg);
        VisualEffect foot_left_flame = null;
        VisualEffect foot_right_flame = null;
        // Flames are parented under the DrawingPathManager and moved to the foot bones by hand
        // each frame.
        if(character_have_boots) 
        {
            //Instanciation des flammes
            foot_left_flame = Instantiate<VisualEffect>(vfx_ironMan, Singleton<DrawingPathManager>.Access.transform).GetComponent<VisualEffect>();
            foot_right_flame = Instantiate<VisualEffect>(vfx_ironMan, Singleton<DrawingPathManager>.Access.transform).GetComponent<VisualEffect>();
        }

        System.Random rd = new System.Random();
        _JumpON = true;
        // The NavMesh agent is switched off while the character is moved point by point, and
        // switched back on after the flight.
        character.CharAgent.enabled =false;
        character.SelectionCircle.EnableCircle(false);
        character.AnimController.CrossFadeOnAnimation("anim_saut_start_2",0.3f);
        // Waits until the start animation is out of transition, is the current state and has
        // played at least 98%.
        while(character.AnimController.InTransition || !character.AnimController.CheckAnimatorState("anim_saut_start_2") || character.AnimController.GetCurrentAnimatorState().normalizedTime<0.98)
            yield return null;
        string animation = character_have_boots ? "forward_jump": "Jump";
        // ApplyRMToChar is disabled for the flight and re-enabled afterwards.
        character.gameObject.GetComponentInChildren<ApplyRMToChar>().enabled = false;
        character.AnimController.CrossFadeOnAnimation(animation,1);
        int selectedLayer = 7;
        for (int i = 0; i < points.Count; i++)
        {
            float weight = (i * 1f / points.Count);
            // Layer 7 weight follows 1 - (2x - 1)² over the path. With 21 points it is 0 at i = 0,
            // about 0.998 at i = 10 and about 0.18 at i = 20.
            weight = (1-Mathf.Pow(weight*2-1, 2));
            
            character.AnimController.SetActiveLayer(selectedLayer, weight/1f);
            // Each point must be reached within 0.5 before moving on, with 3 * deltaTime passed as
            // the step.
            while (Vector3.Distance(character.transform.position,points[i])> 0.5f)
            {
                character.TranslateSomeWhere(points[i], character.transform.rotation, 3f * Time.deltaTime);
                if(character_have_boots)
                {
                    foot_left_flame.transform.position = refBone_left.position;
                    foot_right_flame.transform.position = refBone_right.position;
                    foot_left_flame.transform.up = ref_left.up;
                    foot_right_flame.transform.up = ref_right.up;
                    // With 21 points the rate is set to 0 for i from 11 to 15 and to 250 for i
                    // from 16 to 20; earlier points leave the effect's own rate.
                    if(i > points.Count/2)
                    {
                        foot_left_flame.SetFloat("rate", 0);
                        foot_right_flame.SetFloat("rate", 0);
                    }
                    if(i > points.Count-6)
                    {
                        foot_left_flame.SetFloat("rate", 250);
                        foot_right_flame.SetFloat("rate", 250);
                    }
                    if(i > points.Count-1)
                    {
                        foot_left_flame.SetFloat("rate", 0);
                        foot_right_flame.SetFloat("rate", 0);
                    }
                }
                yield return null;
            }
        }
        //Destruction des flammes 
        if(character_have_boots)
        {
            Destroy(foot_left_flame.gameObject);
            Destroy(foot_right_flame.gameObject);
        }
        
        character.AnimController.SetActiveLayer(selectedLayer, 0);
        character.gameObject.GetComponentInChildren<ApplyRMToChar>().enabled = true;
        character.CharAgent.enabled = true;
        
        var injuryOne = EquilibrageManager.TwoValues<float, float>(BalancingKey.ACTION_CHARACTER_JUMP_PROBA_MALUS_1); 
        var injuryTwo = EquilibrageManager.TwoValues<float, float>(BalancingKey.ACTION_CHARACTER_JUMP_PROBA_MALUS_2); 
            
        // rd.Next(100) yields 0 to 99, so the chance in percent is Item1 * (Item2 - skill). For
        // example, 10 * (5 - 2) gives 30%. The sprain is skipped if one is already present.
        if (potentialInjury && rd.Next(100) < injuryOne.Item1 * (injuryOne.Item2 - character.GetCharacterSkill(SKILL.ATHLETICISM)) && !character.CharHasBuff(BUFFNAME.SPRAIN))
        {
            character.AnimController.CrossFadeOnAnimation("Hard Landing",0.5f);
            while(character.AnimController.InTransition || character.AnimController.GetCurrentAnimatorState().normalizedTime < 0.98f)
                yield return null;
            character.AddNewBuff(BUFFNAME.SPRAIN, character, false, false);
        }
        else if (potentialInjury && rd.Next(100) < injuryTwo.Item1 * (injuryTwo.Item2 - character.GetCharacterSkill(SKILL.ATHLETICISM)))
        {
            character.AnimController.CrossFadeOnAnimation("Tripping",0.5f);
            while(character.AnimController.InTransition || character.AnimController.GetCurrentAnimatorState().normalizedTime <= 0.98f)
                yield return null;
            character.AddNewBuff(BUFFNAME.FRACTURE, character, false, false);
        }
        else
        {
            character.AnimController.CrossFadeOnAnimation("landing",0.5f);
            while(character.AnimController.InTransition || character.AnimController.GetCurrentAnimatorState().normalizedTime <= 0.98f)
                yield return null;
        }
        
        // A fracture, sprain or exhaustion cancels all of the character's queued actions.
        if (character.CharHasBuff(BUFFNAME.FRACTURE) || character.CharHasBuff(BUFFNAME.SPRAIN) || character.CharHasBuff(BUFFNAME.EXHAUSTED))
            character.ForceExitAllActions();
            
        character.AnimController.CrossFadeOnAnimation("Idle",0.5f);
        
        character.SelectionCircle.EnableCircle(true);
        _JumpON = false;
    }
    
    Vector3 SampleParabola(Vector3 start, Vector3 end, float height, float t)
    {
        // Maps t from 0 to 1 onto -1 to 1, so the bump -p² + 1 is 0 at both ends and 1 at t = 0.5;
        // t = 0.25 gives 0.75.
        float parabolicT = t * 2 - 1;
        // Below a 0.1 height difference the bump is added straight to y.
        if (Mathf.Abs(start.y - end.y) < 0.1f)
        {
            
            //start and end are roughly level, the arc goes straight up
            Vector3 travelDirection = end - start;
            Vector3 result = start + (t * travelDirection);
            result.y += (-parabolicT * parabolicT + 1) * height;
            return result;
        }

        //start and end are at different heights, the arc is bent perpendicular to the travel direction
        Vector3 travelDirection2 = end - start;
        Vector3 levelDirection2 = end - new Vector3(start.x, end.y, start.z);
        Vector3 rightt = Vector3.Cross(travelDirection2, levelDirection2);
        // The cross products give an offset perpendicular to the travel line in its vertical
        // plane, and its sign flips when the end is higher.
        Vector3 upt = Vector3.Cross(rightt, travelDirection2);
        if (end.y > start.y) upt = -upt;
        Vector3 result2 = start + (t * travelDirection2) + ((-parabolicT * parabolicT + 1) * height * upt.normalized);
        return result2;
    }
    
    public bool CheckParabola() {

        Ray ray = new Ray();
        // Casts along each segment up to its length; stopping at Count - 2 leaves the last
        // segment, which ends on the clicked surface, untested.
        for (int i = 0; i < ParabolaPoints.Count - 2; i++) {
            ray.origin = ParabolaPoints[i];
            ray.direction = ParabolaPoints[i + 1] - ParabolaPoints[i];
            RaycastHit rdhit;
            if (Physics.Raycast(ray, out rdhit, Vector3.Distance(ParabolaPoints[i + 1], ParabolaPoints[i]), mask))
            {
                return false;
            }
        }
        return true;
    }
}
