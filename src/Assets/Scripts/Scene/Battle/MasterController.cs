using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tools.StageCreator;
using App.Api.Stages;
using App.Common;
using App.Data.Cache;
using App.Manager;
using App.Define;
using App.Scene.Battle.SaveLoad;
using App.Scene.Battle.Unit;
using App.Scene.Battle.Stage;
using App.Scene.Battle.CameraBattle;
using App.Scene.Battle.Controller;
using App.View.Window;
using App.View.Control;
using ExitGames.Client.Photon;
using UniRx;
using System;
using App.Scene.Battle;
using App.Scene.Battle.UI;

/// <summary>
/// Scene-wide hub reached through Instance that finds the battle or stage-creator components,
/// builds the battle data in PreLoadDataBattle, then runs the intro sequence in InitUIBattle.
/// PreLoadDataBattle must finish first, because InitUIBattle uses UiRootGO, BackUiRootGO,
/// unitsController and turnsController, which only InitReferences assigns.
/// </summary>
public sealed class MasterController : Singleton<MasterController> {
private App.Api.Stages.PreparationResponse _preparationResponse;
    public enum Config{
        BattleScene,
        StageCreator
    }

    /// <summary>
    /// Assigned only by InitSceneConfig from the active scene name; until then it holds the enum
    /// default, BattleScene, so IsBattleScene returns true before PreLoadDataBattle has run.
    /// </summary>
    public MasterController.Config sceneConfig { get; private set;}
    public UnitsController unitsController { get; private set;}
    public TurnController turnsController { get; private set; }
    public MapManager mapManager { get; private set;}
    public Transform attacksEnemy { get; private set; }
    public Transform attacksPlayer { get; private set; }
    public StageLoaderRuntime stageLoadRuntime { get; private set; }
    public CameraController cameraController { get; private set; }

    public Camera UICamera { get; private set; }
    public Camera battleCamera { get; private set; }
    public GameObject UiRootGO { get; private set; }
    public GameObject BackUiRootGO { get; private set; }

    public BattleUIController battleUIController { get; set; }
    public BattleBackUIController battleBackUIController { get; set; }

    public PrefabPoolController prefabPoolController { get; private set; }
    /// <summary>
    /// Cleared at the start of PreLoadDataBattle and set true in InitUIBattle only after both UI
    /// controllers have run InitData.
    /// </summary>
    public bool dataInitComplete { get; set; }
    public GameObject unitUI { get; private set; }
    public LogCombat logCombat { get; private set; }
    /// <summary>
    /// Rebuilt from preparationResponse in PreLoadDataBattle unless a battle-scene resume
    /// (isReturnBattle) keeps the existing one; InitPools sizes the prefab pools from it, so it
    /// must be assigned before InitPools.
    /// </summary>
    public BattleData battleData { get; set; }

    private MasterControllerPhoton _photon;

    public App.Api.Stages.PreparationResponse preparationResponse
    {
        get{return _preparationResponse;}
        // Reads come only from the field; the cache copy is written on each set and is not read
        // back in this class.
        set
        { 
            _preparationResponse = value;
            // 新バージョンのデータ環境ではCacheから値を取得できるので移行を進めていく.
            MonsumCache.StagePreparationResponse = value; 
        }
    }

    /// <summary>
    /// Captured once in InitReferences from the "center_pos" object, so later movement of that
    /// object is not reflected here.
    /// </summary>
    public Vector3 centerPos {get; private set;}
    public bool ShowFreeContinue {get;set;}
    public bool IsTutorialStage {get;set;}
    public bool IsRetireDisable {get;set;}

    public CharacterReposition characterReposition { get; set; }
    public ConfigStageTool configStageTool{get;set;}
    /// <summary>
    /// True when resuming saved progress: PreLoadDataBattle then takes the map index and active
    /// player from stageInfoRuntime, and InitUIBattle may replay the saved shot. InitUIBattle
    /// clears it at the end of the intro.
    /// </summary>
    public bool isReturnBattle{get; set;}
    public SaveLoadStageRuntime saveLoadStageRuntime{get; set;}
    public SaveLoadStageMultiplayer saveLoadStageMultiplayer{get;set;}
    public StageController stageController{get;set;}
    /// <summary>
    /// Reset to 0 at the start of each PreLoadDataBattle.
    /// </summary>
    public int currentMaxHate { get; set; }
    /// <summary>
    /// Becomes true only at the very end of the InitUIBattle chain, after turns are initialised.
    /// </summary>
    public bool IsMenuButtonEnable { get; set; }
    public BattleGameConfig battleGameConfig { get; set; }

