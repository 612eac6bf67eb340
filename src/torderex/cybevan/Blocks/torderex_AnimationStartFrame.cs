/*
 * Drives the build view by snapping transforms at once for each build event, with no interpolation
 * in this class. OnStartBuild hides every part, detaches them from the sculpt, and moves the
 * sculpt under this object with an identity local pose. Later events attach a part to the sculpt,
 * detach it, or show and hide it as it enters, completes, merges or splits. Each event can also
 * push a root pose from the build data to the sibling touch component. OnSkipTo rebuilds the whole
 * layout for a target state from the data alone, so it does not depend on the earlier events
 * having run.
 */
using UnityEngine;

namespace torderex.cybevan.Blocks
{
	[RequireComponent(typeof(torderex_BlocksTouch))]
	public class torderex_AnimationStartFrame : torderex_BlocksView
	{
		/// <summary>
		/// Cached in OnStartBuild; OnSkipTo fetches it again if that has not happened yet.
		/// </summary>
		private torderex_BlocksTouch touch;
		
		public override void torderex_OnStartBuild(torderex_BlocksBehaviour blocksBv)
		{
			touch = GetComponent<torderex_BlocksTouch>();
			Transform sculptGo = blocksBv.SculptT;
			BlocksBuildData buildData = blocksBv.BuildData;
			var partsT = blocksBv.PartsT;
			//讓零件隱藏 且和建構器物件斷開
			for (int i = 0; i < partsT.Count; ++i)
			{
				// Parts are hidden and unparented before the sculpt is re-homed below, so moving
				// the sculpt does not carry them along.
				SetModelActive(partsT[i], false);
				partsT[i].parent = null;
			}
			// The touch starts at the completed-model pose taken from the build data.
			touch.SetTransform(buildData.completePos, buildData.completeRot, buildData.completeSca, false);
			//讓建構器跑到主角實體身上
			sculptGo.transform.parent = transform;
			// An identity local pose makes the sculpt coincide exactly with this object.
			sculptGo.localPosition = Vector3.zero;
			sculptGo.localEulerAngles = Vector3.zero;
			sculptGo.localScale = Vector3.one;
		}
		
		//此步驟結束,欲進入前步驟,有逆轉回到前步驟
		public override void torderex_OnReturnLastPart(torderex_BlocksBehaviour blocksBv)
		{
			BlocksModelData.Part modelPart = blocksBv.CurrentModelPartData;
			BlocksBuildData.Part buildPart = blocksBv.BuildData.parts[modelPart.partIndex];
			Transform partObj = blocksBv.CurrentPartT;
			// A step whose first particle is flagged isInversion uses the inversion root pose, so
			// every step needs at least one particle. OnSkipTo makes the same choice.
			if (modelPart.steps[modelPart.currentStepIndex].particles[0].isInversion)
			{
				touch.SetTransform(buildPart.stepInversionRootPos, buildPart.stepInversionRootRot, buildPart.StepInversionRootSca, false);
			}
			else
			{
				touch.SetTransform(buildPart.stepRootPos, buildPart.stepRootRot, buildPart.StepRootSca, false);
			}
			partObj.parent = blocksBv.SculptT;
			SetModelActive(partObj, true);
		}
	
		public override void torderex_OnLastStep(torderex_BlocksBehaviour blocksBv)
		{
			Transform sculptObj = blocksBv.SculptT;
			Transform partObj = blocksBv.CurrentPartT;
			// The parent is assigned only when it differs, so calling this repeatedly is harmless.
			if (partObj.parent != sculptObj)
			{
				partObj.parent = sculptObj;
			}
		}
		
		
		
