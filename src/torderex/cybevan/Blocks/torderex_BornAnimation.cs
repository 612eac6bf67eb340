/*
 * Plays an intro build-up on a fixed timestep. Inside each part it switches on one child per
 * stepTime, then moves that part to its born pose, then repeats for the next part. Afterwards it
 * moves every part back to its default pose, waits stayTime, and raises OnBornAniPlayEnd.
 * OnSculptInited starts the sequence unless the build data is in key mode. A skip command,
 * OnSkipTo or OnStartBuild ends it: the first two show all children, and the last two destroy the
 * component.
 */
using UnityEngine;
using UnityEngine.Events;

namespace torderex.cybevan.Blocks
{
	public class torderex_BornAnimation : torderex_BlocksView
	{
		public float playSpeed = 0.2f;
		public float stepTime = 0.1f;
		/// <summary>
		/// Seconds the finished model holds before the end event fires.
		/// </summary>
		public float stayTime = 0.5f;
		
		/// <summary>
		/// The master switch for FixedUpdate. The Merge state also reuses it to track whether any
		/// part is still moving.
		/// </summary>
		private bool needMove = false;
		
		private int stepIndex = 0;
		private int partIndex = 0;
		
		private Transform sculptGo;
		private Transform partGo;
		
		private BlocksBuildData buildData;
		
		private float timer = 0f;
		
		private enum State
		{
			Step,
			Split,
			Merge,
			End,
		}
		
		private State state = State.Step;

		private float lastPlayTime;
		protected override void Awake()
		{
			base.Awake();
			// Subscribed here and removed in OnDestroy, so a destroyed instance no longer receives
			// skip commands.
			torderex_BlocksCommandEvent.SkipBornAnimation += Skip;
		}

		private void Skip()
		{
			needMove = false;
			// Reads sculptGo, which is only assigned in OnSculptInited.
			for (int i = 0; i < sculptGo.childCount; i++)
			{
				Transform partsObj = sculptGo.GetChild(i);
				for (int j = 0; j < partsObj.childCount; j++)
				{
					partsObj.GetChild(j).gameObject.SetActive(true);
				}	
			}
			
		}

		public override void torderex_OnStartBuild(torderex_BlocksBehaviour blocksBv)
		{
			// Once real building starts, the intro no longer applies and the component removes
			// itself.
			Destroy(this);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			torderex_BlocksCommandEvent.SkipBornAnimation -= Skip;
		}

		public override void torderex_OnSculptInited(torderex_BlocksBehaviour blocksBv)
		{
			sculptGo = blocksBv.SculptT;
			buildData = blocksBv.BuildData;
			// The inspector value of stepTime is replaced by the build data's autoBuildSpeed.
			stepTime = buildData.autoBuildSpeed;
			if (buildData.keyMode)
			{
				// In key mode, nothing is hidden and needMove stays false, so FixedUpdate never
				// runs the sequence.
				return;
			}
			// Grandchildren are hidden so that the Step state can reveal them one at a time.
			for (int i = 0; i < sculptGo.childCount; i++)
			{
				Transform partsObj = sculptGo.GetChild(i);
				for (int j = 0; j < partsObj.childCount; j++)
				{
					partsObj.GetChild(j).gameObject.SetActive(false);
				}	
			}
			stepIndex = 0;
			partIndex = 0;
			partGo = sculptGo.GetChild(partIndex);
			partGo.position = Vector3.zero;
			state = State.Step;
			needMove = true;
		}
		
		public override void torderex_OnSkipTo(torderex_BlocksBehaviour blocksBv)
		{
			var _blocksParts = blocksBv.PartsT;
			for (int i = 0; i < _blocksParts.Count; ++i)
			{
				for (int j = 0; j < _blocksParts[i].childCount; j++)
				{
					_blocksParts[i].GetChild(j).gameObject.SetActive(true);
				}
			}
			Destroy(this);
		}
		
		private void FixedUpdate()
		{
			if (needMove)
			{
				//停留時間
				if (timer > 0)
				{
					timer -= Time.fixedDeltaTime;
					return;
				}
				
				//生長
				if (state == State.Step)
				{
					// One child is revealed per tick once the timer has run out. After the last
					// one, the state changes to Split and the move begins on the next tick.
					if (stepIndex < partGo.childCount)
					{
						partGo.GetChild(stepIndex).gameObject.SetActive(true);
						//事件
						if (torderex_BlocksAnimationEvent.OnStepBorn != null)
						{
							torderex_BlocksAnimationEvent.OnStepBorn();
						}
						stepIndex ++;
						timer = stepTime;
						return;
					}
					else
					{
						state = State.Split;
					}
				}
				
				//分解
				else if (state == State.Split)
				{
					BlocksBuildData.Part buildPart = buildData.parts[partIndex];
					//只有一個物件時,進入下個階段
					if (sculptGo.childCount <= 1)
					{
						state = State.Merge;
						return;
					}
					
					//移動
					if (AnimationUpdate(partGo, buildPart.bornPos, Quaternion.Euler(buildPart.bornRot), buildPart.bornSca, playSpeed))
					{
						//不需移動下一個
					}
					//目標位置到了
					else
					{
						//下個物件
						if (partIndex < sculptGo.childCount - 1)
						{
							partIndex ++;
							
							stepIndex = 0;
							partGo = sculptGo.GetChild(partIndex);
							// Each new part starts from the world origin before its children are
							// revealed.
							partGo.position = Vector3.zero;
							state = State.Step;
						}
						else
						{
							state = State.Merge;
						}
					}
				}
				
				//合併
				else if (state == State.Merge)
				{
					// needMove is cleared and then set again if any part is still moving. All
					// parts advance together on every tick until every call returns false.
					needMove = false;
					for (int i = 0; i < sculptGo.childCount; i ++)
					{
						Transform partObj = sculptGo.GetChild(i);
						BlocksModelData.Part modelPart = buildData.modelData.parts[i];
						if (AnimationUpdate(partObj, modelPart.defaultPos, Quaternion.identity, Vector3.one, playSpeed))
						{
							needMove = true;
						}
					}
					
					if (!needMove)
					{
						// needMove is set back on so the timer branch above can count down
						// stayTime before End runs.
						timer = stayTime;
						state = State.End;
						needMove = true;
					}
				}
				//結束
				else if (state == State.End)
				{
					if (torderex_BlocksAnimationEvent.OnBornAniPlayEnd != null)
					{
						torderex_BlocksAnimationEvent.OnBornAniPlayEnd(buildData.modelData, sculptGo);
					}
					// The end event fires once, because needMove is turned off straight
					// afterwards.
					needMove = false;
				}
			}
		}
	}
}
