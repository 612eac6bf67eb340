/*
 * Turns on the assigned effect objects when a layer, a part, all parts or the whole build
 * completes; effects that are not assigned are skipped.
 */
using UnityEngine;

namespace torderex.cybevan.Blocks
{
    public class torderex_EffectControl : torderex_BlocksView
    {
        public GameObject layerCompleteEffect;
        public GameObject partCompleteEffect;
        public GameObject allPartCompleteEffect;
        public GameObject buildCompleteEffect;

        public override void torderex_OnLayerComplete(torderex_BlocksBehaviour blocksBv)
        {
            // The last step of a part shows no layer effect, leaving it to the part completion.
            // Example: with 5 steps, index 4 shows nothing.
            if (blocksBv.CurrentModelPartData.currentStepIndex != blocksBv.CurrentModelPartData.steps.Count - 1)
            {
                if (layerCompleteEffect != null)
                    layerCompleteEffect.SetActive(true);
            }
        }

        public override void torderex_OnPartComplete(torderex_BlocksBehaviour blocksBv)
        {
            // The last model part shows allPartCompleteEffect instead of partCompleteEffect.
            if (blocksBv.CurrentModelPartData.partIndex != blocksBv.ModelData.parts.Count - 1)
            {
                if (partCompleteEffect!=null)
                partCompleteEffect.SetActive(true);
            }
            else
            {
                if (allPartCompleteEffect != null)
                    allPartCompleteEffect.SetActive(true);
            }
        }

        public override void torderex_OnBuildComplete(torderex_BlocksBehaviour blocksBv)
        {
            if (buildCompleteEffect != null)
                buildCompleteEffect.SetActive(true);
        }
    }

}
