/*
 * Lets the user rotate the sculpt by dragging and scale it by pinching, applying both to this
 * object's own transform. It also moves that transform to poses from the build data when the
 * blocks behaviour enters a merge, a split, a change between inverted and upright layers, or build
 * completion. SetTransform either snaps at once or sets needMove, after which FixedUpdate eases
 * toward the target through AnimationUpdate until it reports arrival. Whenever a pose is reached,
 * ResetScale recomputes the pinch limits from the new scale and OnTouchRecoverEnd is raised.
 * Gestures that start over a UI object are ignored, and a gesture that starts while idle raises
 * TouchChange.
 */
using System;
using BitBenderGames;
using UnityEngine;
using UnityEngine.Events;
namespace torderex.cybevan.Blocks
{
    public class torderex_BlocksTouch : torderex_BlocksView
    {
        /// <summary>
        /// The current gesture: a drag that starts off the UI sets Rotate, and finger up sets it
        /// back to Null.
        /// </summary>
        public enum TouchType
        {
            Null,
            Rotate,
            Scale
        }

        /// <summary>
        /// Rate passed to AnimationUpdate on every FixedUpdate while a transition runs.
        /// </summary>
        public float aniSpeed = 0.2f;

        /// <summary>
        /// Set by a transitioned SetTransform or by the Location command; cleared once the pose is
        /// reached.
        /// </summary>
        private bool needMove;

        private Vector3 targetPos = Vector3.zero;
        private Quaternion targetRot = Quaternion.identity;
        private Vector3 targetSca = Vector3.one;

        private Transform targetObj;

        /// <summary>
        /// Degrees of turn per full screen width or height of drag.
        /// </summary>
        private float rotateSpeed = 300;
        public float scaleSpeed = 5;
        /// <summary>
        /// Multiples of the scale at the last pose; ResetScale turns them into maxScaleValue and
        /// minScaleValue.
        /// </summary>
        public float maxScaleMultiple = 3;
        public float minScaleMultiple = 0.3f;
        /// <summary>
        /// Bounds on scaleValue, the summed pinch change; the initial ±10 apply until the first
        /// ResetScale.
        /// </summary>
        private float maxScaleValue = 10;
        private float minScaleValue = -10;

        private torderex_BlocksBehaviour bv;
        private TouchType touchType;

        private float nowAngleY;

        private Vector2 position;

        /// <summary>
        /// Drag offset since drag start, normalised by screen size. last keeps the previous update,
        /// so each update rotates only by the difference.
        /// </summary>
        private Vector2 last;
        private Vector2 now;

        private GameObject uiObj;

        public void SetTransform(Vector3 pos, Vector3 rot, Vector3 sca, bool transition = true)
        {
            targetPos = pos;
            targetRot = Quaternion.Euler(rot);
            targetSca = sca;

            if (transition)
            {
                needMove = true;
            }
            else
            {
                transform.localPosition = targetPos;
                transform.localRotation = targetRot;
                transform.localScale = targetSca;
                // Pinch limits are taken from the scale just applied.
                ResetScale();
            }

            // With a transition it is raised from FixedUpdate, once the pose is reached.
            if (!transition && torderex_BlocksAnimationEvent.OnTouchRecoverEnd != null)
                torderex_BlocksAnimationEvent.OnTouchRecoverEnd();
        }
        void ResetScale()
        {
            scaleValue = 0;
            // Example: localScale.x 2 with multiples 3 and 0.3 gives maxScaleValue 4 and
            // minScaleValue -1.4, so pinching keeps x between 0.6 and 6, which is 0.3 to 3 times
            // the pose scale.
            maxScaleValue = (transform.localScale.x * (maxScaleMultiple - 1));
            minScaleValue = (transform.localScale.x * (minScaleMultiple - 1));
        }
        void RecoverView()
        {
            // Animates back to the last target pose without changing that pose.
            needMove = true;
        }

        void Start()
        {

            targetObj = transform;

            TouchInputController.Instan.OnDragStart += touchController_OnDragStart;
            TouchInputController.Instan.OnDragUpdate += touchController_OnDragUpdate;
            TouchInputController.Instan.OnFingerUp += touchController_OnFingerUp;
            TouchInputController.Instan.OnPinchStart += Instan_OnPinchStart;
            TouchInputController.Instan.OnPinchUpdate += touchController_OnPinchUpdate;

            // The Location command returns the view to the last pose given to SetTransform.
            torderex_BlocksCommandEvent.Location += RecoverView;

        }
        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (TouchInputController.Instan != null)
            {
                TouchInputController.Instan.OnDragStart -= touchController_OnDragStart;
                TouchInputController.Instan.OnDragUpdate -= touchController_OnDragUpdate;
                TouchInputController.Instan.OnFingerUp -= touchController_OnFingerUp;
                TouchInputController.Instan.OnPinchStart -= Instan_OnPinchStart;
                TouchInputController.Instan.OnPinchUpdate -= touchController_OnPinchUpdate;
            }

