/*
 * Draws a part's seam: AddTo places the shared seam object at the origin of the part's parent and
 * loads the part's seam points into its LineRenderer. ResetState hides the line and returns the
 * object to its starting parent.
 */
using UnityEngine;

namespace torderex.cybevan.Blocks
{
    public class BlocksMergeSeam : MonoBehaviour
    {
        private static Transform seamObj;
        private static LineRenderer line;
        private static Transform parent;
        void Awake()
        {
            seamObj = transform;
            line = GetComponentInChildren<LineRenderer>(true);
            parent = transform.parent;
        }
        public static void AddTo(Transform pT, BlocksBuildData.Part bP)
        {
            if (seamObj == null)
            {
                return;
            }
            seamObj.parent = pT.parent;
            seamObj.localPosition = Vector3.zero;
            seamObj.localRotation = Quaternion.identity;
            seamObj.localScale = Vector3.one;
            // The count has to be set first, since SetPositions fills only that many points.
            line.positionCount = bP.seam.Count;
            line.SetPositions(bP.seam.ToArray());
            line.gameObject.SetActive(true);
        }

        public static void ResetState()
        {
            if (seamObj == null)
            {
                return;
            }
            seamObj.parent = parent;
            line.gameObject.SetActive(false);
        }
    }
}