    public float lastTimeRayCastUpdated { get; set; }

    public bool IsShowLineRenderer 
    {
        get{
            return false;
            
        }
    }

	/// <summary>
	/// The first access looks the component up on this GameObject; if the component is absent, the
	/// result stays null and the lookup repeats on every access.
	/// </summary>
	public MasterControllerPhoton Photon {
        get
        {
            // おそらくゲーム開始時、キャッシュされていないのでGetComponentしている
            if (_photon == null) 
            {
                _photon = GetComponent<MasterControllerPhoton>();
            }
            return _photon;
        }
    }

    public bool IsDebugModeToPhoton {
        get{return false;}
    }

    /// <summary>
    /// Unity calls this with true when the app is paused and false on resume; only the pause case
    /// saves, so progress is stored before the app goes to the background.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if(pauseStatus)
        {
            SerialaizeStage();
        }
    }

    /// <summary>
    /// Without a runtime saver, such as in the stage creator where InitReferences assigns none, the
    /// cached runtime data is cleared so no older progress is left to resume from.
    /// </summary>
    public void SerialaizeStage()
    {
        if(saveLoadStageRuntime != null)
        {
            saveLoadStageRuntime.SaveStageInCache();
        }
        else
        {
            MonsumCache.StageInfoRunTimeData = null;
        }
    }

    /// <summary>
    /// Any scene whose name differs from the stage creator scene constant is treated as a battle
    /// scene.
    /// </summary>
    void InitSceneConfig()
    {
        var sceneName = SceneManager.GetActiveScene().name;
        if(sceneName == Constant.STAGE_CREATOR_SCENE)
        {
            sceneConfig = Config.StageCreator;
        }
        else
        {
            sceneConfig = Config.BattleScene;
        }
    }
        
    /// <summary>
    /// Coroutine order: scene config, optional multiplayer wait and sync, references, game config,
    /// map and battle data, units, map data, pools, camera. Each later step relies on objects
    /// produced by an earlier one.
    /// </summary>
    public System.Collections.IEnumerator PreLoadDataBattle()
    {
        InitSceneConfig();

        // ジョインする際に1秒待っているためここでも待つ
        if(IsBattleScene() && PhotonNetwork.inRoom && MultiPlayController.Instance.IsMultiBattle)
        {
            // Waits 2 seconds, longer than the join wait mentioned below.
            yield return new WaitForSeconds(2.0f);

            // 入室できているのか確認
            Photon.Controller.CheckJoinPhotonPlayers();

            // 他の端末とデータ同期待たす（MasterControllerがオフにされ、ReadyNextActionが呼び出されないように）
            yield return StartCoroutine(Photon.Controller.WaitForSynchronization(
                "PreLoadDataBattle", 
                null));
        }

        currentMaxHate = 0;
        dataInitComplete = false;

        // Must run before the lines below, which use configStageTool, battleCamera, mapManager and
        // stageLoadRuntime as it assigns them.
        InitReferences();

        if(IsStageCreatorScene()){
            // configStageTool is found by InitReferences only in the stage creator scene, so this
            // branch must stay limited to that scene.
            battleGameConfig = configStageTool.battleGameConfig;
        }
        else{
            battleGameConfig = new BattleGameConfig();
        }

        battleCamera.enabled = false;
        characterReposition = new CharacterReposition();
        mapManager.InitUIFade();
      
            // The two battle branches differ only in order: with the stub, the map loads before
            // battleData is built, and otherwise after. The stage creator rebuilds battleData even
            // when isReturnBattle is set, and loads no map here.
            if(sceneConfig == Config.BattleScene && AppDefine.UseStub == true)
            {
                //　　このScene内で使用したデータが残り、テストができないので
                //　　毎回初期化させる
                stageLoadRuntime.LoadMap();
                // 配置ツールからの再開では初期化しない
                if(!isReturnBattle)
                {
                    battleData = new BattleData(preparationResponse);
                }
            }
            else if(sceneConfig == Config.BattleScene && AppDefine.UseStub == false)
            {
                // 配置ツールからの再開では初期化しない
                if(!isReturnBattle)
                {
                    battleData = new BattleData(preparationResponse);
                }
                stageLoadRuntime.LoadMap();
            }
            else
            {
                battleData = new BattleData(preparationResponse);
            }

        // Units must be registered before map data, pools and camera are initialised below.
        yield return StartCoroutine(UnitReferencesManager.Instance.AddAllUnits());

        if(isReturnBattle){
            // Resuming restores the saved map index and active player; a fresh start uses map
            // index 1 and battle id 0 for the active player.
            yield return StartCoroutine(mapManager.InitData(saveLoadStageRuntime.stageInfoRuntime.mapIndex));

            unitsController.battleIdActivePlayer = saveLoadStageRuntime.stageInfoRuntime.battleIdActivePlayer;
        }else{
            yield return StartCoroutine(mapManager.InitData(1));
            unitsController.battleIdActivePlayer = 0;
        }
        // Runs after battleData is final for this load, because the pools are built from it.
        InitPools();
        cameraController.InitData();

        // ★★ 最適化 ★★
        // この巡回の起動するタイミングでガーベージコレクトを走らせる（実験的）
        GC.Collect();
    }

    /// <summary>
    /// Call after PreLoadDataBattle has completed. ShowStartQuest, CheckBoss, ShowEnemies and a
    /// 1-second timer are chained through OnCompleted handlers, so each starts only when the
    /// previous one ends; their emitted values are ignored.
    /// </summary>
    public void InitUIBattle(){
        // Passing true includes inactive children, so the controller is found even while its
        // object is disabled.
        battleUIController = UiRootGO.GetComponentInChildren<BattleUIController>(true);
        battleBackUIController = BackUiRootGO.GetComponent<BattleBackUIController>();
        // Touch is blocked for the whole intro. At the end of the chain it is released only when
        // not in a room; in a room this method leaves it blocked.
        BlockTouchController.Instance.SetActive(true);
        
        battleUIController.InitData();
        battleBackUIController.InitData();
        
        dataInitComplete = true;

        //キャラクター出現（バトルじゃないとき出現）
        Observable.FromCoroutine(battleUIController.battleUIMenusManager.ShowStartQuest)
        .Subscribe(x => {}
        , () =>
        {
            Observable.FromCoroutine(unitsController.CheckBoss)
            .Subscribe(y => {
            }
            , () =>
            {
                Observable.FromCoroutine(unitsController.ShowEnemies)
                .Subscribe(z => {}
                , () =>
                {
                    Observable.Timer(TimeSpan.FromSeconds(1.0f)).Subscribe(xx => {}
                    , () =>
                    {
                        if(IsTutorialStage)
                        {
                            // The tutorial stage adds 1000 hate to the first player, for example 0
                            // becomes 1000, before the tutorial UI is shown.
                            unitsController.players[0].battleUnitInfo.hateChecker.Hate += 1000;
                            battleUIController.ShowTutorial();
                        }
                        // Turns are initialised after the enemies have appeared and before either
                        // the saved shot is replayed or progress is saved.
                        turnsController.InitData();
                        // A resume that has a saved shot replays it on the active player and skips
                        // the save below; a resume without one falls through to the save path like
                        // a fresh start.
                        if(isReturnBattle == true && saveLoadStageRuntime.stageInfoRuntime.shotInfo != null)
                        {
                            UnitPlayer player = unitsController.GetActivePlayer();
                            player.PlayShotSaved();
                        }
                        else
                        {
                            if(IsBattleScene())
                            {
                                // キャラクターの出現完了後に進行状況を保存
                                saveLoadStageRuntime.SaveStageInfoRunTime();
                            }
                            // In a room, pending UI input is cancelled and the turn timer is
                            // stopped before battle data is synced under the
                            // "SyncBattleDataNextStage" key.
                            if(PhotonNetwork.inRoom)
                            {
                                battleUIController.CancelOperation();
                                unitsController.SetCountTurnTimeCoroutine(false);
                                MasterController.Instance.turnsController.SyncBattleData("SyncBattleDataNextStage");
                            }
                            else
                            {
                                BlockTouchController.Instance.SetActive(false);
                        }
                        }
                        // Cleared so the next PreLoadDataBattle starts fresh unless the flag is
                        // set again.
                        isReturnBattle = false;
                        IsMenuButtonEnable = true;
                    }
                    );
                }
                );
            }
            );
        }
        );
    }

    //シーン中の重要なComponentの参照を行っています
    void InitReferences(){
        // Battle-scene components live on "map_load". GameObject.Find returns null when that
        // object is missing, and the GetComponent call on the next line then throws.
        if(sceneConfig == Config.BattleScene){
            GameObject mapload = GameObject.Find("map_load");
            stageLoadRuntime = mapload.GetComponent<StageLoaderRuntime>();
			stageController = mapload.GetComponent<StageController>();
            saveLoadStageRuntime = mapload.GetComponent<SaveLoadStageRuntime>();
            if(PhotonNetwork.inRoom == true)
            {
                // The multiplayer saver is attached only while in a room; outside a room the
                // property keeps whatever value it already had.
                saveLoadStageMultiplayer = mapload.AddComponent<SaveLoadStageMultiplayer>();
            }
        }
        else{
            stageController = GameObject.Find("stage_tool").GetComponent<StageController>();
        }
        unitsController = transform.GetComponent<UnitsController>();
        
        attacksEnemy = transform.GetChildTransformRecursive("attacks_enemy");
        attacksPlayer = transform.GetChildTransformRecursive("attacks_player");
        // The camera and its controller come from the same tagged object, which is looked up
        // twice.
        battleCamera = GameObject.FindGameObjectWithTag(Tags.BattleCamera.StringValue()).GetComponent<Camera>();
        cameraController = GameObject.FindGameObjectWithTag(Tags.BattleCamera.StringValue()).GetComponent<CameraController>();
        UICamera = GameObject.FindGameObjectWithTag(Tags.CameraUI.StringValue()).GetComponent<Camera>();
        prefabPoolController = transform.GetComponent<PrefabPoolController>();
        mapManager = transform.GetComponent<MapManager>();
        turnsController = transform.GetComponent<TurnController>();

        UiRootGO = GameObject.FindGameObjectWithTag(Tags.UIRootBattle.StringValue());
        BackUiRootGO = GameObject.FindGameObjectWithTag(Tags.BackUIRootBattle.StringValue());

        unitUI = GameObject.FindGameObjectWithTag(Tags.UnitsUI.StringValue());
        logCombat = GetComponent<LogCombat>();
        centerPos = GameObject.Find("center_pos").transform.position;
        
        // Cleared in the battle scene so that no stage-tool reference from another scene is kept.
        if(sceneConfig == Config.StageCreator){
            configStageTool = GameObject.Find(Constant.CONFIG).GetComponent<ConfigStageTool>();
        }else{
            configStageTool = null;
        }
    }

    void InitPools()
    {
        prefabPoolController.InitBattlePools(battleData);
    }

    /// <summary>
    /// 現在のSceneがバトルシーンかどうかを返します.
    /// </summary>
    public bool IsBattleScene(){
        return sceneConfig == Config.BattleScene;
    }

    /// <summary>
    /// 現在のSceneがステージクリエイターシーンかどうかを返します.
    /// </summary>
    public bool IsStageCreatorScene(){
        return sceneConfig == Config.StageCreator;
    }

    /// <summary>
    /// Also reached from the TimeOutTurn RPC in MasterControllerPhoton, so every client receiving
    /// it cancels input and advances the turn the same way.
    /// </summary>
    public void TimeOutTurn()
    {
        // UIでの入力をキャンセルし、キャンセルしなかった場合ターンを進行させない処理を行っているのでnextTurnスキップはtrue
        battleUIController.CancelOperation();
        // タイムアウトしたのでターンを進める
        turnsController.NextTurn(true);
    }
}