            torderex_BlocksCommandEvent.Location -= RecoverView;
        }

        void InvokeEvent()
        {
            // TouchChange is raised only while no transition runs and this object is the parent of
            // the sculpt's transform.
            if (!needMove && transform == bv.SculptT.parent)
            {
                if (torderex_BlocksCommandEvent.TouchChange != null)
                    torderex_BlocksCommandEvent.TouchChange();
            }
        }

        public override void torderex_OnSculptInited(torderex_BlocksBehaviour blocksBv)
        {
            bv = blocksBv;
        }
        void SetMergerTarget(torderex_BlocksBehaviour blocksBv)
        {
            BlocksModelData.Part mdPart = blocksBv.CurrentModelPartData;
            // The build data part is looked up by the model part's partIndex, so BuildData.parts
            // needs an entry at that index.
            BlocksBuildData.Part bdPart = blocksBv.BuildData.parts[mdPart.partIndex];
            SetTransform(bdPart.mergerRootPos, bdPart.mergerRootRot, bdPart.mergerRootSca, true);
        }
        public override void torderex_OnQuitMerger(torderex_BlocksBehaviour blocksBv)
        {
            BlocksModelData.Part mdPart = blocksBv.CurrentModelPartData;
            BlocksBuildData.Part bdPart = blocksBv.BuildData.parts[mdPart.partIndex];
            SetTransform(bdPart.stepRootPos, bdPart.stepRootRot, bdPart.StepRootSca, true);
        }
        public override void torderex_OnSplitCurrentPart(torderex_BlocksBehaviour blocksBv)
        {
            BlocksModelData.Part mdPart = blocksBv.CurrentModelPartData;
            BlocksBuildData bdData = blocksBv.BuildData;
            BlocksBuildData.Part bdPart = bdData.parts[mdPart.partIndex];

            //先前往下一组成品的进入拼装位置
            int nextPartIndex = mdPart.partIndex + 1;
            // For the last part there is no next merge pose, so the transform stays where it is.
            if (nextPartIndex < bdData.parts.Count)
            {
                BlocksBuildData.Part nextbdPart = bdData.parts[nextPartIndex];
                SetTransform(nextbdPart.mergerRootPos, nextbdPart.mergerRootRot, nextbdPart.mergerRootSca, true);
            }
        }

        /// <summary>
        /// 返回上一层
        /// </summary>
        /// <param name="blocksBv"></param>
        public override void torderex_OnReturnLastLayer(torderex_BlocksBehaviour blocksBv)
        {
            int currentStepIndex = blocksBv.CurrentModelPartData.currentStepIndex;
            int nextLayerIndex = currentStepIndex + 1;

            // Runs only when a step after the current one exists. A step's inversion is read from
            // its first particle, so both steps need at least one particle.
            if (nextLayerIndex < blocksBv.CurrentModelPartData.steps.Count)
            {
                BlocksModelData.Step curLayer = blocksBv.CurrentModelPartData.steps[currentStepIndex];
                BlocksModelData.Step nextLayer = blocksBv.CurrentModelPartData.steps[nextLayerIndex];
                bool iCurInv = curLayer.particles[0].isInversion;
                bool iNextInv = nextLayer.particles[0].isInversion;
                // Moves only when the two steps differ in inversion. Going back picks the pose by
                // the current step's flag, the opposite choice to torderex_OnLayerComplete.
                if (iCurInv != iNextInv)
                {
                    BlocksModelData.Part mdPart = blocksBv.CurrentModelPartData;
                    BlocksBuildData.Part bdPart = blocksBv.BuildData.parts[mdPart.partIndex];
                    if (iCurInv)
                    {
                        SetTransform(bdPart.stepInversionRootPos, bdPart.stepInversionRootRot, bdPart.StepInversionRootSca, true);
                    }
                    else
                    {
                        SetTransform(bdPart.stepRootPos, bdPart.stepRootRot, bdPart.StepRootSca, true);
                    }
                }
            }
        }