		//準備離開目前零件
		public override void torderex_OnQuitCurrentPart(torderex_BlocksBehaviour blocksBv)
		{
			Transform partObj = blocksBv.CurrentPartT;
			// Hidden and detached, so the part no longer follows the sculpt until OnEnterNextPart
			// or OnReturnLastPart attaches it again.
			SetModelActive(partObj, false);
			partObj.parent = null;
		}
		//進入下個零件
		public override void torderex_OnEnterNextPart(torderex_BlocksBehaviour blocksBv)
		{
			Transform sculptT = blocksBv.SculptT;
			Transform partT = blocksBv.CurrentPartT;
			BlocksModelData.Part modelPart = blocksBv.CurrentModelPartData;
			BlocksBuildData.Part buildPart = blocksBv.BuildData.parts[modelPart.partIndex];
			touch.SetTransform(buildPart.focusRootPos, buildPart.focusRootRot, buildPart.focusRootSca, false);
			// position and rotation are world values. Setting them before parenting, along with
			// localScale while the part is still unparented, places the part at the minimap pose;
			// assigning parent keeps that world pose.
			partT.position = buildPart.minmapPos;
			partT.rotation = Quaternion.Euler(buildPart.minmapRot);
			partT.localScale = buildPart.minmapSca;
			partT.parent = sculptT;
			ResetPart(partT, modelPart);
		}
		//開始建構零件
		public override void torderex_OnStartBuildPart(torderex_BlocksBehaviour blocksBv)
		{
			BlocksModelData.Part modelPart = blocksBv.CurrentModelPartData;
			BlocksBuildData.Part buildPart = blocksBv.BuildData.parts[modelPart.partIndex];
			Transform partObj = blocksBv.CurrentPartT;
			touch.SetTransform(buildPart.stepRootPos, buildPart.stepRootRot, buildPart.StepRootSca, false);
			// The touch moves to the step root pose while the part itself is hidden.
			SetModelActive(partObj, false);
		}
		
		//零件完成
		public override void torderex_OnPartComplete(torderex_BlocksBehaviour blocksBv)
		{
			BlocksModelData modelData = blocksBv.ModelData;
			BlocksModelData.Part modelPart = blocksBv.CurrentModelPartData;
			Transform partObj = blocksBv.CurrentPartT;
			ResetPart(partObj, blocksBv.CurrentModelPartData);
			// Only the final part stays under the sculpt. With 3 parts, indexes 0 and 1 are
			// detached and index 2 stays attached.
			if (modelPart.partIndex < modelData.parts.Count - 1)
			{
				partObj.parent = null;
			}
		}
		//進入合併階段
		public override void torderex_OnEnterMerger(torderex_BlocksBehaviour blocksBv)
		{
			Transform sculptT = blocksBv.SculptT;
			Transform partT = blocksBv.CurrentPartT;
			BlocksModelData.Part modelPart = blocksBv.CurrentModelPartData;
			var buildData = blocksBv.BuildData;
			// Merging uses the previous part's merger root pose, so the first part (index 0)
			// changes nothing here.
			int lastPartIndex = modelPart.partIndex-1;
			if (lastPartIndex >= 0)
			{
				BlocksBuildData.Part buildPart = buildData.parts[lastPartIndex];
				// The part is not a child of the sculpt while the touch pose changes. It is
				// attached again straight afterwards.
				partT.parent = null;
				touch.SetTransform(buildPart.mergerRootPos, buildPart.mergerRootRot, buildPart.mergerRootSca, false);
				partT.parent = sculptT;
			}
		}
		
		//開始合併下零件
		public override void torderex_OnStartMergerNextPart(torderex_BlocksBehaviour blocksBv)
		{
			Transform sculptT = blocksBv.SculptT;
			Transform partObj = blocksBv.CurrentPartT;
			SetModelActive(partObj, true);
			partObj.parent = sculptT;
		}
		
		//分割目前零件
		public override void torderex_OnSplitCurrentPart(torderex_BlocksBehaviour blocksBv)
		{
			Transform partObj = blocksBv.CurrentPartT;
			SetModelActive(partObj, false);
			partObj.parent = null;
		}
		//閃退
		public override void torderex_OnQuitBuildComplete(torderex_BlocksBehaviour blocksBv)
		{
			// The current part is detached only when the model has exactly one part; multi-part
			// models are left as they are.
			if (blocksBv.ModelData.parts.Count == 1)
			{
				blocksBv.CurrentPartT.parent = null;
			}
		}
		
