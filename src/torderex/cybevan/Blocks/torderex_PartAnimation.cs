/*
 * Eases the current part toward a target pose chosen by each build event. Every event handler
 * first calls SwitchPart, which refreshes the cached model and build data only when the current
 * part has changed. The handler then sets a target pose, starts the move and records the state.
 * FixedUpdate advances the move with AnimationUpdate until that returns false, then AnimationEnd
 * raises the completion event that matches the recorded state. Switching parts mid-move snaps the
 * old part to its target first, and fires its end event too.
 */
using UnityEngine;

namespace torderex.cybevan.Blocks
{
	public class torderex_PartAnimation : torderex_BlocksView
	{
		public float aniSpeed = 0.2f;
		
		private bool needMove = false;
		private Vector3 targetPos = Vector3.zero;
		private Quaternion targetRot = Quaternion.identity;
		private Vector3 targetSca = Vector3.one;
		
		private Transform partObj;
		private BlocksBuildData.Part buildPart;
		private BlocksModelData.Part modelPart;
		
		/// <summary>
		/// The build state at the time of the latest event. AnimationEnd uses it to choose which
		/// completion event to raise.
		/// </summary>
		private BlocksState state;
		
		//雙擊 正常順逆返回
		public override void torderex_OnReturnLastPart(torderex_BlocksBehaviour blocksBv)
		{
			if (SwitchPart(ref partObj, blocksBv.CurrentPartT))
			{
				modelPart = blocksBv.CurrentModelPartData;
				buildPart = blocksBv.BuildData.parts[modelPart.partIndex];
			}
			
			//回到上個步驟位置
			BlocksModelData.Step md = modelPart.steps[modelPart.currentStepIndex];
			
			// The target is the focus pose of the current step.
			targetPos = md.focusPartPos;
			targetRot = Quaternion.Euler(md.focusPartRot);
			targetSca= md.focusPartSca;
			
			needMove = true;
			
			state = blocksBv.CurrentState;
		}
		
		//零件完成後 進入下個部分
		public override void torderex_OnEnterNextPart(torderex_BlocksBehaviour blocksBv)
		{
			if (SwitchPart(ref partObj, blocksBv.CurrentPartT))
			{
				modelPart = blocksBv.CurrentModelPartData;
				buildPart = blocksBv.BuildData.parts[modelPart.partIndex];
			}
			
			//回到步驟場景的中心
			targetPos = Vector3.zero;
			targetRot = Quaternion.identity;
			targetSca = Vector3.one;
			
			needMove = true;
			
			state = blocksBv.CurrentState;
		}
		
		//零件完成
		public override void torderex_OnPartComplete(torderex_BlocksBehaviour blocksBv)
		{
			if (SwitchPart(ref partObj, blocksBv.CurrentPartT))
			{
				modelPart = blocksBv.CurrentModelPartData;
				buildPart = blocksBv.BuildData.parts[modelPart.partIndex];
			}
			
			BlocksModelData modelData = blocksBv.ModelData;
			//最後零件不會移動
			if (modelPart.partIndex < modelData.parts.Count-1)
			{
				targetPos = buildPart.minmapPos;
				targetRot = Quaternion.Euler(buildPart.minmapRot);
				targetSca = buildPart.minmapSca;
			
				needMove = true;
			}
			
			state = blocksBv.CurrentState;
		}
		
		//開始建構最後零件
		public override void torderex_OnLastStep(torderex_BlocksBehaviour blocksBv)
		{
			if (SwitchPart(ref partObj, blocksBv.CurrentPartT))
			{
				modelPart = blocksBv.CurrentModelPartData;
				buildPart = blocksBv.BuildData.parts[modelPart.partIndex];
			}
			
			//回到上個步驟位置
			int index = modelPart.currentStepIndex-1;
			if (index >= 0)
			{
				BlocksModelData.Step md = modelPart.steps[index];
				
				targetPos = md.focusPartPos;
				targetRot = Quaternion.Euler(md.focusPartRot);
				targetSca = md.focusPartSca;
				
				needMove = true;
			}
			
			state = blocksBv.CurrentState;
		}
		