        public override void torderex_OnLayerComplete(torderex_BlocksBehaviour blocksBv)
        {
            int currentStepIndex = blocksBv.CurrentModelPartData.currentStepIndex;
            int nextLayerIndex = currentStepIndex + 1;
            if (nextLayerIndex < blocksBv.CurrentModelPartData.steps.Count)
            {
                BlocksModelData.Step curLayer = blocksBv.CurrentModelPartData.steps[currentStepIndex];
                BlocksModelData.Step nextLayer = blocksBv.CurrentModelPartData.steps[nextLayerIndex];
                bool iCurInv = curLayer.particles[0].isInversion;
                bool iNextInv = nextLayer.particles[0].isInversion;
                if (iCurInv != iNextInv)
                {
                    BlocksModelData.Part mdPart = blocksBv.CurrentModelPartData;
                    BlocksBuildData.Part bdPart = blocksBv.BuildData.parts[mdPart.partIndex];
                    // Going forward picks the pose that matches the next step: the inversion pose
                    // if the next step is inverted, otherwise the normal step pose.
                    if (iNextInv)
                    {
                        SetTransform(bdPart.stepInversionRootPos, bdPart.stepInversionRootRot, bdPart.StepInversionRootSca, true);
                    }
                    else
                    {
                        SetTransform(bdPart.stepRootPos, bdPart.stepRootRot, bdPart.StepRootSca, true);
                    }
                }
            }
        }
        public override void torderex_OnStartSplitCurrentPart(torderex_BlocksBehaviour blocksBv)
        {
            // Starting a split and starting to merge the next part both move to the current part's
            // merger pose.
            SetMergerTarget(blocksBv);
        }
        public override void torderex_OnStartMergerNextPart(torderex_BlocksBehaviour blocksBv)
        {
            SetMergerTarget(blocksBv);
        }
        public override void torderex_OnBuildComplete(torderex_BlocksBehaviour blocksBv)
        {
            BlocksBuildData bdData = blocksBv.BuildData;
            SetTransform(bdData.completePos, bdData.completeRot, bdData.completeSca, true);
        }

        void FixedUpdate()
        {
            if (needMove)
            {
                if (targetObj == null)
                    return;
                // AnimationUpdate returns false once the target is reached, which ends the
                // transition, recomputes the pinch limits and raises the recover-end event.
                if (!AnimationUpdate(targetObj, targetPos, targetRot, targetSca, aniSpeed))
                {
                    needMove = false;
                    ResetScale();
                    if (torderex_BlocksAnimationEvent.OnTouchRecoverEnd != null)
                        torderex_BlocksAnimationEvent.OnTouchRecoverEnd();
                }
            }
        }

        void touchController_OnFingerUp()
        {
            touchType = TouchType.Null;
        }

        void touchController_OnDragUpdate(Vector3 dragPosStart, Vector3 dragPosCurrent, Vector3 correctionOffset)
        {
            if (touchType == TouchType.Rotate)
            {
                // Example: a drag a tenth of the screen width to the right gives now.x 0.1, and
                // with last.x 0 the sculpt turns (0 - 0.1) * 300 = -30 degrees about world up.
                // Vertical motion turns it about its own right axis.
                float x = (dragPosCurrent.x - dragPosStart.x) / Screen.width;
                float y = (dragPosCurrent.y - dragPosStart.y) / Screen.height;
                now.x = x;
                now.y = y;

                float delY = (now.y - last.y) * rotateSpeed;
                nowAngleY += delY;
                transform.Rotate(Vector3.up, (last.x - now.x) * rotateSpeed, Space.World);
                transform.Rotate(Vector3.right, delY, Space.Self);

                last = now;
            }
        }

        void touchController_OnDragStart(Vector3 pos)
        {
            Debug.Log("a");
            // A drag that starts over a UI object returns before Rotate is set, so after a finger
            // up its updates rotate nothing.
            if (TouchUtils.IsPointerOverUIObject(pos, out uiObj))
                return;
            touchType = TouchType.Rotate;
            // Zeroed because dragPosStart stays fixed for the whole drag; now then holds the total
            // offset, and the first update rotates by that offset alone.
            now = Vector2.zero;
            last = Vector2.zero;
            Debug.Log("touchController_OnDragStart*********************");
            InvokeEvent();
        }
        void Instan_OnPinchStart(Vector3 pinchCenter, float pinchDistance)
        {
            Debug.Log("b");
            if (TouchUtils.IsPointerOverUIObject(pinchCenter, out uiObj))
                return;
            // Baseline for the first pinch update; a pinch that starts over UI keeps the old
            // baseline.
            lastPinchDistance = pinchDistance;
            Debug.Log("Instan_OnPinchStart*********************");
            InvokeEvent();

        }

        private float scaleValue;
        private float lastPinchDistance;

        void touchController_OnPinchUpdate(Vector3 pinchCenter, float pinchDistance, float pinchStartDistance)
        {
            // Pinch updates over UI are dropped without moving the baseline.
            if (TouchUtils.IsPointerOverUIObject(pinchCenter, out uiObj))
                return;
            // The distance change since the previous update, times scaleSpeed, is added to
            // scaleValue. Example: a change of 0.04 with scaleSpeed 5 adds 0.2 to every axis.
            float delScale = (pinchDistance - lastPinchDistance) * scaleSpeed;
            scaleValue += delScale;
            // A step that would push the total past either limit is undone, and the scale is left
            // as it was.
            if (scaleValue <= maxScaleValue && scaleValue >= minScaleValue)
            {
                transform.localScale += Vector3.one * delScale;
            }
            else
            {
                scaleValue -= delScale;
            }

            // The baseline advances even for a rejected step, so the next step is measured from
            // the current distance.
            lastPinchDistance = pinchDistance;
        }
    }

}