/// <summary>
/// Network side of the battle. Non-master clients send ReportConnecting every 3 seconds, and the
/// master checks every 5 seconds. A player who misses two checks in a row is disconnected. The
/// PunRPC methods below relay input, turn and unit events into the local controllers.
/// </summary>
public class MasterControllerPhoton : Photon.MonoBehaviour
{
    // サーバーへの定期的な接続確認をする間隔
   	private const int ConnectCheckTime = 5;
	// サーバーへの定期的な接続報告をする間隔
	private const int ConnectReportTime = 3;
    /// <summary>
    /// Number of entries WaitLeavePlayerChangeCoroutine waits for in unitsController.players before
    /// handling a departure.
    /// </summary>
    private const int PartyCount = 4;

    /// <summary>
    /// Filled by the ReportConnecting RPC and consumed by the master's check loop; the list is
    /// created when that loop starts.
    /// </summary>
    private List<string> reportPlayerUids;

    PhotonController _controller;
    /// <summary>
    /// On first access, obtains the controller and calls its Init exactly once; later accesses
    /// return the cached instance.
    /// </summary>
    public PhotonController Controller 
    {
        get
        {
            if(_controller == null)
            {
                _controller = PhotonController.Get();
                _controller.Init();
            }
            return _controller;
        }
    }

