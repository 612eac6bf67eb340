/*
 * Times a build with Time.time, counting from its start or from the last skip. On completion it
 * passes that time, the layer count (steps over all parts) and the piece count (particles over all
 * steps) to EvaluateWindow, whose showing is cancelled when the completed state is left.
 */
using UnityEngine;

namespace torderex.cybevan.Blocks
{
    /// <summary>
    /// Times the build and hands the result to the rating window when the build is complete.
    /// </summary>
    public class torderex_Evaluate : torderex_BlocksView
    {
        private float startTime;

        /// <summary>
        /// Before any start or skip, startTime is 0, so this gives the time since the game began.
        /// </summary>
        public float GetSpendTime()
        {
            return Time.time - startTime;
        }

        public override void torderex_OnStartBuild(torderex_BlocksBehaviour blocksBv)
        {
            startTime = Time.time;
        }

        public override void torderex_OnSkipTo(torderex_BlocksBehaviour blocksBv)
        {
            startTime = Time.time;
        }

        public override void torderex_OnBuildComplete(torderex_BlocksBehaviour blocksBv)
        {
            int layers = 0;
            int pieces = 0;
            foreach (var part in blocksBv.ModelData.parts)
            {
                layers += part.steps.Count;
                foreach (var step in part.steps)
                {
                    pieces += step.particles.Count;
                }
            }
            EvaluateWindow.Instan.Show(GetSpendTime(), layers, pieces);
        }

        public override void torderex_OnQuitBuildComplete(torderex_BlocksBehaviour blocksBv)
        {
            EvaluateWindow.Instan.CancelShow();
        }
    }
}
