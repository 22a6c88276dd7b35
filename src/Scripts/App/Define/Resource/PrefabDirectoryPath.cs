using App.Util;

namespace App.Define.Resource
{
    /// <summary>
    /// プレハブの格納ディレクトリパス定義.
    /// </summary>
    /// <remarks>
    /// "Resources"ディレクトリまでのパスは除く.
    /// </remarks>
    public enum PrefabDirectoryPath
    {
        /// <summary>
        /// キャラクター.
        /// </summary>
        [StringValue("Prefab/Character/")]
        Character,

        /// <summary>
        /// 共通.
        /// </summary>
        [StringValue("Prefab/Common/")]
        Common,

        /// <summary>
        /// UI用エフェクト.
        /// </summary>
        [StringValue("Prefab/Effect/UI/")]
        EffectUI,

        /// <summary>
        /// 画面用一時コンポーネント.
        /// </summary>
        /// <para>キャラクター関連.</para>
        [StringValue("Prefab/View/Character/Common/")]
        ViewCharacterCommon,

        /// <summary>
        /// 編成画面用一時コンポーネント.
        /// </summary>
        [StringValue("Prefab/View/Character/EditDeck/")]
        ViewCharacterEditDeck,

        /// <summary>
        /// 転職画面用一時コンポーネント.
        /// </summary>
        [StringValue("Prefab/View/Character/JobChange/")]
        ViewCharacterJobChange,

        /// <summary>
        /// キャラ詳細画面用一時コンポーネント.
        /// </summary>
        [StringValue("Prefab/View/Character/Detail/")]
        ViewCharacterDetail,

        /// <summary>
        /// キャラBox画面用一時コンポーネント.
        /// </summary>
        [StringValue("Prefab/View/Character/Box/")]
        ViewCharacterBox,

        /// <summary>
        /// キャラ売却選択画面用一時コンポーネント.
        /// </summary>
        [StringValue("Prefab/View/Character/Sell/")]
        ViewCharacterSell,

        /// <summary>
        /// 合成関連画面用一時コンポーネント.
        /// </summary>
        [StringValue("Prefab/View/Character/Synthesis/")]
        ViewSynthesis,

        /// <summary>
        /// アイテム画面用一時コンポーネント.
        /// </summary>
        [StringValue("Prefab/View/Item/")]
        ViewItem,

        /// <summary>
        /// ガシャ画面用一時コンポーネント.
        /// </summary>
        [StringValue("Prefab/View/Gacha/")]
        ViewGacha,

        /// <summary>
        /// 共通.
        /// </summary>
        [StringValue("Prefab/View/Common/")]
        ViewCommon,

        /// <summary>
        /// 共通コントロール一時コンポーネント.
        /// </summary>
        [StringValue("Prefab/View/Control/")]
        ViewControl,

        /// <summary>
        /// 共通ウィンドウ用一時コンポーネント.
        /// </summary>
        [StringValue("Prefab/View/Window/")]
        ViewWindow,

        /// <summary>
        /// ホーム画面用一時コンポーネント.
        /// </summary>
        [StringValue("Prefab/View/Home/")]
        ViewHome,

        /// <summary>
        /// クエスト画面用一時コンポーネント.
        /// </summary>
        [StringValue("Prefab/View/Quest/")]
        ViewQuest,

        /// <summary>
        /// ミッション画面用一時コンポーネント.
        /// </summary>
        [StringValue("Prefab/View/Mission/")]
        ViewMission,

        /// <summary>
        /// ステージ準備画面用一時コンポーネント.
        /// </summary>
        [StringValue("Prefab/View/StagePreparation/")]
        ViewStagePreparation,

        /// <summary>
        /// ローディング画面用一時コンポーネント.
        /// </summary>
        [StringValue("Prefab/View/Loading/")]
        ViewLoading,

        /// <summary>
        /// タイトル画面用一時コンポーネント.
        /// </summary>
        [StringValue("Prefab/View/Title/")]
        ViewTitle,

        /// <summary>
        /// ログイン画面用一時コンポーネント.
        /// </summary>
        [StringValue("Prefab/View/Login/")]
        ViewLogin,

        /// <summary>
        /// ダウンロード画面用一時コンポーネント.
        /// </summary>
        [StringValue("Prefab/View/Download/")]
        ViewDownload,

        /// <summary>
        /// プレゼントボックス画面用一時コンポーネント.
        /// </summary>
        [StringValue("Prefab/View/Giftship/")]
        ViewGiftship,

        /// <summary>
        /// ショップ画面用一時コンポーネント.
        /// </summary>
        [StringValue("Prefab/View/Shop/")]
        ViewShop,

        /// <summary>
        /// メダル交換所画面用一時コンポーネント.
        /// </summary>
        [StringValue("Prefab/View/MedalExchange/")]
        ViewMedalExchange,

        /// <summary>
        /// 環境設定画面用一時コンポーネント.
        /// </summary>
        [StringValue("Prefab/View/Setting/")]
        ViewSetting,

        /// <summary>
        /// バトル画面用一時コンポーネント.
        /// </summary>
        [StringValue("Prefab/View/Battle/")]
        ViewBattle,

        /// <summary>
        /// バトルリザルト画面用一時コンポーネント.
        /// </summary>
        [StringValue("Prefab/View/BattleResult/")]
        ViewBattleResult,

        /// <summary>
        /// フレンド画面用一時コンポーネント.
        /// </summary>
        [StringValue("Prefab/View/Friend/")]
        ViewFriend,

        /// <summary>
        /// バトルに使用するプレハブ.
        /// </summary>
        [StringValue("Prefab/Battle/")]
        Battle,

        /// <summary>
        /// バトル画面UI一時コンポーネント.
        /// </summary>
        [StringValue("Prefab/Battle/UI/")]
        BattleUI,

        /// <summary>
        /// 汎用バリアエフェクト.
        /// </summary>
        [StringValue("Prefab/Effect/Barrier/")]
        EffectBarrier,

        /// <summary>
        /// バトルステージで使用するオブジェクトのプレハブ(触れたら消えるタイプ).
        /// </summary>
        [StringValue("Prefab/Battle/Stage/PickObjects/")]
        PickObjects,

        /// <summary>
        /// バトルステージで使用するオブジェクトのプレハブ.
        /// </summary>
        [StringValue("Prefab/Battle/Stage/Objects/")]
        StageObjects,

        /// <summary>
        /// サウンド関連のゲームオブジェクトプレハブ.
        /// </summary>
        [StringValue("Prefab/Sound/")]
        SoundObjects,

        /// <summary>
        /// UIのエフェクトプレハブ.
        /// </summary>
        [StringValue("Prefab/Effect/BattleUI/")]
        EffectsUI,

        /// <summary>
        /// チュートリアルバトル.
        /// </summary>
        [StringValue("Prefab/Battle/Tutorial/tutorial_panel")]
        Tutorial,

        /// <summary>
        /// チュートリアル画面.
        /// </summary>
        [StringValue("Prefab/View/Tutorial/")]
        ViewTutorial,

        /// <summary>
        /// チュートリアルミッションUIのエフェクト.
        /// </summary>
        [StringValue("Prefab/Effect/UI/Tutorial/")]
        TutorialMissionEffect,

        /// <summary>
        /// ログインボーナス報酬画面.
        /// </summary>
        [StringValue("Prefab/View/LoginBonus/")]
        ViewLoginBonus,

        /// <summary>
        /// Custom Scheme View.
        /// </summary>
        [StringValue("Prefab/View/CustomScheme/")]
        ViewCustomScheme,
    }
}