	/// <summary>
	/// Starts both loops; each exits at once when the client has the wrong role, so a client in a
	/// room runs only one of them.
	/// </summary>
	public void Init()
	{
		StartCoroutine(CheckConnectingRegularly());
		StartCoroutine(ReportConnectingRegularly());
	}

	#region Coroutine
	//一定時間おきにみんながサーバーに接続できているか確認する。
	//反応が無い人がいるなら通信を切断する。
	IEnumerator CheckConnectingRegularly()
	{
		if(!PhotonNetwork.isMasterClient)
		{
			yield break;
		}

		// Players that missed the previous check. Example: player B stops reporting; the check at
		// 5 s finds no uid, so B is added here; the check at 10 s finds B listed and disconnects
		// B.
		List<PhotonPlayer> unconfirmedPlayers = new List<PhotonPlayer>();
		reportPlayerUids = new List<string>();
		while(MasterController.Instance.turnsController.isInButtle)
		{
			yield return new WaitForSeconds(ConnectCheckTime);
			// 途中で全員反応しなくなったときは処理を止める
			if(!MasterController.Instance.turnsController.isInButtle)
			{
                yield break;
			}
			if(!PhotonNetwork.inRoom)
			{
				yield break;
			}
			//反応を確認する
			for(int i=0; i < Controller.JoinPhotonPlayers.Count; i++)
			{
				PhotonPlayer x = Controller.JoinPhotonPlayers[i];
				// MasterClientは除く
				if(x == PhotonNetwork.masterClient)
				{
					continue;
				}
				// ユーザーIDからPlayerInfoを取得
				var info = PlayerInfo.ToObject(x.customProperties);
				// The matching uid is removed once it is seen, so one report counts for a single
				// check only.
				bool reported = reportPlayerUids.Any(uid => uid == info.Uid);
				// 応答を受け取ったらリストから除外
				if(reported)
				{
					reportPlayerUids.Remove(info.Uid);
				}
				// PlayerListから除外されている場合
				if(!PhotonNetwork.playerList.Any(y => y == x) ||
					// または応答がない場合
					!reported)
				{
					// 次の確認時も応答がないようであれば
					if(unconfirmedPlayers.Any(y => y == x))
					{
                        // 切断する
						PhotonNetwork.CloseConnection(x);
						Debug.Log(info.UserName + "を切断");
                        // 自分自身にも切断処理を行う
						LeavePlayer(info.Uid);
                        // 他のプレイヤーにも情報を通知する
                        photonView.RPC(
                            "LeavePlayer",
                            PhotonTargets.Others,
                            info.Uid);
						// ターン終了待ち状態から抜け出す
						Controller.ReadyNextAction();
						// Removed so that the disconnected player is not processed again by a
						// later check.
						unconfirmedPlayers.Remove(x);
					}
					else
					{
						// 応答なしのリストに載せる
						unconfirmedPlayers.Add(x);
					}
				}
				// 応答が無いと判断されていたが応答があったので削除
				else if(unconfirmedPlayers.Any(y => y == x))
				{
					unconfirmedPlayers.Remove(x);
				}
			}
		}
	}
	//一定時間おきにサーバーに接続できているか報告する。
	IEnumerator ReportConnectingRegularly()
	{
		// Only clients in a room that are not the master report.
		if(!PhotonNetwork.isNonMasterClientInRoom)
		{
			yield break;
		}
		while(MasterController.Instance.turnsController.isInButtle)
		{
			// Reports continue every 3 seconds while the battle is active and stop once this
			// client leaves the room.
			yield return new WaitForSeconds(ConnectReportTime);
			if(!PhotonNetwork.inRoom)
			{
				yield break;
			}
			// マスタークライアントに自分のユーザーIDを送信する
			photonView.RPC(
				"ReportConnecting",
				PhotonTargets.MasterClient,
				MonsumCache.Uid);
		}
		yield break;
    }

