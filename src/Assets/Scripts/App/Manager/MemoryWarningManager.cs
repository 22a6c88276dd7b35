/*
 * Responds to low-memory warnings by forcing a garbage collection and unloading unused Unity
 * assets. It then waits until a scene has been stored in ActiveScene and, if that scene is a
 * BattleScene, saves the stage through MasterController.
 */
using System;
using App.Common;
using App.Scene.Battle;
using App.Scene.Common;
using UnityEngine;
using System.Collections;

namespace App.Manager
{
    public class MemoryWarningManager : Singleton<MemoryWarningManager>
    {
        internal MonsumSceneBase ActiveScene { get; set; }

        private const float CoroutineWaitSeconds = 0.5f;
        private float memoryReleaseTime = 0;

        internal void DidReceiveMemoryWarning(string message)
        {
            // Warnings that arrive with the same Time.time, such as several in one frame, trigger
            // only one release and one save.
            if (memoryReleaseTime != Time.time)
            {
                memoryReleaseTime = Time.time;
                MemoryRelease();
                StartCoroutine(SaveBattleData());
            }
        }

        /// <summary>
        /// 既に削除できるアセットを開放する
        /// </summary>
        private void MemoryRelease()
        {
            GC.Collect();
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// 戦闘画面に遷移していたらバトルデータをセーブする
        /// </summary>
        /// <returns></returns>
        IEnumerator SaveBattleData()
        {
            // Polls every 0.5 seconds. If ActiveScene is never set, the coroutine keeps waiting.
            while (ActiveScene == null)
            {
                yield return new WaitForSeconds(CoroutineWaitSeconds);
            }
            if (ActiveScene is BattleScene)
            {
                MasterController.Instance.SerialaizeStage();
            }
        }
    }
}
