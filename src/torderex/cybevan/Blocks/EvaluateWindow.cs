/*
 * Shows an end-of-build rating window with time, layer count, piece count and a grade. Show
 * computes a speed, picks a grade from a JSON config, fills the texts and schedules show after a
 * delay. show opens the panel and disables every other enabled GraphicRaycaster so that only this
 * window takes input. CloseWindow hides the panel and re-enables the raycasters it disabled.
 * CancelShow drops a pending show.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace torderex.cybevan.Blocks
{
    public class EvaluateWindow : MonoBehaviour
    {
        public    Transform parent;
        public Transform tatils;
        public   Transform starsT;
        public   Text timeT;
        public   Text layerT;
        public   Text pcsT;
        public   Button closeB;
        public float delayed = 1;
        public   TextAsset evaluateConfig;
        private List<GraphicRaycaster> graphicRaycasters = new List<GraphicRaycaster>();
        /// <summary>
        /// Set in Start to the latest instance that started.
        /// </summary>
        public static EvaluateWindow Instan;

        [System.Serializable]
        class EvaluateLevel
        {
            public string gradeName;
            public int startsIndex;
            public float speedLevel;

            /// <summary>
            /// Leaves speedLevel at 0; used for the fallback grade.
            /// </summary>
            public EvaluateLevel(string gradeName, int startsIndex)
            {
                this.gradeName = gradeName;
                this.startsIndex = startsIndex;
            }
        }

        void Start()
        {
            Instan = this;
            closeB.onClick.AddListener(CloseWindow);
        }

        void CloseWindow()
        {
            parent.gameObject.SetActive(false);
            for (int i = 0; i < graphicRaycasters.Count; i++)
            {
                if(this.graphicRaycasters != null)
                this.graphicRaycasters[i].enabled = true;
            }
        }

        private void OnDestroy()
        {
            closeB.onClick.RemoveAllListeners();   
        }

        public void Show(float time, int layer, int pcs)
        {
            // Pieces per unit of time, times 60; for example, 30 pieces in 120 gives 15. Zero time
            // gives infinity, or NaN when there are also zero pieces.
            float speed = pcs / time * 60f;

            EvaluateLevel level = GetEvaluateLevel(speed);
            ShowLevel(tatils, level.startsIndex);
            ShowLevel(starsT, level.startsIndex);
            timeT.text = torderex_SimpleUtils.FormatTime(time);
            layerT.text = layer.ToString();
            pcsT.text = pcs.ToString();
            // The method is invoked by name, so renaming show breaks the delayed call.
            Invoke("show", delayed);
        }
        void show()
        {
            parent.gameObject.SetActive(true);

            // Only raycasters recorded here are turned back on by CloseWindow; ones that were
            // already disabled stay off.
            graphicRaycasters.Clear();
            var array = GameObject.FindObjectsOfType<GraphicRaycaster>();
            var current = GetComponent<GraphicRaycaster>();
            for (int i = 0; i < array.Length; i++)
            {
                if (current != array[i] && array[i].enabled)
                {
                    array[i].enabled = false;
                    graphicRaycasters.Add(array[i]);
                }
            }

        }

        public void CancelShow()
        {
            CancelInvoke("show");
        }

        EvaluateLevel GetEvaluateLevel(float speed)
        {
            EvaluateLevel currentLevel = null;
            if (evaluateConfig != null)
            {
                // Parsed on every call. The loop keeps the last entry in array order whose
                // threshold is below the speed, so with ascending thresholds it picks the highest
                // one passed. NaN passes none of them and infinity passes all.
                EvaluateLevel[] levels = torderex_JsonUtil.FromJson<EvaluateLevel[]>(evaluateConfig.text);
                for (int i = 0; i < levels.Length; i++)
                {
                    if (speed > levels[i].speedLevel)
                    {
                        currentLevel = levels[i];
                    }
                }
            }

            if (currentLevel == null)
            {
                // Fallback used when there is no config or no threshold is beaten; it shows star
                // index 0.
                currentLevel = new EvaluateLevel("手疾眼快", 0);
            }

            return currentLevel;
        }

        void ShowLevel(Transform parent, int index)
        {
            // An out-of-range index shows the last child instead.
            if(index<0 || index >= parent.childCount)
            {
                index = parent.childCount - 1;
            }
            for (int i = 0; i < parent.childCount; i++)
            {
                if (index == i)
                {
                    parent.GetChild(i).gameObject.SetActive(true);
                }
                else
                {
                    parent.GetChild(i).gameObject.SetActive(false);
                }
            }
        }
    }
}