    /// <summary>
    /// 画面上にいるプレイヤー（モンスーム側用語でユニット）たちの情報（プラモや名前など）が更新されるのを待つ
    /// </summary>
	IEnumerator WaitLeavePlayerChangeCoroutine(string leavePlayerUid)
	{
        // 呼び出し元で参加者リストが更新されるのを1フレーム待つ
        yield return null;
        // unitsControllerの読み込みを待つ
        while(MasterController.Instance.unitsController == null)
        {
            // Polls every half second until the unit controller, its player list and all four
            // party entries exist, so a departure can be handled even during loading.
            yield return new WaitForSeconds(0.5f);
        }
        // 配列player初期化を待つ
        while(MasterController.Instance.unitsController.players == null)
        {
            yield return new WaitForSeconds(0.5f);
        }
        // 参加者４人の配列が揃うのを待つ
        while(MasterController.Instance.unitsController.players.Count < PartyCount)
        {
            yield return new WaitForSeconds(0.5f);
        }
		// 試合続行不可能な状況になったら
		if(Controller.JoinPhotonPlayers.Count <= 1) {
			MasterController.Instance.unitsController.SetCountTurnTimeCoroutine(false);
            if(PhotonNetwork.inRoom) {
                PhotonNetwork.Disconnect();
            }
			MasterController.Instance.battleUIController.stampWindowOpenButton.Close();
		}
		else
		{
			// ホストプレイヤー取得
			var hostPlayer = MasterController.Instance.unitsController.players.First();
			// 中途離脱した参加者と同じ位置にいるプラモを、UID をホストのプレイヤーUID に同期することでホストにクライアントに同期する
			MasterController.Instance.unitsController
				.players
				.Skip(1)
				// 中途離脱したプレイヤーまたはマスタークライアントのゲーム情報を持っているプレイヤー
				.Where(x => x.Uid == leavePlayerUid || x.Uid == hostPlayer.Uid)
				.ForEach(x => {
					// ホストと同じUIDに更新する
					x.Uid = hostPlayer.Uid;
					// ユーザーネームをホストのものに変更
					x.BattleCharacterInfo.user_name = hostPlayer.BattleCharacterInfo.user_name;
					// プレイヤー配列位置を同期
					x.BattleCharacterInfo.player_num = hostPlayer.BattleCharacterInfo.player_num;
					// プレイヤープラモのユーザー情報を更新
					x.graphicController.uiController.InitData(x);
				});
			// プレイヤーのデータを更新したので、ターンタイムをまた算出を再開する
			MasterController.Instance.unitsController.SetCountTurnTimeCoroutine(true);
		}
	}
	#endregion

