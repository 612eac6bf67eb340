/*
 * Retires a part's particles on a fixed timestep during its last step. Particles from earlier
 * steps pile up in remainingParticles, while those of the current step sit in currentParticles.
 * Each tick, current particles are hidden and reset to their defaultPos one at a time. Remaining
 * ones are cleared in a batch whose size, syncCount, grows over time. OnQuitCurrentPart hides
 * everything still pending at once, using the part cached by the last OnLastStep call.
 */
using System.Collections.Generic;
using UnityEngine;

namespace torderex.cybevan.Blocks
{
	public class torderex_LastStep : torderex_BlocksView
	{
		private Transform partObj;
		private BlocksModelData.Part partData;
		private bool needMove;

		private List<BlocksModelData.Particle> remainingParticles = new List<BlocksModelData.Particle>();
		private List<BlocksModelData.Particle> currentParticles = new List<BlocksModelData.Particle>();
      
		/// <summary>
		/// A fractional counter for how many remaining particles may be handled per tick. It grows
		/// by 0.1 per tick, so the first one is processed after about ten ticks.
		/// </summary>
		private float syncCount = 0;
      
		public override void torderex_OnLastStep(torderex_BlocksBehaviour blocksBv)
		{
			partObj = blocksBv.CurrentPartT;
			partData = blocksBv.CurrentModelPartData;
         
			//加入上步驟的水點,剩餘的水點
			foreach (var c in currentParticles)
			{
				remainingParticles.Add(c);
			}
			currentParticles.Clear();
         
			//加入目前步驟的水點
			var particles = partData.steps[partData.currentStepIndex].particles;
			foreach (var particle in particles)
			{
				currentParticles.Add(particle);
			}
         
			needMove = true;
		}
      
		public override void torderex_OnQuitCurrentPart(torderex_BlocksBehaviour blocksBv)
		{
			foreach (var c in currentParticles)
			{
				remainingParticles.Add(c);
			}
			currentParticles.Clear();
         
			//隱藏剩餘的水點
			for (int i=0; i<remainingParticles.Count; ++i)
			{
				var pData = remainingParticles[i];
				// A particle is found as part, then the step child at stepOfIndex, then the
				// particle child at particleOfIndex.
				partObj.GetChild(pData.stepOfIndex).GetChild(pData.particleOfIndex).gameObject.SetActive(false);
			}
			
			remainingParticles.Clear();
		}
		
		private void FixedUpdate()
		{
			if (needMove)
			{
				//同步處理
				if (syncCount < remainingParticles.Count)
				{
					//改速度
					syncCount += 0.1f;
				}
				else
				{
					syncCount = remainingParticles.Count;
				}
				
				for (int i=0; i<(int)syncCount; ++i)
				{
					var pData = remainingParticles[i];
					Transform particleT = partObj.GetChild(pData.stepOfIndex).GetChild(pData.particleOfIndex);
					particleT.gameObject.SetActive(false);
					particleT.localPosition = pData.defaultPos;
					
					remainingParticles.Remove(pData);
					
					// Removing entries shrinks the list during the loop, so syncCount is clamped
					// to keep it from exceeding the count.
					if (syncCount > remainingParticles.Count)
					{
						syncCount = remainingParticles.Count;
					}
				}
				
            
				if (currentParticles.Count > 0)
				{
					//目標位置到了
					var pData = currentParticles[0];
					Transform particleT = partObj.GetChild(pData.stepOfIndex).GetChild(pData.particleOfIndex);
					particleT.gameObject.SetActive(false);
					particleT.localPosition = pData.defaultPos;
					
					//從清單中移掉
					currentParticles.Remove(pData);
					// While current particles are left, one is handled per tick and needMove stays
					// on. The flag clears only once both lists are empty.
					return;
				}
            
				if (remainingParticles.Count == 0)
					needMove = false;
			}
		}
	}
}
