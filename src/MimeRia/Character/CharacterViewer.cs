/*
 * Swaps the character's visible model under the controller's Graphic transform and keeps the
 * renderer and light lists used to show or hide it. Every swap goes through ChangeCharPrefab,
 * which destroys the current model, instantiates the chosen prefab, points the controller's
 * animator reference at it, rebuilds the lists and raises OnNewPrefab. The ragdoll methods capture
 * the current pose before a swap and write it onto the new model afterwards, then disable or
 * re-enable this component. The controller's HasEvaSuite flag chooses between the EVA prefabs and
 * the plain graphic prefabs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace MimeRia.Character {
    [RequireComponent(typeof(ControllerChar))]
    //Permet d'initialise l'affiche du personnage
    public class CharacterViewer : DataMonoBehavior {
        [SerializeField]
        private ControllerChar _controllerChar;
        /// <summary>
        /// Raised at the end of every ChangeCharPrefab, after the lists are rebuilt, with this
        /// viewer as argument.
        /// </summary>
        public Action<CharacterViewer> OnNewPrefab;
        /// <summary>
        /// Rebuilt on every prefab change, so they hold only the current model's parts plus any
        /// under this object outside Graphic.
        /// </summary>
        List<Renderer> _listRenderers = new List<Renderer>();
        List<Light> _listLights = new List<Light>();

        //Active les bonnes prefabs de personnage
        public void EquipEvaCombinaison(bool value, bool oldValue = false) {
            // True selects the EVA prefab, false the plain graphic prefab; either way the previous
            // model is replaced.
            if (value)
                ChangeCharPrefab(_controllerChar.GetCharacterEvaPrefab());
            else
                ChangeCharPrefab(_controllerChar.GetCharacterGraphicPrefab());
        }

        //Mise en place des données sauvegarder lors d'une nouvelle partie
        public override void Initialization(bool newGame, DataManager dataManager) {
            // The model is built before base initialization and the highlight is reset afterwards,
            // so the layer change reaches the newly instantiated model.
            EquipEvaCombinaison(_controllerChar.HasEvaSuite.Value);
            base.Initialization(newGame, dataManager);
            ActiveHightLight(false);
        }

        #region Gestion Ragdoll

        public void ActiveRagdollOnKill() {
            // A member dead on load may start before this viewer has built his model.
            if (_controllerChar.Graphic.childCount == 0) EquipEvaCombinaison(_controllerChar.HasEvaSuite.Value);
            // Captures world position and rotation of every transform under the current model, in
            // hierarchy order; index i is later written to the i-th transform of the ragdoll, so
            // both prefabs need matching hierarchy order and the new one no more transforms than
            // the old.
            var t1 = _controllerChar.transform.GetChild(0).GetChild(0).GetComponentsInChildren<Transform>().ToList<Transform>();
            var pos = t1.Select(s => s.position).ToList();
            var rot = t1.Select(s => s.rotation).ToList();

            if (_controllerChar.HasEvaSuite.Value)
                ChangeCharPrefab(_controllerChar.GetCharacterEvaPrefabRagdoll());
            else
                ChangeCharPrefab(_controllerChar.GetCharacterGraphicPrefabRagdoll());

            // Destroy only takes effect at the end of the frame, so the old model is still a child
            // here; the new instance is the last child.
            var g2 = _controllerChar.transform.GetChild(0);
            var t2 = g2.GetChild(g2.childCount - 1).GetComponentsInChildren<Transform>().ToList<Transform>();
            for (int i = 0; i < t2.Count; i++) {
                var item = t2[i];
                item.position = pos[i];
                item.rotation = rot[i];
            }
            // Disables this component while the ragdoll is shown; DiactivateActiveRagdoll
            // re-enables it.
            enabled = false;
        }
        /// <summary>
        /// Reverse of ActiveRagdollOnKill: captures the ragdoll pose by hierarchy order, switches
        /// back to the animated prefab, copies the pose onto it and re-enables the component.
        /// </summary>
        public void DiactivateActiveRagdoll() {
            var t1 = _controllerChar.transform.GetChild(0).GetChild(0).GetComponentsInChildren<Transform>().ToList<Transform>();
            var pos = t1.Select(s => s.position).ToList();
            var rot = t1.Select(s => s.rotation).ToList();

            if (_controllerChar.HasEvaSuite.Value)
                ChangeCharPrefab(_controllerChar.GetCharacterEvaPrefab());
            else
                ChangeCharPrefab(_controllerChar.GetCharacterGraphicPrefab());

            var g2 = _controllerChar.transform.GetChild(0);
            var t2 = g2.GetChild(g2.childCount - 1).GetComponentsInChildren<Transform>().ToList<Transform>();
            for (int i = 0; i < t2.Count; i++) {
                var item = t2[i];
                item.position = pos[i];
                item.rotation = rot[i];
            }
            enabled = true;
        }
        //Copie la position de l'ancien prefab pour le mettre sur le nouveau prefab ragdoll
        public void ActiveRagdoll() {
            List<Vector3> pos = new List<Vector3>();
            List<Quaternion> rot = new List<Quaternion>();
            // The loops stop before the last enum value, LastBone, which is a count rather than a
            // bone.
            List<HumanBodyBones> listBone = Enum.GetValues(typeof(HumanBodyBones)).Cast<HumanBodyBones>().ToList();
            for (int i = 0; i < listBone.Count() - 1; i++) {
                var bone = listBone[i];
                // Bones missing from the rig get a placeholder so that pos and rot indices stay
                // equal to listBone indices.
                if (_controllerChar.AnimController.GetAnimator().GetBoneTransform(bone) != null) {
                    pos.Add(_controllerChar.AnimController.GetAnimator().GetBoneTransform(listBone[i]).position);
                    rot.Add(_controllerChar.AnimController.GetAnimator().GetBoneTransform(listBone[i]).rotation);
                }
                else {
                    pos.Add(Vector3.zero);
                    rot.Add(Quaternion.identity);
                }
            }

            if (_controllerChar.HasEvaSuite.Value)
                ChangeCharPrefab(_controllerChar.GetCharacterEvaPrefabRagdoll());
            else
                ChangeCharPrefab(_controllerChar.GetCharacterGraphicPrefabRagdoll());
            // Writes go through _animatorRef, which ChangeCharPrefab has just set to the new
            // instance's Animator, so the saved pose lands on the new model.
            for (int i = 0; i < listBone.Count() - 1; i++) {
                if (_controllerChar.AnimController.GetAnimator().GetBoneTransform(listBone[i]) != null) {
                    _controllerChar._animatorRef.GetBoneTransform(listBone[i]).position = pos[i];
                    _controllerChar._animatorRef.GetBoneTransform(listBone[i]).rotation = rot[i];
                }
            }
            enabled = false;
        }
        //Copie la position de l'ancien prefab pour le mettre sur le nouveau prefab sans !! ragdoll !!
        public void DisableRagdoll() {
            List<Vector3> pos = new List<Vector3>();
            List<Quaternion> rot = new List<Quaternion>();
            List<HumanBodyBones> listBone = Enum.GetValues(typeof(HumanBodyBones)).Cast<HumanBodyBones>().ToList();
            for (int i = 0; i < listBone.Count() - 1; i++) {
                var bone = listBone[i];
                if (_controllerChar.AnimController.GetAnimator().GetBoneTransform(bone) != null) {
                    pos.Add(_controllerChar.AnimController.GetAnimator().GetBoneTransform(listBone[i]).position);
                    rot.Add(_controllerChar.AnimController.GetAnimator().GetBoneTransform(listBone[i]).rotation);
                }
                else {
                    pos.Add(Vector3.zero);
                    rot.Add(Quaternion.identity);
                }
            }

            if (_controllerChar.HasEvaSuite.Value)
                ChangeCharPrefab(_controllerChar.GetCharacterEvaPrefab());
            else
                ChangeCharPrefab(_controllerChar.GetCharacterGraphicPrefab());
            // Same index-aligned copy as in ActiveRagdoll, here onto the non-ragdoll model.
            for (int i = 0; i < listBone.Count() - 1; i++) {
                if (_controllerChar.AnimController.GetAnimator().GetBoneTransform(listBone[i]) != null) {
                    _controllerChar._animatorRef.GetBoneTransform(listBone[i]).position = pos[i];
                    _controllerChar._animatorRef.GetBoneTransform(listBone[i]).rotation = rot[i];
                }
            }
            enabled = true;
        }
        #endregion
        //Instantie le nouvelle prefab
        public void ChangeCharPrefab(GameObject prefab) {
            // Destroyed children stay in the hierarchy until the end of the frame, which is why
            // the lists below filter them out.
            foreach (Transform t in _controllerChar.Graphic.transform) {
                Destroy(t.gameObject);
            }
            var instance = Instantiate(prefab, _controllerChar.Graphic);
            _controllerChar._animatorRef = instance.GetComponent<Animator>();
            _listRenderers.Clear();
            // The lists are rebuilt from every child of this object, leaving out renderers and
            // lights of the model just scheduled for destruction.
            _listRenderers = GetComponentsInChildren<Renderer>().Where(r => !r.transform.IsChildOf(_controllerChar.Graphic) || r.transform.IsChildOf(instance.transform)).ToList();
            _listLights = GetComponentsInChildren<Light>().Where(l => !l.transform.IsChildOf(_controllerChar.Graphic) || l.transform.IsChildOf(instance.transform)).ToList();
            OnNewPrefab?.Invoke(this);
            // RefreshCharSpeed runs 1.1 seconds later through the helper, not immediately after
            // the swap.
            ExtensionMethods.InstructionWithDelay(this, 1.1f, () => {
                _controllerChar.AnimController.RefreshCharSpeed();
            });
        }
        //Active ou non le rendu du personnage
        public void RenderCharacter(bool value) {
            // Only the cached lists are affected, so objects added after the last ChangeCharPrefab
            // keep their state.
            _listRenderers.ForEach(r => r.enabled = value);
            _listLights.ForEach(r => r.enabled = value);
        }
        //Active l'hilight du personnage
        public void ActiveHightLight(bool value) {
            // Does nothing when Graphic is unset.
            if (_controllerChar.Graphic == null) {
                return;
            }
            // Passing true includes inactive children; the result also holds Graphic itself, so
            // every object of the model moves to the selected or the character layer.
            foreach (Transform item in _controllerChar.Graphic.GetComponentsInChildren<Transform>(true)) {
                item.gameObject.layer = value ? GlobalRef.Access.layerSelected : GlobalRef.Access.layerCharacter;
            }
        }
        private void OnMouseEnter() {
            // No highlight starts while the pointer is over UI, but leaving always clears it.
            if (UtilityClass.IsMouseOverUi) return;
            ActiveHightLight(true);
        }
        private void OnMouseExit() {
            ActiveHightLight(false);
        }
    }
}
