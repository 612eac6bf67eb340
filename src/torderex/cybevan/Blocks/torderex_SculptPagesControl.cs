/*
 * Builds a horizontally paged sculpt picker that snaps to a page after each drag. Init sorts the
 * sculpt list, splits it into pages of pageDataCount items, sizes each page to the canvas and
 * records one target position per page. OnEndDrag picks a page either by a quick swipe or by the
 * nearest position, and Update eases pagesContain there. A selected sculpt either opens a web page
 * or is stored on BlocksBuildManager before the build scene loads. That only happens while this
 * control is enabled, since OnEnable and OnDisable add and remove the SelectSculpt handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace torderex.cybevan.Blocks
{
    public class torderex_SculptPagesControl : MonoBehaviour,IEndDragHandler ,IBeginDragHandler
    {
        /// <summary>
        /// World positions for pagesContain, one per page; null until Init runs.
        /// </summary>
        Vector3[] points;
        public RectTransform pagesContain;
        public torderex_SculptPageItem pagePrefab;
        public torderex_PageIndex pageIndexObj;

        public int pageDataCount = 3;
        public float pageMoveSpeed = 0.1f;
        /// <summary>
        /// Longest drag, in seconds, that still counts as a swipe.
        /// </summary>
        public float commandDrag = 0.5f;

        RectTransform pageSizeRect;
        float startDragTime;
        float startDragPosX;
        bool needMove;
        Vector3 targetPos;
        int currentPageIndex = 0;

        /// <summary>
        /// Shortest horizontal drag, in world units, that counts as a swipe; Init sets it to a
        /// fiftieth of the canvas width.
        /// </summary>
        float minDragX = 0;

        private void OnEnable()
        {
            torderex_BlocksCommandEvent.SelectSculpt += PitchOnSculptItem;

        }

        void PitchOnSculptItem(BlocksSculptData data)
        {
            if (data.isWebPage)
            {
                BlockWebView.OpenUrl(data.url);
                
                return;
            }
            BlocksBuildManager.CurrentSelectData = data;
            AssetBundles.SceneAssetBundles.LoadScene("BuildBlocks");
        }

        private void OnDisable()
        {
            torderex_BlocksCommandEvent.SelectSculpt -= PitchOnSculptItem;
        }

        void Start()
        {
            Init(torderex_SculptAssetsBundle.SculptItemDatas);
        }

        public void Init(List<BlocksSculptData> datas)
        {
            if (datas == null || pageDataCount <= 0)
            {
                return;
            }
            // Sorts in place with the default comparer, which also reorders the caller's list; it
            // throws if BlocksSculptData can't be compared.
            datas.Sort();
            // Rounds up: 7 sculpts with 3 per page give 2 full pages plus a remainder, so 3 pages
            // holding 3, 3 and 1.
            int pageCount = datas.Count / pageDataCount;
            if (datas.Count % pageDataCount > 0)
            {
                pageCount++;
            }
            pageSizeRect = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
            int index = 0;
            List<BlocksSculptData> caches = new List<BlocksSculptData>();
            for (int i = 0; i < pageCount; i++)
            {
                GameObject go = Instantiate(pagePrefab.gameObject, pagesContain);
                torderex_SculptPageItem pageItem = go.GetComponent<torderex_SculptPageItem>();
                // Takes up to pageDataCount items from a running index, so the last page may get
                // fewer.
                for (int j = 0; j < pageDataCount; j++)
                {
                    if (index < datas.Count)
                    {
                        caches.Add(datas[index]);
                        index++;
                    }
                }
                pageItem.gameObject.SetActive(true);
                pageItem.GetComponent<RectTransform>().sizeDelta = pageSizeRect.sizeDelta;
                pageItem.Init(caches.ToArray());
                caches.Clear();
            }
            points = new Vector3[pageCount];
            Vector3[] corners = new Vector3[4];
            pageSizeRect.GetWorldCorners(corners);
            // Canvas width and height in world units, taken from its bottom-left and top-right
            // corners.
            float width = corners[2].x - corners[0].x;
            float height = corners[2].y - corners[0].y;
            minDragX = width / 50;
            for (int i = 0; i < points.Length; i++)
            {
                // Each page sits one width further left; with width 1920, page 2 is at x -3840,
                // and all pages sit at half the height.
                points[i] = new Vector3(width * i *-1, height / 2, 0);
            }
            
            // A single page gets no dots, and its ScrollRect is turned off so it can't be dragged.
            if(pageCount>1)
            {
                pageIndexObj.Init(pageCount);
            }
            else
            {
                ScrollRect rect = GetComponent<ScrollRect>();
                if(rect!=null)
                {
                    rect.enabled = false;
                }
            }
        }

        void Update()
        {
            if (needMove)
            {
                // Moves pageMoveSpeed of the remaining distance each frame; within 0.1 units
                // (squared distance 0.01) it snaps exactly and stops.
                if (Vector3.SqrMagnitude(pagesContain.position - targetPos) > 0.01f)
                {
                    pagesContain.position = Vector3.Lerp(pagesContain.position, targetPos, pageMoveSpeed);
                }
                else
                {
                    pagesContain.position = targetPos;
                    needMove = false;
                }
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (points == null || points.Length == 0)
            {
                return;
            }
            float moveX = startDragPosX - pagesContain.position.x;
            // A swipe needs to be shorter than commandDrag seconds and farther than minDragX. A
            // positive moveX means the content moved left, so it goes to the next page, clamped at
            // the ends.
            if (Time.time-startDragTime < commandDrag && Mathf.Abs(moveX) > minDragX)
            {
                if (moveX > 0)
                {
                    currentPageIndex++;
                    if (currentPageIndex >= points.Length)
                    {
                        currentPageIndex = points.Length-1;
                    }
                }
                else
                {
                    currentPageIndex--;
                    if (currentPageIndex < 0)
                    {
                        currentPageIndex = 0;
                    }
                }
            }
            else
            {
                // A slow or short drag snaps to the page whose stored position is closest to the
                // current one.
                float minDis = float.MaxValue;
             
                for (int i = 0; i < points.Length; i++)
                {
                    float value = Vector3.SqrMagnitude(pagesContain.position - points[i]);
                    if (value< minDis)
                    {
                        currentPageIndex = i;
                        minDis = value;
                    }
                }
            }
            targetPos = points[currentPageIndex];
            pageIndexObj.SelectPage(currentPageIndex);
            needMove = true;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            startDragTime = Time.time;
            startDragPosX = pagesContain.position.x;
            // Stops any easing so that Update doesn't fight the drag.
            needMove = false;
        }

        /// <summary>
        /// Snaps back to the current page when the layout resizes; before the first drag targetPos
        /// is zero and nothing moves.
        /// </summary>
        private void OnRectTransformDimensionsChange()
        {
            if(targetPos!= Vector3.zero)
            pagesContain.position = targetPos;
        }
    }
}
