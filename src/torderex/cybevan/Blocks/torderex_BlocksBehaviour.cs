/*
 * Drives a model's build as a state machine. Start loads the sculpt chosen in the catalogue,
 * numbers its parts, steps and pieces, creates the sculpt through BlocksLibrary and subscribes to
 * the command and animation events. Step commands go to Next or Previous, which move between
 * stages; each stage is set in CurrentState and announced to every registered view through Raise.
 * While waiting is set, commands are dropped until an animation event clears it. Parts are built
 * from first to last, then placed one at a time downwards until part 0 completes the build, and
 * going back undoes these stages in reverse. Each step or merger spot reached is saved to
 * PlayerPrefs as "state,part,step" under a key per sculpt name, which SkipTo reads to resume.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace torderex.cybevan.Blocks
{
    /// <summary>
    /// The building flow: builds the chosen sculpt, raises the views' callbacks in order as the build
    /// goes forward and back, and saves the point reached for each sculpt.
    /// </summary>
    public class torderex_BlocksBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Static, and changed only through AddView and RemoveView; Raise calls every view in it.
        /// </summary>
        private static List<torderex_BlocksView> views = new List<torderex_BlocksView>();

        /// <summary>
        /// The offer to continue where the sculpt was left, shown when a point is saved.
        /// </summary>
        public GameObject skipToPanel;

        public Transform SculptT { get; private set; }
        public List<Transform> PartsT { get; private set; }
        public BlocksSculptData SculptData { get; private set; }
        public BlocksBuildData BuildData { get; private set; }
        public BlocksModelData ModelData { get; private set; }
        /// <summary>
        /// Both read through partIndex and are valid only after Start has set ModelData and PartsT.
        /// </summary>
        public BlocksModelData.Part CurrentModelPartData { get { return ModelData.parts[partIndex]; } }
        public Transform CurrentPartT { get { return PartsT[partIndex]; } }
        public BlocksState CurrentState { get; private set; }
        public BlocksState SkipToState { get; private set; }
        /// <summary>
        /// True from EnterMerger, or from a skip to a merger spot, until the build completes or the
        /// merge is backed out of.
        /// </summary>
        public bool IsMergering { get; private set; }

        /// <summary>
        /// Stages reached: 0 before part 0, i + 1 on part i, parts + 1 merging, parts + 2 complete.
        /// </summary>
        public int Progress { get; private set; }

        /// <summary>
        /// The part being built, or the one being placed while merging.
        /// </summary>
        private int partIndex;

        /// <summary>
        /// An animation that the flow waits for is playing; steps are ignored until it ends.
        /// </summary>
        private bool waiting;

        /// <summary>
        /// One key per sculpt name.
        /// </summary>
        private string SaveKey { get { return "torderex_SkipTo_" + SculptData.sculptName; } }

        public static void AddView(torderex_BlocksView view)
        {
            views.Add(view);
        }

        public static void RemoveView(torderex_BlocksView view)
        {
            views.Remove(view);
        }

        void Start()
        {
            // BlocksBuildManager.CurrentSelectData must be set before this scene starts.
            SculptData = BlocksBuildManager.CurrentSelectData;
            BuildData = SculptData.buildData;
            ModelData = BuildData.modelData;
            // Every load renumbers parts, steps and pieces and sets each part back to step 0;
            // MarkStep later finds a piece as child particleOfIndex of its step's transform.
            for (int i = 0; i < ModelData.parts.Count; i++)
            {
                BlocksModelData.Part part = ModelData.parts[i];
                part.partIndex = i;
                part.currentStepIndex = 0;
                for (int j = 0; j < part.steps.Count; j++)
                {
                    for (int k = 0; k < part.steps[j].particles.Count; k++)
                    {
                        part.steps[j].particles[k].stepOfIndex = j;
                        part.steps[j].particles[k].particleOfIndex = k;
                    }
                }
            }
            // The sculpt's children are taken as the parts in order, so child i must belong to
            // parts[i], and step j must be child j of its part.
            SculptT = BlocksLibrary.CreateSculpt(ModelData).transform;
            PartsT = new List<Transform>();
            for (int i = 0; i < SculptT.childCount; i++)
            {
                PartsT.Add(SculptT.GetChild(i));
            }

            // Subscribed in Start, after the opening show's own skip handler.
            torderex_BlocksCommandEvent.SkipBornAnimation += StartBuild;
            torderex_BlocksCommandEvent.SkipContinue += CloseSkipTo;
            torderex_BlocksCommandEvent.UIControlStep += ControlStep;
            torderex_BlocksCommandEvent.VoiceControlStep += ControlStep;
            torderex_BlocksAnimationEvent.OnBornAniPlayEnd += OnBornAniPlayEnd;
            torderex_BlocksAnimationEvent.OnPartCompletePlayEnd += OnPartCompletePlayEnd;
            torderex_BlocksAnimationEvent.OnEnterMergerPlayEnd += OnEnterMergerPlayEnd;
            torderex_BlocksAnimationEvent.OnStartMergerNextPartPlayEnd += OnStartMergerNextPartPlayEnd;
            torderex_BlocksAnimationEvent.OnMergerNextPartPlayEnd += OnMergerNextPartPlayEnd;

            if (skipToPanel != null)
            {
                // The offer shows only when a point is saved under this sculpt's key.
                skipToPanel.SetActive(PlayerPrefs.HasKey(SaveKey));
            }
            // StartBuild accepts only this state, so the skip button and the end of the opening
            // show can each start the build, but only the first to arrive does.
            Raise(BlocksState.SculptInited, v => v.torderex_OnSculptInited(this));
            // Key mode has no opening show.
            if (BuildData.keyMode)
            {
                StartBuild();
            }
        }

        void OnDestroy()
        {
            // The events are static, so without this a destroyed behaviour would still receive
            // commands.
            torderex_BlocksCommandEvent.SkipBornAnimation -= StartBuild;
            torderex_BlocksCommandEvent.SkipContinue -= CloseSkipTo;
            torderex_BlocksCommandEvent.UIControlStep -= ControlStep;
            torderex_BlocksCommandEvent.VoiceControlStep -= ControlStep;
            torderex_BlocksAnimationEvent.OnBornAniPlayEnd -= OnBornAniPlayEnd;
            torderex_BlocksAnimationEvent.OnPartCompletePlayEnd -= OnPartCompletePlayEnd;
            torderex_BlocksAnimationEvent.OnEnterMergerPlayEnd -= OnEnterMergerPlayEnd;
            torderex_BlocksAnimationEvent.OnStartMergerNextPartPlayEnd -= OnStartMergerNextPartPlayEnd;
            torderex_BlocksAnimationEvent.OnMergerNextPartPlayEnd -= OnMergerNextPartPlayEnd;

            if (SculptT != null)
            {
                // Outlines and the stud preview are taken down first.
                ClearStep();
                // Parts set aside by the views go back under the sculpt so that every piece is given back.
                foreach (var partT in PartsT)
                {
                    partT.parent = SculptT;
                }
                BlocksLibrary.DestroySculpt(SculptT.gameObject);
            }
        }

        /// <summary>
        /// Continues where the sculpt was left: at the saved step, merge stage or complete build.
        /// </summary>
        public void SkipTo()
        {
            // Does nothing before Start or when no point is saved.
            if (SculptT == null || !PlayerPrefs.HasKey(SaveKey))
            {
                return;
            }
            // The point reads "state,part,step"; "NextStep,1,3" resumes part 1 at step 3.
            string[] point = PlayerPrefs.GetString(SaveKey).Split(',');
            SkipToState = (BlocksState)Enum.Parse(typeof(BlocksState), point[0]);
            partIndex = int.Parse(point[1]);
            CurrentModelPartData.currentStepIndex = int.Parse(point[2]);
            CloseSkipTo();
            // Whatever the current stage showed is taken down and any wait is dropped before the
            // saved stage is raised.
            ClearStep();
            ResetMergeGuide();
            waiting = false;
            // Only a saved merger spot counts as merging; a saved BuildComplete does not.
            IsMergering = SkipToState == BlocksState.StartMergerNextPart;
            // Progress is set here rather than raised with Max: with 3 parts, "NextStep,1,3" gives
            // 2, a merger spot gives 4 and a complete build gives 5.
            if (SkipToState == BlocksState.NextStep)
            {
                Progress = partIndex + 1;
            }
            else
            {
                Progress = ModelData.parts.Count + (IsMergering ? 1 : 2);
            }
            // Views get the saved state through the single OnSkipTo callback rather than the
            // stage's own one.
            Raise(SkipToState, v => v.torderex_OnSkipTo(this));
            if (SkipToState == BlocksState.NextStep)
            {
                MarkStep();
            }
            else if (IsMergering)
            {
                ShowMergeGuide();
            }
        }

        private void CloseSkipTo()
        {
            if (skipToPanel != null)
            {
                skipToPanel.SetActive(false);
            }
        }

        private void Raise(BlocksState state, Action<torderex_BlocksView> callback)
        {
            // The state is set before the callbacks so views can read it; the list is copied so a
            // view may add or remove views while being called.
            CurrentState = state;
            foreach (var view in views.ToArray())
            {
                callback(view);
            }
        }

        private void StartBuild()
        {
            // Later skips or animation ends are ignored once the build has started.
            if (CurrentState != BlocksState.SculptInited)
            {
                return;
            }
            Raise(BlocksState.StartBuild, v => v.torderex_OnStartBuild(this));
            EnterPart(0);
        }

        private void EnterPart(int index)
        {
            partIndex = index;
            Raise(BlocksState.EnterNextPart, v => v.torderex_OnEnterNextPart(this));
            // Max keeps the highest stage reached: after reaching part 2 (Progress 3), going back
            // to part 1 leaves it at 3.
            Progress = Math.Max(Progress, index + 1);
        }

        private void EnterStep(int stepIndex)
        {
            CurrentModelPartData.currentStepIndex = stepIndex;
            // The step's pieces are switched on before the views hear of the new step.
            torderex_BlocksView.SetModelActive(CurrentPartT.GetChild(stepIndex), true);
            if (BuildData.keyMode)
            {
                Raise(BlocksState.EnterKeyStep, v => v.torderex_OnEnterKeyStep(this));
            }
            else
            {
                Raise(BlocksState.NextStep, v => v.torderex_OnNextStep(this));
            }
            MarkStep();
        }

        /// <summary>
        /// The states in which a step is marked and waiting to be placed.
        /// </summary>
        private bool AtStep()
        {
            return CurrentState == BlocksState.NextStep || CurrentState == BlocksState.EnterKeyStep || CurrentState == BlocksState.ReturnLastLayer
                || CurrentState == BlocksState.ReturnLastPart || CurrentState == BlocksState.QuitMerger;
        }

        /// <summary>
        /// A part stands at its merger spot, waiting to be placed.
        /// </summary>
        private bool AtMergerSpot()
        {
            return CurrentState == BlocksState.StartMergerNextPart || CurrentState == BlocksState.StartSplitCurrentPart;
        }

        private void ControlStep(bool next)
        {
            // Commands are dropped while an animation runs or before the sculpt exists.
            if (waiting || SculptT == null)
            {
                return;
            }
            if (next)
            {
                Next();
            }
            else
            {
                Previous();
            }
        }

        private void Next()
        {
            BlocksModelData.Part part = CurrentModelPartData;
            if (AtStep())
            {
                // LayerComplete is raised for every finished step, the last one included, before
                // moving on.
                Raise(BlocksState.LayerComplete, v => v.torderex_OnLayerComplete(this));
                if (part.currentStepIndex < part.steps.Count - 1)
                {
                    EnterStep(part.currentStepIndex + 1);
                    return;
                }
                ClearStep();
                // Only a part before the last moves away and reports the end of its animation.
                waiting = partIndex < ModelData.parts.Count - 1;
                Raise(BlocksState.PartComplete, v => v.torderex_OnPartComplete(this));
            }
            else if (CurrentState == BlocksState.EnterNextPart)
            {
                Raise(BlocksState.StartBuildPart, v => v.torderex_OnStartBuildPart(this));
                EnterStep(0);
            }
            else if (CurrentState == BlocksState.PartComplete && ModelData.parts.Count > 1)
            {
                IsMergering = true;
                waiting = true;
                Raise(BlocksState.EnterMerger, v => v.torderex_OnEnterMerger(this));
                Progress = Math.Max(Progress, ModelData.parts.Count + 1);
            }
            else if (CurrentState == BlocksState.PartComplete)
            {
                BuildComplete();
            }
            else if (AtMergerSpot())
            {
                ResetMergeGuide();
                waiting = true;
                Raise(BlocksState.MergerNextPart, v => v.torderex_OnMergerNextPart(this));
            }
        }

        private void Previous()
        {
            BlocksModelData.Part part = CurrentModelPartData;
            // Inside a part, back goes one layer: LastStep is raised on the step being left, and
            // ReturnLastLayer on the earlier one, which is marked again.
            if (AtStep() && part.currentStepIndex > 0)
            {
                ClearStep();
                Raise(BlocksState.LastStep, v => v.torderex_OnLastStep(this));
                part.currentStepIndex--;
                Raise(BlocksState.ReturnLastLayer, v => v.torderex_OnReturnLastLayer(this));
                MarkStep();
            }
            else if ((AtStep() || CurrentState == BlocksState.EnterNextPart) && partIndex > 0)
            {
                ClearStep();
                Raise(BlocksState.QuitCurrentPart, v => v.torderex_OnQuitCurrentPart(this));
                partIndex--;
                ReturnToLastStep(BlocksState.ReturnLastPart, v => v.torderex_OnReturnLastPart(this));
            }
            else if (CurrentState == BlocksState.PartComplete)
            {
                ReturnToLastStep(BlocksState.ReturnLastLayer, v => v.torderex_OnReturnLastLayer(this));
            }
            else if (AtMergerSpot())
            {
                ResetMergeGuide();
                Raise(BlocksState.SplitCurrentPart, v => v.torderex_OnSplitCurrentPart(this));
                partIndex++;
                if (partIndex < ModelData.parts.Count - 1)
                {
                    StartSplit();
                }
                else
                {
                    IsMergering = false;
                    ReturnToLastStep(BlocksState.QuitMerger, v => v.torderex_OnQuitMerger(this));
                }
            }
            else if (CurrentState == BlocksState.BuildComplete)
            {
                Raise(BlocksState.QuitBuildComplete, v => v.torderex_OnQuitBuildComplete(this));
                if (ModelData.parts.Count == 1)
                {
                    ReturnToLastStep(BlocksState.ReturnLastPart, v => v.torderex_OnReturnLastPart(this));
                }
                else
                {
                    IsMergering = true;
                    StartSplit();
                }
            }
        }

        private void ReturnToLastStep(BlocksState state, Action<torderex_BlocksView> callback)
        {
            // Re-entering a part always lands on its last step, which MarkStep outlines and saves.
            CurrentModelPartData.currentStepIndex = CurrentModelPartData.steps.Count - 1;
            Raise(state, callback);
            MarkStep();
        }

        /// <summary>
        /// Takes the current part back out to its merger spot.
        /// </summary>
        private void StartSplit()
        {
            // Unlike StartMerger there is no wait: the guide shows at once, and the spot is saved
            // so SkipTo can return to it.
            Raise(BlocksState.StartSplitCurrentPart, v => v.torderex_OnStartSplitCurrentPart(this));
            ShowMergeGuide();
            Save(BlocksState.StartMergerNextPart);
        }

        private void StartMerger(int index)
        {
            partIndex = index;
            // The guide waits until OnStartMergerNextPartPlayEnd reports that the part has reached
            // its spot.
            waiting = true;
            Raise(BlocksState.StartMergerNextPart, v => v.torderex_OnStartMergerNextPart(this));
            Save(BlocksState.StartMergerNextPart);
        }

        private void BuildComplete()
        {
            IsMergering = false;
            Raise(BlocksState.BuildComplete, v => v.torderex_OnBuildComplete(this));
            Progress = Math.Max(Progress, ModelData.parts.Count + 2);
            // Saving BuildComplete lets SkipTo offer the finished model next time.
            Save(BlocksState.BuildComplete);
        }

        private void OnBornAniPlayEnd(BlocksModelData modelData, Transform sculptT)
        {
            // Acts like pressing skip, and StartBuild's state check stops a second start.
            StartBuild();
        }

        private void OnPartCompletePlayEnd(BlocksModelData.Part modelPart, Transform partT)
        {
            // Events left over from an earlier stage are ignored.
            if (CurrentState != BlocksState.PartComplete)
            {
                return;
            }
            if (modelPart.partIndex == ModelData.parts.Count - 1)
            {
                // The last part stays to be merged; it only ends here when it was still moving.
                torderex_BlocksView.SetModelActive(partT, true);
                return;
            }
            // Earlier parts accept commands again and hand over to the next part.
            waiting = false;
            EnterPart(modelPart.partIndex + 1);
        }

        private void OnEnterMergerPlayEnd(BlocksModelData.Part modelPart, Transform partT)
        {
            if (CurrentState == BlocksState.EnterMerger)
            {
                // Merging starts with the part just before the one the event reports.
                StartMerger(modelPart.partIndex - 1);
            }
        }

        private void OnStartMergerNextPartPlayEnd(Transform partT, BlocksModelData.Part modelPart, BlocksBuildData.Part buildPart)
        {
            // The guide appears, and commands are accepted again, only once the part has reached
            // its spot.
            if (CurrentState == BlocksState.StartMergerNextPart)
            {
                waiting = false;
                ShowMergeGuide();
            }
        }

        private void OnMergerNextPartPlayEnd(BlocksBuildData.Part buildPart, Transform partT)
        {
            if (CurrentState != BlocksState.MergerNextPart)
            {
                return;
            }
            waiting = false;
            // Placing continues down the part list; after part 0 the build is complete.
            if (partIndex > 0)
            {
                StartMerger(partIndex - 1);
            }
            else
            {
                BuildComplete();
            }
        }

        /// <summary>
        /// Outlines the pieces of the step being placed, previews the studs of its first piece and
        /// saves the point reached.
        /// </summary>
        private void MarkStep()
        {
            // The previous step's outlines and preview are removed first.
            ClearStep();
            BlocksModelData.Step step = CurrentModelPartData.steps[CurrentModelPartData.currentStepIndex];
            Transform stepT = CurrentPartT.GetChild(CurrentModelPartData.currentStepIndex);
            foreach (var particle in step.particles)
            {
                BlocksOutline.AddTo(stepT.GetChild(particle.particleOfIndex), particle.type);
            }
            // The stud preview shows only the step's first piece.
            BlocksCast.Cast(step.particles[0], stepT);
            // Saved as NextStep in key mode too, so SkipTo resumes a key step as a normal step.
            Save(BlocksState.NextStep);
        }

        private void ClearStep()
        {
            BlocksOutline.RemoveAll();
            BlocksCast.ResetState();
        }

        private void ShowMergeGuide()
        {
            // The build part and the model part share partIndex.
            BlocksMergeGuide.AddTo(CurrentPartT, BuildData.parts[partIndex], CurrentModelPartData);
            BlocksMergeSeam.AddTo(CurrentPartT, BuildData.parts[partIndex]);
        }

        private void ResetMergeGuide()
        {
            BlocksMergeGuide.ResetState();
            BlocksMergeSeam.ResetState();
        }

        private void Save(BlocksState state)
        {
            // For example, "StartMergerNextPart,1,4" for part 1 while its current step index is 4.
            PlayerPrefs.SetString(SaveKey, state + "," + partIndex + "," + CurrentModelPartData.currentStepIndex);
        }
    }
}
