/*
 * Reports assembly analytics for one sculpt: it listens to command events and touch gestures,
 * labels each one by whether the sculpt is merging, and sends it through StatisticsManager, while
 * the torderex_On* overrides drive a sequence of level start, finish and fail calls keyed by the
 * sculpt's model ID, style and the behaviour's Progress. Nothing is sent until
 * torderex_OnSculptInited supplies blocksBv, sculptData and the touch transform. The gesture
 * handlers compare that transform's state captured at gesture start with its state at gesture
 * stop. A per-device uuid kept in PlayerPrefs prefixes the start and completion events.
 */
using BitBenderGames;
using UmengGameAnalyticsSDK;
using UnityEngine;
using UnityEngine.Events;
namespace torderex.cybevan.Blocks
{
    public class torderex_BlocksStatistics : torderex_BlocksView
    {
        private torderex_BlocksBehaviour blocksBv;
        private BlocksSculptData sculptData;
        private Transform touchObj;

        /// <summary>
        /// World x scale of the touch transform at pinch start; OnPinchStop compares against it, so
        /// an unchanged scale sends no event.
        /// </summary>
        private float startScaleX;
        /// <summary>
        /// World Euler angles of the touch transform at drag start; OnDragStop sends a rotation
        /// event only if they changed.
        /// </summary>
        private Vector3 startRotation;

        private const string UUID_KEY = "uuid";

        /// <summary>
        /// 用户编码
        /// </summary>
        private string uuid;

        void Start()
        {
            // On first run the device identifier is stored under UUID_KEY, and later sessions read
            // that stored value back.
            uuid = PlayerPrefs.GetString(UUID_KEY, "");
            if (uuid == "" || uuid == null)
            {
                uuid = SystemInfo.deviceUniqueIdentifier;
                PlayerPrefs.SetString(UUID_KEY, uuid);
            }
            #region 验证事件
            torderex_BlocksCommandEvent.SkipBornAnimation += OnSkipBornAnimation;
            torderex_BlocksCommandEvent.SkipContinue += OnSkipContinue;
            torderex_BlocksCommandEvent.UIControlStep += OnUIControlStep;
            torderex_BlocksCommandEvent.VoiceControlStep += OnVoiceControlStep;
            torderex_BlocksCommandEvent.Location += OnLocation;

            // These subscriptions assume TouchInputController.Instan exists by Start; OnDestroy
            // checks for null before unsubscribing.
            TouchInputController.Instan.OnDragStart += OnDragStart;
            TouchInputController.Instan.OnDragStop += OnDragStop;            

            TouchInputController.Instan.OnPinchStart += OnPinchStart;
            TouchInputController.Instan.OnPinchStop += OnPinchStop;
            #endregion
        }
        void OnSkipContinue()
        {
            InvokeEvent(EventId.AppShowUI, "跳转关闭");
        }
        void OnLocation()
        {
            // IsMergering selects the event category: AppAssembleUI while merging, AppPlayUI
            // otherwise. The step, pinch and drag handlers use the same split.
            if (blocksBv.IsMergering)
            {
                InvokeEvent(EventId.AppAssembleUI, "恢复视角");
            }
            else
            {
                InvokeEvent(EventId.AppPlayUI, "恢复视角");
            }
        }

