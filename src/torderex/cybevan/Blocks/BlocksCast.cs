/*
 * Lays out a shared set of child marker objects on the knob grid of a block whose size is given as
 * a "WxH" string, and hides them again on reset. One scene instance stores its transform and
 * starting parent in Awake. The static Cast methods move that transform under the target and place
 * its first W×H children. ResetState puts it back under its starting parent with every child
 * hidden.
 */
using UnityEngine;

namespace torderex.cybevan.Blocks
{

    public class BlocksCast : MonoBehaviour
    {
        private static float LEGO_HEIGHT = 0.0035f;
        private static float LEGO_KNOB_DISTANCE = 0.0079f;
        private static float LEGO_KNOB_HEIGHT = 0.002f;
        /// <summary>
        /// Set by a Cast that succeeds and cleared by ResetState; a Cast whose type string doesn't
        /// parse leaves it unchanged.
        /// </summary>
        public static bool IsActive = false;

        static Transform staticTransform;
        static Transform parent;

        void Awake()
        {
            staticTransform = transform;
            parent = transform.parent;
        }

        /// <summary>
        /// The parent parameter hides the static field, so ResetState still restores the parent
        /// captured in Awake.
        /// </summary>
        public static void Cast(string particleType, Vector3 castPosition, Vector3 rotation, Transform parent, bool isInversion = false)
        {
            if (!staticTransform)
            {
                return;
            }

            int width = 0;
            int height = 0;
            var array = particleType.Split('x');
            // Needs exactly two integers split by 'x' and enough children. For example, "2x4"
            // means width 2 and height 4 and needs 8 children; otherwise the call does nothing.
            if (array.Length == 2 && int.TryParse(array[0], out width) && int.TryParse(array[1], out height) && (width * height <= staticTransform.childCount))
            {
                // Default depth is -(0.0035 + 0.002) = -0.0055. An inverted block is flipped 180°
                // about X and uses -0.0035 instead.
                float Z = -(LEGO_HEIGHT + LEGO_KNOB_HEIGHT);
                if (isInversion)
                {
                    Z = -LEGO_HEIGHT;
                    rotation.x += 180;
                }
                #region 
                staticTransform.parent = parent;
                staticTransform.localPosition = castPosition;
                staticTransform.localScale = Vector3.one;
                staticTransform.localEulerAngles = rotation;
                int index = 0;
                for (int x = 0; x < width; x++)
                {
                    // Centers the grid on the cast position. For width 2, x=0 gives -0.00395 and
                    // x=1 gives 0.00395; for width 3 the middle column sits at 0.
                    var valueX = (x - (width - 1) * 0.5f) * LEGO_KNOB_DISTANCE;
                    for (int y = 0; y < height; y++)
                    {
                        var valueY = (y - (height - 1) * 0.5f) * LEGO_KNOB_DISTANCE;
                        // Children are filled column by column, so the child used for cell (x, y)
                        // is x*height+y.
                        var child = staticTransform.GetChild(index);
                        index++;
                        child.gameObject.SetActive(true);
                        child.localPosition = new Vector3(valueX, valueY, Z);
                    }
                }
                // Children past W×H stay hidden, so a smaller cast after a larger one shows no
                // leftovers.
                for (int j = width * height; j < staticTransform.childCount; j++)
                {
                    staticTransform.GetChild(j).gameObject.SetActive(false);
                }
                IsActive = true;
                #endregion
            }
        }

        public static void Cast(BlocksModelData.Particle particle, Transform parent)
        {
            Cast(particle.type, particle.defaultPos, particle.defaultRot, parent, particle.isInversion);
        }

        public static void ResetState()
        {
            if (staticTransform)
            {
                staticTransform.parent = parent;
                for (int i = 0; i < staticTransform.childCount; i++)
                {
                    staticTransform.GetChild(i).gameObject.SetActive(false);
                }
                IsActive = false;
            }
        }
    }
}