	#region RPCのメソッド群
	[PunRPC]
	void ReportConnecting(string uid)
    {
		// Duplicate reports within one interval are stored once.
		if(!reportPlayerUids.Any(x => x == uid))
        {
			reportPlayerUids.Add(uid);
        }
	}
    [PunRPC]
    void CompleteActiveTurn()
    {
        // Sets the flag on the turn controller whenever any peer sends this RPC.
        MasterController.Instance.turnsController.IsCompleteTurnToActivePlayer = true;
    }
    [PunRPC]
    void TimeOutTurn()
    {
        MasterController.Instance.TimeOutTurn();
    }

	//RPCなので引数が増えた( 引数変更時は移行注意 )
	[PunRPC]
	public void LeavePlayer(string uid)
	{
		// 自分自身がRPCを受けた場合切断
		if(uid == MonsumCache.Uid && PhotonNetwork.inRoom) {
			// If the uid is this client's own, it disconnects and skips the rest of the handling.
			PhotonNetwork.Disconnect();
			return;
		}

		// An unknown uid is ignored, so nothing is notified or removed.
		var playerInfo = Controller.JoinPlayerInfos.FirstOrDefault(x => x.Uid == uid);
		if(playerInfo == null){ return; }

		// 操作対象だった場合次のプレイヤーに変更する.
		if(PhotonNetwork.isMasterClient)
		{
            // Only the master advances the active player past the leaver.
            Controller.ReadyNextAction(uid: uid);
        }

		// PlayerListが変わった後実行される処理を登録する
        StartCoroutine(WaitLeavePlayerChangeCoroutine(uid));

		NotifyView.AddNotify(
			App.Localize.LocalizationKey.multi_play_notify_message_player_disconnect,
			new string[]{playerInfo.UserName});
		// 次に操作できるプレイヤーが変わるのを通知する
		if(PhotonNetwork.isMasterClient)
		{
			// Only the master also learns that control now falls to it.
			NotifyView.AddNotify(
				App.Localize.LocalizationKey.multi_play_notify_message_operation_is_you);
		}

		// The joined player is matched by the uid decoded from its custom properties.
		var photonPlayer = Controller
			.JoinPhotonPlayers
			.FirstOrDefault(x => playerInfo.Uid == PlayerInfo.ToObject(x.customProperties).Uid);
		if(photonPlayer != null)
		{
			Controller.JoinPhotonPlayers.Remove(photonPlayer);
		}
	}