		//進入關鍵幀
		public override void torderex_OnEnterKeyStep(torderex_BlocksBehaviour blocksBv)
		{
			if (SwitchPart(ref partObj, blocksBv.CurrentPartT))
			{
				modelPart = blocksBv.CurrentModelPartData;
				buildPart = blocksBv.BuildData.parts[modelPart.partIndex];
			}
			
			//回到上個步驟位置
			BlocksModelData.Step md = modelPart.steps[modelPart.currentStepIndex];
			
			targetPos = md.focusPartPos;
			targetRot = Quaternion.Euler(md.focusPartRot);
			targetSca = md.focusPartSca;
			
			needMove = true;
			
			state = blocksBv.CurrentState;
		}
		
		//進入下個步驟
		public override void torderex_OnNextStep(torderex_BlocksBehaviour blocksBv)
		{
			if (SwitchPart(ref partObj, blocksBv.CurrentPartT))
			{
				modelPart = blocksBv.CurrentModelPartData;
				buildPart = blocksBv.BuildData.parts[modelPart.partIndex];
			}
			
			//回到上個步驟位置
			BlocksModelData.Step md = modelPart.steps[modelPart.currentStepIndex];
			
			targetPos = md.focusPartPos;
			targetRot = Quaternion.Euler(md.focusPartRot);
			targetSca = md.focusPartSca;
			
			needMove = true;
			
			state = blocksBv.CurrentState;
		}
		
		//進入合併
		public override void torderex_OnEnterMerger(torderex_BlocksBehaviour blocksBv)
		{
			if (SwitchPart(ref partObj, blocksBv.CurrentPartT))
			{
				modelPart = blocksBv.CurrentModelPartData;
				buildPart = blocksBv.BuildData.parts[modelPart.partIndex];
			}
			
			//回到零件的實體位置
			targetPos = modelPart.defaultPos;
			targetRot = Quaternion.identity;
			targetSca = Vector3.one;
			
			needMove = true;
			
			state = blocksBv.CurrentState;
		}
		
		//正常順序開始分解目前零件
		public override void torderex_OnStartSplitCurrentPart(torderex_BlocksBehaviour blocksBv)
		{
			if (SwitchPart(ref partObj, blocksBv.CurrentPartT))
			{
				modelPart = blocksBv.CurrentModelPartData;
				buildPart = blocksBv.BuildData.parts[modelPart.partIndex];
			}
			
			//回到合併者的位置
			targetPos = buildPart.mergerPos;
			targetRot = Quaternion.identity;
			targetSca = Vector3.one;
			
			needMove = true;
			
			state = blocksBv.CurrentState;
		}
		
		//正常順序開始合併下零件
		public override void torderex_OnStartMergerNextPart(torderex_BlocksBehaviour blocksBv)
		{
			if (SwitchPart(ref partObj, blocksBv.CurrentPartT))
			{
				modelPart = blocksBv.CurrentModelPartData;
				buildPart = blocksBv.BuildData.parts[modelPart.partIndex];
			}
			
			//把下零件放到零件的合併者的位置
			targetPos = buildPart.mergerPos;
			targetRot = Quaternion.identity;
			targetSca = Vector3.one;
			
			needMove = true;
			
			state = blocksBv.CurrentState;
		}
		
		//正常順序合併下零件時
		public override void torderex_OnMergerNextPart(torderex_BlocksBehaviour blocksBv)
		{
			if (SwitchPart(ref partObj, blocksBv.CurrentPartT))
			{
				modelPart = blocksBv.CurrentModelPartData;
				buildPart = blocksBv.BuildData.parts[modelPart.partIndex];
			}
			
			//回到零件的實體位置
			targetPos = modelPart.defaultPos;
			targetRot = Quaternion.identity;
			targetSca = Vector3.one;
			
			needMove = true;
			
			state = blocksBv.CurrentState;
		}
		
