/*
 * Shows a guide that stretches from a part toward the part's target position during assembly.
 * AddTo parents the shared guide under the part's torderex_BlocksTouch ancestor, places the four
 * corner markers from the build data and starts the guide at zero height. While it is shown,
 * Update moves it between the part and the model's default position each frame and eases its
 * height toward that gap. ResetState hides the corners and returns the guide to its starting
 * parent. All state is static and is filled by the instance's Awake, which must run before AddTo.
 */
using UnityEngine;

namespace torderex.cybevan.Blocks
{
    public class BlocksMergeGuide : MonoBehaviour
    {

        private static Transform guideObj;
        private static Transform parent;
        /// <summary>
        /// World height of the first renderer under the guide. Update divides the gap by this value
        /// to get a Y scale.
        /// </summary>
        private static float guideObjHeight;
        private static bool isDisplayed = false;

        private static Transform partT;
        private static BlocksBuildData.Part buildPart;
        private static BlocksModelData.Part modelPart;

        public static Transform frontLeft { get; private set; }
        public static Transform frontRight { get; private set; }
        public static Transform backLeft { get; private set; }
        public static Transform backRight { get; private set; }

        void Awake()
        {
            guideObj = transform;
            for (int i = 0; i < guideObj.childCount; i++)
            {
                switch (guideObj.GetChild(i).name)
                {
                    case "frontLeft": frontLeft = guideObj.GetChild(i); break;
                    case "frontRight": frontRight = guideObj.GetChild(i); break;
                    case "backLeft": backLeft = guideObj.GetChild(i); break;
                    case "backRight": backRight = guideObj.GetChild(i); break;
                }
            }
            parent = transform.parent;
            guideObjHeight = guideObj.GetComponentInChildren<Renderer>(true).bounds.size.y;

        }

        public static void AddTo(Transform pT, BlocksBuildData.Part bP, BlocksModelData.Part mP)
        {
            if (guideObj == null)
            {
                return;
            }
            torderex_BlocksTouch touch = pT.GetComponentInParent<torderex_BlocksTouch>();
            if (touch != null)
            {
                guideObj.parent = touch.transform;
                guideObj.localEulerAngles = Vector3.zero;
                guideObj.localScale = Vector3.one;
            }

            partT = pT;
            buildPart = bP;
            modelPart = mP;

            // Starting at zero height lets Update grow the guide from nothing.
            guideObj.localScale = new Vector3(guideObj.localScale.x,0, guideObj.localScale.z);
            frontLeft.localPosition = bP.mergerFrontLeft;
            frontRight.localPosition = bP.mergerFrontRight;
            backLeft.localPosition = bP.mergerBackLeft;
            backRight.localPosition = bP.mergerBackRight;
            ShowGuide();
        }

        public static void ResetState()
        {
            if (guideObj == null)
            {
                return;
            }
            HideGuide();
            guideObj.parent = parent;
        }

        void Update()
        {
            if (isDisplayed)
            {
                // Vector from the part's current position to its model target; it becomes zero
                // once the part is in place.
                var len = modelPart.defaultPos - partT.localPosition;
                if(len!= Vector3.zero)
                {
                    // Midpoint of the gap, pushed out by half the part's height. With len (0, 0.1,
                    // 0) and size.y 0.02, the guide sits 0.01 + 0.05 = 0.06 above the part.
                    var pos = partT.localPosition + len.normalized * modelPart.size.y / 2 + len / 2;
                    guideObj.localPosition = pos;
                }
               
                // For example, a gap of 0.1 with a guide height of 0.05 gives a ratio of 2, twice
                // the guide's own height.
                var fillRatio = len.magnitude / guideObjHeight;

                // Covers 30% of the remaining difference each frame, so the height eases rather
                // than jumps; at zero gap it shrinks toward zero.
                var newVal = Mathf.Lerp(guideObj.localScale.y, fillRatio, 0.3f);

                guideObj.localScale = new Vector3(guideObj.localScale.x, newVal, guideObj.localScale.z);
            }
        }

        static void ShowGuide()
        {
            frontLeft.gameObject.SetActive(true);
            frontRight.gameObject.SetActive(true);
            backLeft.gameObject.SetActive(true);
            backRight.gameObject.SetActive(true);
            isDisplayed = true;
        }
        static void HideGuide()
        {
            frontLeft.gameObject.SetActive(false);
            frontRight.gameObject.SetActive(false);
            backLeft.gameObject.SetActive(false);
            backRight.gameObject.SetActive(false);
            isDisplayed = false;
        }
    }
}
