/*
 * Base class for the block views. Each instance registers through torderex_BlocksBehaviour.AddView
 * in Awake and unregisters in OnDestroy. Every stage hook is empty here and receives the
 * behaviour, so a subclass overrides only the stages it needs and reads state from that argument.
 * Subclasses also get three helpers: an easing step toward a local pose, a visibility switch over
 * a transform's mesh pieces, and a reset of a part to its BlocksModelData defaults.
 */
using UnityEngine;

namespace torderex.cybevan.Blocks
{
    /// <summary>
    /// Base of the views: registers with the behaviour and gets a callback for each stage it raises.
    /// </summary>
    public abstract class torderex_BlocksView : MonoBehaviour
    {
        /// <summary>
        /// An override must call base.Awake, or AddView never runs for this view.
        /// </summary>
        protected virtual void Awake()
        {
            torderex_BlocksBehaviour.AddView(this);
        }

        /// <summary>
        /// An override must call base.OnDestroy, or RemoveView never runs for the destroyed view.
        /// </summary>
        protected virtual void OnDestroy()
        {
            torderex_BlocksBehaviour.RemoveView(this);
        }

        public virtual void torderex_OnSculptInited(torderex_BlocksBehaviour blocksBv) { }
        public virtual void torderex_OnStartBuild(torderex_BlocksBehaviour blocksBv) { }
        public virtual void torderex_OnEnterNextPart(torderex_BlocksBehaviour blocksBv) { }
        public virtual void torderex_OnStartBuildPart(torderex_BlocksBehaviour blocksBv) { }
        public virtual void torderex_OnNextStep(torderex_BlocksBehaviour blocksBv) { }
        public virtual void torderex_OnEnterKeyStep(torderex_BlocksBehaviour blocksBv) { }
        public virtual void torderex_OnLayerComplete(torderex_BlocksBehaviour blocksBv) { }
        public virtual void torderex_OnLastStep(torderex_BlocksBehaviour blocksBv) { }
        public virtual void torderex_OnReturnLastLayer(torderex_BlocksBehaviour blocksBv) { }
        public virtual void torderex_OnPartComplete(torderex_BlocksBehaviour blocksBv) { }
        public virtual void torderex_OnQuitCurrentPart(torderex_BlocksBehaviour blocksBv) { }
        public virtual void torderex_OnReturnLastPart(torderex_BlocksBehaviour blocksBv) { }
        public virtual void torderex_OnEnterMerger(torderex_BlocksBehaviour blocksBv) { }
        public virtual void torderex_OnQuitMerger(torderex_BlocksBehaviour blocksBv) { }
        public virtual void torderex_OnStartMergerNextPart(torderex_BlocksBehaviour blocksBv) { }
        public virtual void torderex_OnMergerNextPart(torderex_BlocksBehaviour blocksBv) { }
        public virtual void torderex_OnSplitCurrentPart(torderex_BlocksBehaviour blocksBv) { }
        public virtual void torderex_OnStartSplitCurrentPart(torderex_BlocksBehaviour blocksBv) { }
        public virtual void torderex_OnBuildComplete(torderex_BlocksBehaviour blocksBv) { }
        public virtual void torderex_OnQuitBuildComplete(torderex_BlocksBehaviour blocksBv) { }
        public virtual void torderex_OnSkipTo(torderex_BlocksBehaviour blocksBv) { }

        /// <summary>
        /// Eases the local pose toward the target by speed each call; returns false once it is there.
        /// </summary>
        protected bool AnimationUpdate(Transform target, Vector3 pos, Quaternion rot, Vector3 scale, float speed)
        {
            // Snaps and stops once position and scale are each within 1e-4 of the target (squared
            // distances under 1e-8) and the rotation is within 0.1 degrees. Writing the exact
            // target means later calls keep returning false without moving anything.
            if (Vector3.SqrMagnitude(target.localPosition - pos) < 1e-8f && Quaternion.Angle(target.localRotation, rot) < 0.1f
                && Vector3.SqrMagnitude(target.localScale - scale) < 1e-8f)
            {
                target.localPosition = pos;
                target.localRotation = rot;
                target.localScale = scale;
                return false;
            }
            // Each call closes the fraction speed of the remaining gap. With speed 0.2 a gap of 1
            // becomes 0.8, then 0.64, then 0.512, and never reaches zero, which is why the snap
            // above is needed. Lerp clamps speed to 0..1, so 1 arrives in one call and 0 never
            // moves and returns true forever. The rate is per call, not per second.
            target.localPosition = Vector3.Lerp(target.localPosition, pos, speed);
            target.localRotation = Quaternion.Lerp(target.localRotation, rot, speed);
            target.localScale = Vector3.Lerp(target.localScale, scale, speed);
            return true;
        }

        /// <summary>
        /// Shows or hides the pieces under a part or a step.
        /// </summary>
        public static void SetModelActive(Transform model, bool active)
        {
            // includeInactive is true so that pieces hidden earlier are found again when showing.
            // Only GameObjects that carry a MeshRenderer are toggled; the model and any parents
            // without one keep their state.
            foreach (var piece in model.GetComponentsInChildren<MeshRenderer>(true))
            {
                piece.gameObject.SetActive(active);
            }
        }

        /// <summary>
        /// Every step and piece of the part back to the pose and visibility that BlocksLibrary gave it.
        /// </summary>
        protected void ResetPart(Transform partT, BlocksModelData.Part part)
        {
            // Step i is taken as child i of partT, so the hierarchy must hold the steps in the
            // same order as part.steps and have at least that many children.
            for (int i = 0; i < part.steps.Count; i++)
            {
                Transform stepT = partT.GetChild(i);
                stepT.localPosition = part.steps[i].defaultPos;
                stepT.gameObject.SetActive(true);
                foreach (var particle in part.steps[i].particles)
                {
                    // Pieces are looked up by their stored child index, not by their position in
                    // the particles list.
                    Transform pieceT = stepT.GetChild(particle.particleOfIndex);
                    pieceT.localPosition = particle.defaultPos;
                    pieceT.localEulerAngles = particle.defaultRot;
                    pieceT.gameObject.SetActive(true);
                }
            }
        }
    }
}