		//分割目前零件
		public override void torderex_OnSplitCurrentPart(torderex_BlocksBehaviour blocksBv)
		{
			if (SwitchPart(ref partObj, blocksBv.CurrentPartT))
			{
				modelPart = blocksBv.CurrentModelPartData;
				buildPart = blocksBv.BuildData.parts[modelPart.partIndex];
			}
			
			//分割完縮小到合併前觀眾看的位置
			targetPos = buildPart.minmapPos;
			targetRot = Quaternion.Euler(buildPart.minmapRot);
			targetSca = buildPart.minmapSca;
			
			needMove = true;
			
			state = blocksBv.CurrentState;
		}
		
		//退出合併 返回
		public override void torderex_OnQuitMerger(torderex_BlocksBehaviour blocksBv)
		{
			if (SwitchPart(ref partObj, blocksBv.CurrentPartT))
			{
				modelPart = blocksBv.CurrentModelPartData;
				buildPart = blocksBv.BuildData.parts[modelPart.partIndex];
			}
			
			BlocksModelData.Step md = modelPart.steps[modelPart.currentStepIndex];
			
			targetPos = md.focusPartPos;
			// Only the position comes from the step focus pose; rotation and scale return to
			// identity.
			targetRot = Quaternion.identity;
			targetSca = Vector3.one;
			
			needMove = true;
			
			state = blocksBv.CurrentState;
		}
		
		private void FixedUpdate()
		{
			if (needMove)
			{
				// While the part is missing or inactive, the move pauses but needMove stays set,
				// so it resumes when the part is shown again.
				if (partObj == null || !partObj.gameObject.activeSelf)
				{
					return;
				}
				//移動
				if (!AnimationUpdate(partObj, targetPos, targetRot, targetSca, aniSpeed))
				{
					needMove = false;
					
					AnimationEnd();
				}
				else
				{
					//不需移動下一個
				}
			}
		}
		
		//隔步立即改變
		private bool SwitchPart(ref Transform oldObj, Transform newObj)
		{
			bool result = false;
			// The old part's values are read before oldObj is reassigned. Because oldObj is a ref
			// to partObj, AnimationEnd still sees the old part, state and modelPart at this point.
			if (oldObj != newObj)
			{
				if (oldObj != null)
				{
					if (needMove)
					{
						// The old part is snapped to the end of its move, written as local values,
						// so it is not left halfway when attention moves to the new part.
						oldObj.localPosition = targetPos;
						oldObj.localRotation = targetRot;
						oldObj.localScale = targetSca;
						
						AnimationEnd();
					}
				}
				oldObj = newObj;
				result = true;
			}
			
			return result;
		}
		
		//目標位置到了
		private void AnimationEnd()
		{
			// PartComplete also hides the part before raising its event. States not listed here
			// end without any event.
			if (state == BlocksState.PartComplete)
			{
				SetModelActive(partObj, false);
				if (torderex_BlocksAnimationEvent.OnPartCompletePlayEnd != null)
				{
					torderex_BlocksAnimationEvent.OnPartCompletePlayEnd(modelPart, partObj);
				}
			}
			else if (state == BlocksState.EnterMerger)
			{
				if (torderex_BlocksAnimationEvent.OnEnterMergerPlayEnd != null)
				{
					torderex_BlocksAnimationEvent.OnEnterMergerPlayEnd(modelPart, partObj);
				}
			}
			else if (state == BlocksState.StartMergerNextPart)
			{
				if (torderex_BlocksAnimationEvent.OnStartMergerNextPartPlayEnd != null)
				{
					torderex_BlocksAnimationEvent.OnStartMergerNextPartPlayEnd(partObj, modelPart, buildPart);
				}
			}
			else if (state == BlocksState.MergerNextPart)
			{
				if (torderex_BlocksAnimationEvent.OnMergerNextPartPlayEnd != null)
				{
					torderex_BlocksAnimationEvent.OnMergerNextPartPlayEnd(buildPart, partObj);
				}
			}
		}
	}
}