		public override void torderex_OnSkipTo(torderex_BlocksBehaviour blocksBv)
		{
			// OnSkipTo may be the first event this component receives, before OnStartBuild has
			// cached the touch component.
			if (touch == null)
			{
				touch = GetComponent<torderex_BlocksTouch>();
			}
			
			var modelData = blocksBv.ModelData;
			var modelPart = blocksBv.CurrentModelPartData;
			var buildPart = blocksBv.BuildData.parts[modelPart.partIndex];
			var sculptT = blocksBv.SculptT;
			var partT = blocksBv.CurrentPartT;
			var partsT = blocksBv.PartsT;
			
			//回到主角實體身上
			if (sculptT.parent != transform)
			{
				sculptT.parent = transform;
				sculptT.localPosition = Vector3.zero;
				sculptT.localEulerAngles = Vector3.zero;
				sculptT.localScale = Vector3.one;
			}
			
			//下個步驟
			if (blocksBv.SkipToState == BlocksState.NextStep)
			{
				// As in OnReturnLastPart, the current step's first particle decides between the
				// inversion and normal step root pose.
				if (modelPart.steps[modelPart.currentStepIndex].particles[0].isInversion)
				{
					touch.SetTransform(buildPart.stepInversionRootPos, buildPart.stepInversionRootRot, buildPart.StepInversionRootSca, false);
				}
				else
				{
					touch.SetTransform(buildPart.stepRootPos, buildPart.stepRootRot, buildPart.StepRootSca, false);
				}
				
				for (int i=0; i<partsT.Count; ++i)
				{
					// partsT is matched by reference against the current part. Only that part
					// stays attached to the sculpt, at the focus pose of the current step.
					if (partsT[i] == partT)
					{
						partsT[i].parent = sculptT;
						partsT[i].localPosition  = modelPart.steps[modelPart.currentStepIndex].focusPartPos;
						partsT[i].localEulerAngles = modelPart.steps[modelPart.currentStepIndex].focusPartRot;
						partsT[i].localScale = modelPart.steps[modelPart.currentStepIndex].focusPartSca;
						
						// The part needs one child per step. Children 0 through currentStepIndex
						// are shown and later ones hidden; with currentStepIndex 2 and 5 steps,
						// children 0, 1 and 2 show.
						for (int j=0; j<modelPart.steps.Count; ++j)
						{
							var stepT = partT.GetChild(j);
							if (j <= modelPart.currentStepIndex)
							{
								SetModelActive(stepT, true);
							}
							else
							{
								SetModelActive(stepT, false);
							}
						}
						continue;
					}
					else
					{
						// With no parent these local values act as world values. Every other part
						// receives the current part's minimap pose and is hidden.
						partsT[i].parent = null;
						partsT[i].localPosition = buildPart.minmapPos;
						partsT[i].localEulerAngles = buildPart.minmapRot;
						partsT[i].localScale = buildPart.minmapSca;
						
						SetModelActive(partsT[i], false);
					}
				}
			}
			//下個零件合併
			else if (blocksBv.SkipToState == BlocksState.StartMergerNextPart)
			{
				touch.SetTransform(buildPart.mergerRootPos, buildPart.mergerRootRot, buildPart.mergerRootSca, false);
				
				// partsT and modelData.parts are indexed together, so both lists must hold the
				// parts in the same order.
				for (int i=0; i<partsT.Count; ++i)
				{
					// With 4 parts and partIndex 1: part 0 is detached and hidden, part 1 sits at
					// mergerPos, and parts 2 and 3 sit at their defaultPos.
					if (i>modelPart.partIndex)
					{
						partsT[i].parent = sculptT;
						partsT[i].localPosition = modelData.parts[i].defaultPos;
						partsT[i].localEulerAngles = Vector3.zero;
						partsT[i].localScale = Vector3.one;
						
						SetModelActive(partsT[i], true);
					}
					else if (i == modelPart.partIndex)
					{
						partsT[i].parent = sculptT;
						partsT[i].localPosition = buildPart.mergerPos;
						partsT[i].localEulerAngles = Vector3.zero;
						partsT[i].localScale = Vector3.one;
						
						SetModelActive(partsT[i], true);
					}
					else
					{
						partsT[i].parent = null;
						partsT[i].localPosition = buildPart.minmapPos;
						partsT[i].localEulerAngles = buildPart.minmapRot;
						partsT[i].localScale = buildPart.minmapSca;
						
						SetModelActive(partsT[i], false);
					}
				}
			}
			else if (blocksBv.SkipToState == BlocksState.BuildComplete)
			{
				// Every part goes to its default position under the sculpt and is shown. Any other
				// SkipToState only re-homes the sculpt.
				touch.SetTransform(buildPart.mergerRootPos, buildPart.mergerRootRot, buildPart.mergerRootSca, false);
				
				for (int i=0; i<partsT.Count; ++i)
				{
					partsT[i].parent = sculptT;
					partsT[i].localPosition = modelData.parts[i].defaultPos;
					partsT[i].localEulerAngles = Vector3.zero;
					partsT[i].localScale = Vector3.one;
					
					SetModelActive(partsT[i], true);
				}
			}
		}
	}
}