	/// <summary>
	/// The pull-touch RPCs replay the sender's drag input on the local PullTouchUIController, so
	/// other clients mirror the aim.
	/// </summary>
	[PunRPC]
	void PullTouchPress(Vector3 mousePosition, bool isDown, bool pullGuidVisibility)
	{
		MasterController.Instance.battleUIController.PullTouchUIController.PullTouchPress(
			mousePosition,
			isDown,
			pullGuidVisibility);
	}
	[PunRPC]
	void PullTouchDragStart(Vector3 mousePosition)
	{
		MasterController.Instance.battleUIController.PullTouchUIController.PullTouchDragStart(
			mousePosition);
	}
	[PunRPC]
	void PullTouchDrag(Vector3 mousePosition, float strenghShot, float distance)
	{
		MasterController.Instance.battleUIController.PullTouchUIController.PullTouchDrag(
			mousePosition,
			strenghShot,
			distance);
	}
	[PunRPC]
	void PullTouchDragEnd(byte[] shotInfBytes, int seed)
	{
		// The shot arrives as gzip-compressed JSON bytes, which are decompressed to a string and
		// then parsed; the seed is passed on unchanged with it.
		var shotInf = JsonUtility.FromJson<ShotInfo>(
			Ionic.Zlib.GZipStream.UncompressString(shotInfBytes));
		StartCoroutine(
			MasterController.Instance.battleUIController.PullTouchUIController.PullTouchDragEnd(
				shotInf, seed));
	}
	[PunRPC]
	void SpecialSkillButtonSelected(bool selected)
	{
		MasterController.Instance.battleUIController.SpecialSkillButtonSelected(selected);
	}
	[PunRPC]
	void BattleSkillButtonSelected(bool selected, int buttonId)
	{
		MasterController.Instance.battleUIController.BattleSkillButtonSelected(selected, buttonId);
	}
	[PunRPC]
	void BattleContinue(bool isContinue)
	{
		MasterController.Instance.battleUIController.BattleContinue(isContinue);
	}
	[PunRPC]
	void CameraMoveButtonRotate(int buttonType)
	{
		MasterController.Instance.battleUIController.AddRotateCamera(buttonType);
	}
	[PunRPC]
	void BlockTouchBattle(bool value)
	{
		BlockTouchController.Instance.SetActive(value);
	}
	[PunRPC]
	void CheckDead(int enemyBattleId)
	{
		// An unknown battle id is ignored.
		var enemy = MasterController.Instance.unitsController.GetBattleEnemy(enemyBattleId);
		if(enemy != null)
		{
			enemy.CheckDeadSyncActivePlayer();
		}
	}
	[PunRPC]
    void CheckMapObjectBreak(int mapObjectId, int unitType)
    {
        var mapObject = MasterController.Instance.mapManager.GetMapObjectById(mapObjectId);
        if(mapObject != null){
			// The unit type travels as an int and is cast back to UnitType; unknown map object ids
			// are ignored.
			mapObject.ActivePlayerDead((App.Define.Battle.UnitType)unitType);
        }
    }
    [PunRPC]
    void ShowStamp(string Uid, string stampName)
    {
        Debug.Log("ShowStamp:" + stampName);
        // The stamp is shown only for a player whose uid matches. After a host takeover several
        // entries can share the host's uid, and FirstOrDefault picks the earliest one.
        var user =  MasterController.Instance.unitsController.players.FirstOrDefault(x => x.Uid == Uid);
        if (user != null)
        {
            MasterController.Instance.battleUIController.ShowStamp(user.battleId, stampName);
        }
    }
	#endregion
}
