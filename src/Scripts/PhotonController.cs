/*
 * Runs a lockstep barrier for multiplayer battles, in which every client reports that it is ready
 * for a named action and the master client dispatches that action to everyone once all joined
 * players have reported. SetNextActionSync or WaitForSynchronization sends the report: the master
 * and offline clients call ReadyNextAction directly, and guests send it to the master by RPC.
 * ReadyNextAction gathers player uids and an optional compressed save payload. When nobody is
 * missing, CanNextAction runs locally and on the other clients, either applying the stage data and
 * continuing the turn flow or raising IsCanNextAction. The isNextActionComplete flag keeps one
 * request per client in flight at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using App.Common;
using App.Scene.Battle;
using System;
using Ionic.Zlib;
using App.Data.Cache;
using App.Scene.Common;
using App.Scene.Battle.SaveLoad;
using App.Scene.Battle.UI;
using App.View.Control;

/// <summary>
/// マルチプレイでの各クライアントへの通信をまとめます。
/// </summary>
public class PhotonController : Photon.MonoBehaviour
{
    // プレイヤーの操作完了のリストを作る
    // 全員の操作が完了したら、SyncBattleDataを送信
    private List<string> readyNextActionPlayerUIDs = new List<string>();

    /// <summary>
    /// Held on the master between ReadyNextAction calls. The latest non-null value wins, and both
    /// are cleared once the action is dispatched.
    /// </summary>
    private byte[] saveData;
    private string nextActionName;
    /// <summary>
    /// Gates WaitInitData. It starts false, so no sync request goes out until Init or a received
    /// CanNextAction sets it true.
    /// </summary>
    private bool isNextActionComplete = false;

    /// <summary>
    /// 参加プレイヤー
    /// </summary>
    public List<PhotonPlayer> JoinPhotonPlayers { get; set; }

    /// <summary>
    /// 参加プレイヤー情報
    /// </summary>
    public List<PlayerInfo> JoinPlayerInfos
    {
        get
        {
            // Parses each player's "PlayerInfo" JSON custom property on every access, so each read
            // builds a new list.
            return JoinPhotonPlayers
                .Select(x => JsonUtility.FromJson<PlayerInfo>((String)x.customProperties["PlayerInfo"])).ToList();
        }
    }

    /// <summary>
    /// 全プレイヤーの操作が完了したか
    /// </summary>
    /// <value><c>true</c> if is can next action; otherwise, <c>false</c>.</value>
    public bool IsCanNextAction { get; set; }

    /// <summary>
    /// オブジェクトを取得する
    /// </summary>
    public static PhotonController Get()
    {
        var obj = GameObject.Find("PhotonController");
        return obj != null ? obj.GetComponent<PhotonController>() : null;
    }

    /// <summary>
    /// 初始化 - 只在对象被创建后 调用一次。
    /// </summary>
    private void Awake()
    {
        PhotonController[] objs = GameObject.FindObjectsOfType<PhotonController>();
        if (objs.Length > 1)
        {
            // When a second instance appears, every instance found, this one included, is reset
            // through Init, and this object is destroyed through PhotonNetwork.
            objs.ForEach(x => x.Init());
            PhotonNetwork.Destroy(this.gameObject);
            return;
        }

        //オブジェクトが壊れないようにする
        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        saveData = null;
        nextActionName = null;
        isNextActionComplete = true;
        IsCanNextAction = false;
    }

    /// <summary>
    /// 参加プレイヤーの更新
    /// </summary>
    public void CheckJoinPhotonPlayers()
    {
        // For each remembered player missing from PhotonNetwork.playerList, reports the departure
        // by uid. JoinPhotonPlayers itself is not changed here.
        JoinPhotonPlayers
            .Where(x => PhotonNetwork.playerList.All(y => y != x))
            .ToList()
            .ForEach(
                x =>
                {
                    PlayerInfo playerInfo = PlayerInfo.ToObject(x.customProperties);
                    MasterController.Instance.Photon.LeavePlayer(playerInfo.Uid);
                });
    }

    /// <summary>
    /// 全員の操作が完了するのを待つ
    /// </summary>
    public IEnumerator WaitForSynchronization(string actionName = "NextAction", byte[] bytes = null)
    {
        // ルームにいる場合に限り全員の操作完了を待ちます
        if (PhotonNetwork.inRoom && JoinPhotonPlayers != null && JoinPhotonPlayers.Count > 1)
        {
            SetNextActionSync(actionName, bytes);
            // Polls every 0.2 seconds until CanNextAction raises the flag for an action that sets
            // it. Actions that set no flag never end this wait.
            while (!IsCanNextAction)
                yield return new WaitForSeconds(0.2f);

            // フラグを戻しておこう
            IsCanNextAction = false;
        }

        yield return null;
    }

    private IEnumerator RateResultStartApiRequestAsync(bool isSuccess, byte[] responseJsonBytes)
    {
        bool isFind = false;
        // Retries every 0.2 seconds, with no limit, until the battle scene exists and has started
        // waiting for the host's preparation data.
        while (!isFind)
        {
            //バトルシーン
            GameObject obj = GameObject.Find("BattleScene");
            if (obj != null)
            {
                var scene = obj.GetComponent<MonsumSceneBase>();
                // ゲストのシーンがホストの準備データを待ち始めてから渡す
                if (scene is BattleScene && ((BattleScene)scene).completionPrepareAsync != null)
                {
                    ((BattleScene)scene).ResultStartApiRequestAsync(isSuccess, responseJsonBytes);
                    break;
                }
            }
            yield return new WaitForSeconds(0.2f);
        }

        yield return null;
    }

    /// <summary>
    /// 次の処理に向けて同期
    /// </summary>
    public void SetNextActionSync(string actionName, byte[] bytes = null)
    {
        StartCoroutine(WaitInitData(actionName, bytes));
    }

    private IEnumerator WaitInitData(string actionName, byte[] bytes)
    {
        // 前回の処理が終えていなかったら終わるまで待機
        while (!isNextActionComplete)
            yield return new WaitForEndOfFrame();

        // Cleared before the report is sent, so a second request from this client waits here until
        // the matching CanNextAction arrives.
        isNextActionComplete = false;

        if (PhotonNetwork.isMasterClient || !PhotonNetwork.inRoom)
        {
            ReadyNextAction(actionName, MonsumCache.Uid, bytes);
        }
        else
        {
            photonView.RPC("ReadyNextAction", PhotonTargets.MasterClient, actionName, MonsumCache.Uid, bytes);
        }
    }

    private IEnumerator WaitNextTurn(byte[] saveBytes)
    {
        LoadStageInfo(saveBytes);

        // The stage data is loaded first, and the turn only advances once the enemies report
        // ready.
        while (!MasterController.Instance.turnsController.AreEnemiesReady())
            yield return new WaitForSeconds(0.2f);

        MasterController.Instance.turnsController.NextTurn(false);
    }

    /// <summary>
    /// 指定の処理に向けているプレイヤーのチェック
    /// 全員が完了いていたら処理の実行
    /// </summary>
    [PunRPC]
    public void ReadyNextAction(string actionName = null, string uid = null, byte[] saveBytes = null)
    {
        if (saveBytes != null)
            saveData = saveBytes;

        if (actionName != null)
            nextActionName = actionName;

        // A repeated uid is ignored, so a client that reports twice counts once.
        if (uid != null && !readyNextActionPlayerUIDs.Any(x => x == uid))
            readyNextActionPlayerUIDs.Add(uid);

        // Counts the joined players still missing. For example, with 3 joined and 2 uids recorded,
        // cnt ends at 1 and nothing fires; a third distinct uid brings it to 0. Recorded uids of
        // players who are not joined do not lower the count.
        int cnt = JoinPlayerInfos.Count;
        JoinPlayerInfos.ForEach(x =>
        {
            if (readyNextActionPlayerUIDs.Any(y => y == x.Uid))
                cnt--;
        });

        if (cnt <= 0 && nextActionName != null)
        {
            // Runs on the master first and is then broadcast, so every client handles the same
            // action with the same payload.
            CanNextAction(nextActionName, saveData);
            photonView.RPC("CanNextAction", PhotonTargets.Others, nextActionName, saveData);
            // Resets the buffer so the next barrier starts empty.
            saveData = null;
            nextActionName = null;
            readyNextActionPlayerUIDs.Clear();
        }
    }

    private void LoadStageInfo(byte[] saveBytes)
    {
        if (saveBytes != null)
        {
            // The payload is a gzip-compressed JSON string that replaces the multiplayer stage
            // info before the battle info is reloaded from it.
            MasterController.Instance.saveLoadStageMultiplayer.stageInfoMultiplayer = JsonUtility.FromJson<StageInfoMultiplayer>(GZipStream.UncompressString(saveBytes));
            MasterController.Instance.saveLoadStageMultiplayer.LoadBattleInfo();
        }
    }

    [PunRPC]
    private void CanNextAction(string actionType, byte[] saveBytes)
    {
        switch (actionType)
        {
            //初期化
            case "InitData":
                MasterController.Instance.Photon.Init();
                MasterController.Instance.battleUIController.PlayPlayerTurn();
                break;

            case "NextTurn":
                StartCoroutine(WaitNextTurn(saveBytes));
                break;

            case "NextUnitTurnSecond":
                LoadStageInfo(saveBytes);
                StartCoroutine(MasterController.Instance.turnsController.NextUnitTurnSecond(false));
                break;

            case "SyncBattleData":
                LoadStageInfo(saveBytes);
                StartCoroutine(MasterController.Instance.turnsController.ContinueNextTurn(false));
                break;

            case "SyncBattleDataNextStage":
                LoadStageInfo(saveBytes);
                BlockTouchController.Instance.SetActive(false, 0f);
                MasterController.Instance.battleUIController.ResumeOperation();
                MasterController.Instance.unitsController.SetCountTurnTimeCoroutine(true);
                break;

            case "Win":
                MasterController.Instance.turnsController.Win();
                break;

            case "FinalStageResult":
                // For this action the payload holds compressed battle detail JSON rather than
                // stage info.
                MasterController.Instance.battleData.detailData = JsonUtility.FromJson<BattleDetailData>(GZipStream.UncompressString(saveBytes));
                IsCanNextAction = true;
                break;

            case "PreLoadDataBattle":
            case "InitDataMap":
            case "NextAction":
            case "NextUnitTurn":
            case "PullTouchDragEnd":
            case "GameInitComplete":
                // These actions carry no data. They only release a coroutine waiting in
                // WaitForSynchronization.
                IsCanNextAction = true;
                break;
        }

        // Reopens the gate for the next request whatever the action name was, including names with
        // no case.
        isNextActionComplete = true;
    }

    [PunRPC]
    private void ResultStartApiRequestAsync(bool isSuccess, byte[] responseJsonBytes)
    {
        // The RPC returns at once, and delivery to the battle scene is deferred to a polling
        // coroutine.
        StartCoroutine(RateResultStartApiRequestAsync(isSuccess, responseJsonBytes));
    }
}