        void OnPinchStop()
        {
            if (blocksBv.IsMergering)
            {
                // Only the x component is compared; uniform pinch scaling changes all axes
                // together, and a pinch that leaves x equal sends nothing.
                if (touchObj.lossyScale.x < startScaleX)
                {
                    InvokeEvent(EventId.AppAssembleUI, "造型缩小");
                }
                else if (touchObj.lossyScale.x > startScaleX)
                {
                    InvokeEvent(EventId.AppAssembleUI, "造型放大");
                }
            }
            else
            {
                if (touchObj.lossyScale.x < startScaleX)
                {
                    InvokeEvent(EventId.AppPlayUI, "造型缩小");
                }
                else if (touchObj.lossyScale.x > startScaleX)
                {
                    InvokeEvent(EventId.AppPlayUI, "造型放大");
                }
            }
        }
        void OnPinchStart(Vector3 pinchCenter, float pinchDistance)
        {
            startScaleX = touchObj.lossyScale.x;
        }
        void OnDragStop(Vector3 dragStopPos, Vector3 dragFinalMomentum)
        {
            // Unity's Vector3 equality is approximate, so a drag that barely moves the transform
            // does not count as a rotation.
            if (startRotation != touchObj.eulerAngles)
            {
                if (blocksBv.IsMergering)
                {
                    InvokeEvent(EventId.AppAssembleUI, "造型旋转");
                }
                else
                {
                    InvokeEvent(EventId.AppPlayUI, "造型旋转");
                }
            }
        }
        void OnDragStart(Vector3 pos)
        {
            startRotation = touchObj.eulerAngles;
        }
        void OnVoiceControlStep(bool next)
        {
            if (blocksBv.IsMergering)
            {
                // The UI and voice step handlers differ only in their labels; next picks the
                // forward label and false picks the back label.
                if (next)
                    InvokeEvent(EventId.AppAssembleUI, "语音下一步");
                else
                    InvokeEvent(EventId.AppAssembleUI, "语音上一步");
            }
            else
            {
                if (next)
                    InvokeEvent(EventId.AppPlayUI, "语音下一步");
                else
                    InvokeEvent(EventId.AppPlayUI, "语音上一步");
            }
        }
        void OnUIControlStep(bool next)
        {
            if (blocksBv.IsMergering)
            {
                if (next)
                    InvokeEvent(EventId.AppAssembleUI, "点击下一步");
                else
                    InvokeEvent(EventId.AppAssembleUI, "点击上一步");
            }
            else
            {
                if (next)
                    InvokeEvent(EventId.AppPlayUI, "点击下一步");
                else
                    InvokeEvent(EventId.AppPlayUI, "点击上一步");
            }
        }
        void OnSkipBornAnimation()
        {
            InvokeEvent(EventId.AppShowUI, "点击跳过");
        }
        /// <summary>
        /// Events that arrive before torderex_OnSculptInited are dropped, since sculptData is only
        /// set there together with blocksBv.
        /// </summary>
        void InvokeEvent(EventId eventId, string eventName)
        {
            if (blocksBv == null)
                return;
            // Example: label "L", sculptName "Car" and modelStyle 2 give "L_Car_2".
            string str = string.Format("{0}_{1}_{2}", eventName, sculptData.sculptName, sculptData.modelStyle);
            StatisticsManager.Event(eventId, str);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            #region 验证事件
            torderex_BlocksCommandEvent.SkipBornAnimation -= OnSkipBornAnimation;
            torderex_BlocksCommandEvent.SkipContinue -= OnSkipContinue;
            torderex_BlocksCommandEvent.UIControlStep -= OnUIControlStep;
            torderex_BlocksCommandEvent.VoiceControlStep -= OnVoiceControlStep;
            torderex_BlocksCommandEvent.Location -= OnLocation;
            if (TouchInputController.Instan != null)
            {
                TouchInputController.Instan.OnDragStart -= OnDragStart;
                TouchInputController.Instan.OnDragStop -= OnDragStop;

                TouchInputController.Instan.OnPinchStart -= OnPinchStart;
                TouchInputController.Instan.OnPinchStop -= OnPinchStop;
            }
            #endregion
            // The implicit bool test skips this when no sculpt was initialised. When Progress is
            // at most the model's part count plus one, the current Progress is reported as a
            // failed level.
            if (blocksBv)
            {
                if (blocksBv.Progress <= blocksBv.ModelData.parts.Count + 1)
                {
                    StatisticsManager.FailLevel(sculptData.modelID, sculptData.modelStyle, blocksBv.Progress);
                }
            }
        }
        public override void torderex_OnSculptInited(torderex_BlocksBehaviour blocksBv)
        {
            this.sculptData = blocksBv.SculptData;
            this.blocksBv = blocksBv;
            // Assumes exactly one torderex_BlocksTouch exists in the scene; the pinch and drag
            // handlers read its transform.
            touchObj = FindObjectOfType<torderex_BlocksTouch>().transform;

            // Level 0 is opened here; later callbacks finish the level at Progress and open
            // Progress + 1.
            StatisticsManager.StartLevel(sculptData.modelID, sculptData.modelStyle, 0);

            string eventName = string.Format("{0}_{1}_{2}_开始拼装", uuid, sculptData.sculptName, sculptData.modelStyle);
            StatisticsManager.Event(EventId.SingleUserAction, eventName);
        }
        public override void torderex_OnEnterNextPart(torderex_BlocksBehaviour blocksBv)
        {
            // Advances only when the entered part index is at least Progress, so revisiting an
            // earlier part neither finishes nor restarts levels. Example: with Progress 2,
            // entering part 2 finishes level 2 and starts level 3, while entering part 1 sends
            // nothing.
            if (blocksBv.CurrentModelPartData.partIndex >= blocksBv.Progress)
            {
                StatisticsManager.FinishLevel(sculptData.modelID, sculptData.modelStyle, blocksBv.Progress);
                int nextLevel = blocksBv.Progress + 1;
                StatisticsManager.StartLevel(sculptData.modelID, sculptData.modelStyle, nextLevel);
            }
        }
        public override void torderex_OnEnterMerger(torderex_BlocksBehaviour blocksBv)
        {
            // Same pattern on entering merge, bounded by the build data's part count. With 3
            // parts, Progress 3 still advances to 4, but Progress 4 does not.
            if (blocksBv.BuildData.parts.Count >= blocksBv.Progress)
            {
                StatisticsManager.FinishLevel(sculptData.modelID, sculptData.modelStyle, blocksBv.Progress);
                int nextLevel = blocksBv.Progress + 1;
                StatisticsManager.StartLevel(sculptData.modelID, sculptData.modelStyle, nextLevel);

            }
        }
        public override void torderex_OnBuildComplete(torderex_BlocksBehaviour blocksBv)
        {
            // The bound is the part count plus one, allowing Progress one higher than
            // torderex_OnEnterMerger does; no new level is started after completion.
            if (blocksBv.BuildData.parts.Count + 1 >= blocksBv.Progress)
            {
                StatisticsManager.FinishLevel(sculptData.modelID, sculptData.modelStyle, blocksBv.Progress);
                var evaluate = FindObjectOfType<torderex_Evaluate>();
                // Needs a torderex_Evaluate in the scene; the duration is attached to the
                // completion event through FormatTime.
                float spendTime = evaluate.GetSpendTime();

                Debug.Log($"spendTime:{spendTime}");

                // Unlike the InvokeEvent labels, this name starts with the uuid and ends with the
                // formatted duration.
                string eventName = string.Format("{0}_{1}_{2}_完成拼装_{3}", uuid, sculptData.sculptName, sculptData.modelStyle, torderex_SimpleUtils.FormatTime(spendTime));
                StatisticsManager.Event(EventId.SingleUserAction, eventName);
            }
        }
        public override void torderex_OnSkipTo(torderex_BlocksBehaviour blocksBv)
        {
            InvokeEvent(EventId.AppShowUI, "继续拼装");
            // Closes level 0, which torderex_OnSculptInited opened, and reopens the level sequence
            // at the Progress that was skipped to.
            StatisticsManager.FinishLevel(sculptData.modelID, sculptData.modelStyle, 0);
            StatisticsManager.StartLevel(sculptData.modelID, sculptData.modelStyle, blocksBv.Progress);
        }
    }

}
