/*
 * Shows one gacha in the gacha list: title, optional remaining-time countdown, a rotating banner
 * image with a pager, a detail button, and play buttons built with GachaPlayButtonView.
 * CreateInstance caches child components, fills the properties, builds the buttons and calls
 * InitEvents. InitEvents subscribes the clicks, starts automatic image switching and starts the
 * countdown. When the countdown ends it marks the shared GachaBaseInfo as ended. OnDisable stops
 * the timer and the image stream and raises isDisable, and OnEnable then runs InitEvents again to
 * restart them.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;

using App.Api.DomainModel;
using App.Common;
using App.Define.Resource;
using App.Localize;
using App.Manager;
using App.View.Common;
using App.Util;

namespace App.View.Gacha
{
    /// <summary>
    /// ガチャ画面一覧表示用ビュー
    /// </summary>
    public sealed class GachaRowView : MonoBehaviour
    {
        // 操作定義
        enum Controls
        {
            // タイトル
            [StringValue("Title/Label")] LabelTitle,

            // 期間
            [StringValue("RemainTime")] RemainTimeContainer,
            [StringValue("RemainTime/Label")] LabelRemainTime,

            // 詳細
            [StringValue("BtnDetail")] BtnDetail,

            // イメージ
            [StringValue("Image/GachaImageTexture")] GachaImageTexture,
            [StringValue("Image/PagerContainer/Grid")] ImagePagerGrid,

            // ボタン一覧
            [StringValue("Grid")] BtnGrid,
            /// <summary>
            /// Paths are relative to the row root. The Once and Continuous children are searched
            /// beneath Grid.
            /// </summary>
            [StringValue("Grid/BtnOnce")] BtnOnce,         // ○回ボタン
            [StringValue("Grid/BtnOnce/LabelSprite")] SpriteBtnLabel,        // ○回ボタンラベルスプライト
            [StringValue("Grid/BtnOnce/LabelBuySprite")] SpriteBtnLabelBuy,   // ○回ボタンラベルスプライト(ビギナーパック時表示)
            [StringValue("Grid/BtnOnce/_Ad")] AdOnce,         // ○回ボタン宣伝

            [StringValue("Grid/BtnContinuous")] BtnContinuous,   // 10回ボタン(*回ボタン)
            [StringValue("Grid/BtnContinuous/_Ad")] AdContinuous,   // 10回ボタン宣伝
            [StringValue("Grid/BtnContinuous/_HitSurely")] HitSurely,     // 10連確定
            [StringValue("Grid/BtnContinuous/_HitSurely/_SpriteLabel")] HitSurelySpriteLabel,     // 10連確定 確率ラベル
        }

        // プレハブパス
        private static readonly string PrefabPath = PrefabDirectoryPath.ViewGacha.StringValue() + typeof(GachaRowView).Name;

        // 画像切替間隔(秒)
        const float ImageChangeInterval = 8f;

        /// <summary>
        /// Widgetの高さ
        /// </summary>
        internal int WidgetHeight { get { return this.GetComponent<UIWidget>().height; } }

        // ガチャ情報
        GachaBaseInfo _gachaBaseInfo;
        /// <summary>
        /// The setter writes the UI at once, so remainTimeGO and remainTimeLabel must already be
        /// assigned. CreateInstance does this before setting the property.
        /// </summary>
        GachaBaseInfo GachaBaseInfo
        {
            set
            {
                {
                    _gachaBaseInfo = value;
                    this.GetChildComponent<UILabel>(Controls.LabelTitle).text = value.name;
                    remainTimeGO.SetActive(value.show_time_left_flag);
                    // activeSelf reflects the SetActive call just above regardless of parents, so
                    // the end time is written only when show_time_left_flag is true.
                    if (remainTimeGO.activeSelf) {
                        remainTimeLabel.text = value.display_end_time;
                    }
                }
            }

            get
            {
                {
                    return _gachaBaseInfo;
                }
            }
        }

        // 画像URL
        string[] _imageUrls;
        /// <summary>
        /// With an empty array only the field is stored, leaving the texture and pager untouched.
        /// Otherwise the first image is shown and the pager gets one page per URL, starting at page
        /// 0.
        /// </summary>
        string[] ImageUrls
        {
            set
            {
                {
                    _imageUrls = value;
                    if (value.IsEmpty()) {
                        return;
                    }

                    // イメージ画像設定
                    gachaImageTexture.ImageUrl = value.First();
                    pagerGrid.PageCount = value.Count();
                    pagerGrid.PageIndex = 0;
                }
            }

            get
            {
                {
                    return _imageUrls;
                }
            }
        }

        // 画像切り替えのindex
        int _imageChangeIndex;
        /// <summary>
        /// The setter wraps back to 0 once the index reaches the URL count, so ++ImageChangeIndex
        /// cycles. With 3 URLs: 0 → 1 → 2 → 3 becomes 0.
        /// </summary>
        int ImageChangeIndex
        {
            set
            {
                {
                    // 切り替えのindex変更
                    _imageChangeIndex = value;
                    if (_imageChangeIndex >= this.ImageUrls.Count()) {
                        _imageChangeIndex = 0;
                    }
                }
            }

            get
            {
                {
                    return _imageChangeIndex;
                }
            }
        }

        // ページャー
        PagerGrid pagerGrid;

        // 期間/カウントダウンタイマーテキスト
        GameObject remainTimeGO;
        UILabel remainTimeLabel;

        // ボタングリッド
        UIGrid btnGrid;

        // ガチャイメージ
        GachaImageTexture gachaImageTexture;

        // ボタンタップ時に実行するイベント
        Action<GachaBaseInfo> onClickDetail;
        Action<GachaBaseInfo> onClickOnce;
        Action<GachaBaseInfo> onClickContinuous;

        // ガチャEND時に実行するイベント
        Action onEndGacha;

        // 再度有効状態になる時にイベントの購読を再開する為のフラグ
        bool isDisable;

        // データを取得時刻
        long dataGetTime;

        // 画像切り替えのストリーム
        IDisposable imageChangeStream;

        // 画像変更がスタートしたかどうか
        bool isStartImageChange;

        // カウントダウンタイマー
        CountDownTimer countDownTimer;

        // カウントダウンスタートフラグ
        bool isStartCountdown;

        /// <summary>
        /// 表示・非表示の切り替わりを監視しイベントを再購読する（再度有効になる時にイベントが流れない為）
        /// </summary>
        void OnEnable()
        {
            // イベントの購読再開
            if (this.isDisable) {
                // The flag is lowered before InitEvents so that a later disable and enable cycle
                // restarts again.
                this.isDisable = false;
                this.InitEvents();
            }
        }

        /// <summary>
        /// 表示・非表示の切り替わりを監視しイベント連鎖を止める（画面をまたいで消える事防止したい場合に有効）
        /// </summary>
        void OnDisable()
        {
            // The index is reset without touching the pager. Stopping both the countdown and the
            // image stream lets InitEvents start fresh ones after re-enabling.
            _imageChangeIndex = 0;
            this.StopCountDown();
            this.StopImageChange();
            this.isDisable = true;
        }

        /// <summary>
        /// The order of steps matters: child components are cached before the property setters that
        /// use them, and the callbacks are stored before CreateButtons and InitEvents, which hand
        /// them on or subscribe them.
        /// </summary>
        public static GachaRowView CreateInstance(GameObject parent, GachaBaseInfo gachaBaseInfo, long dataGetTime,
                                                  Action<GachaBaseInfo> onClickDetail,
                                                  Action<GachaBaseInfo> onClickOnce, Action<GachaBaseInfo> onClickContinuous, Action onEndGacha)
        {
            var prefab = Resources.Load<GameObject>(PrefabPath);
            var view = NGUITools.AddChild(parent, prefab);
            view.name = typeof(GachaRowView).Name;
            var result = view.GetComponent<GachaRowView>();

            result.remainTimeGO = view.FindChildGO(Controls.RemainTimeContainer);
            result.remainTimeLabel = view.GetChildComponent<UILabel>(Controls.LabelRemainTime);
            result.pagerGrid = view.GetChildComponent<PagerGrid>(Controls.ImagePagerGrid);
            result.gachaImageTexture = view.GetChildComponent<GachaImageTexture>(Controls.GachaImageTexture);
            result.btnGrid = view.GetChildComponent<UIGrid>(Controls.BtnGrid);
            result.GachaBaseInfo = gachaBaseInfo;
            result.ImageUrls = gachaBaseInfo.gacha_info.image_urls;
            result.dataGetTime = dataGetTime;
            result.onClickDetail = onClickDetail;
            result.onClickOnce = onClickOnce;
            result.onClickContinuous = onClickContinuous;
            result.onEndGacha = onEndGacha;

            result.CreateButtons();
            result.InitEvents();
            return result;
        }

        /// <summary>
        /// ボタンの生成
        /// </summary>
        void CreateButtons()
        {
            // The grid is emptied first so that only the buttons built here remain.
            btnGrid.transform.DestroyChildren();

            // 1回ボタンを生成
            GachaPlayButtonView.CreateInstance(btnGrid.gameObject, GachaBaseInfo, onClickOnce, onEndGacha, GachaPlayButtonType.Once);

            // 1回限りのガチャ以外の場合
            if (!GachaBaseInfo.gacha_info.only_once_flag) {
                // 10回ボタンを生成
                GachaPlayButtonView.CreateInstance(btnGrid.gameObject, GachaBaseInfo, onClickContinuous, onEndGacha,
                                                   GachaPlayButtonType.Continuous);
            }

            // Reposition lays out the one or two buttons.
            btnGrid.Reposition();
        }

        /// <summary>
        /// ボタンイベントの初期化
        /// </summary>
        private void InitEvents()
        {
            // 詳細ボタンを押した時のイベント
            this.GetChildComponent<MonsumButton>(Controls.BtnDetail).OnClickAsObservableWithRepeatCommonChain(this, 0.05, 1d)
                                                                                     .Subscribe(_ => { this.onClickDetail(GachaBaseInfo); })
                                                                                     .AddTo(this);

            // イメージをクリックした時のイベント
            if (ImageUrls.Count() > 1) {
                // Tapping the image is wired only when there are at least two images. The
                // automatic timer is stopped, the index is advanced with wrap, and the next image
                // is loaded. Only after the load completes are the pager updated and the timer
                // restarted, so the next automatic switch comes a full interval after the tap.
                this.GetChildComponent<UIWidget>(Controls.GachaImageTexture)
                    .OnClickAsObservableWithRepeatCommonChain(this, 0.05, 1d)
                    .Subscribe(x => {
                         // 画像切り替えを一旦止める
                         this.StopImageChange();
                         // 切り替えのindex追加
                         ++ImageChangeIndex;
                         // 画像変更して切り替え開始
                         gachaImageTexture.ChangeImage(ImageUrls.ElementAt(ImageChangeIndex),
                                                       () => {
                                                           pagerGrid.PageIndex = ImageChangeIndex;
                                                           this.RunImageChange();
                                                       });
                     })
                    .AddTo(this);
            }


            // 画像切り替えを開始
            RunImageChange();


            // カウントダウンスタート(まだ始まっていない時に開催期間がある場合)
            if (!this.isStartCountdown && this.remainTimeGO.activeSelf) {
                // The flag stops a second timer from starting while one is already running, for
                // example if InitEvents runs twice without a disable in between.
                this.isStartCountdown = true;
                // StopCountDown nulls the timer, so after re-enabling a new CountDownTimer is
                // created here.
                if (this.countDownTimer == null) {
                    this.countDownTimer = new CountDownTimer();
                }
                // The end time is time_left added to the dataGetTime given to CreateInstance. For
                // example, 300 and 1000 pass 1300 to DateTimeUtil.CreateDateTime. Per-tick updates
                // are ignored; only completion is handled.
                this.countDownTimer.StartCountDown(this,
                                                   DateTimeUtil.CreateDateTime(GachaBaseInfo.time_left + this.dataGetTime),
                                                   ticks => { },
                                                   () => {
                                                       // Setting IsEventEnd on the shared info makes the
                                                       // play buttons call onEndGacha from then on. The
                                                       // remaining-time text is replaced by the localized
                                                       // gacha-end title.
                                                       GachaBaseInfo.IsEventEnd = true;
                                                       this.remainTimeLabel.text =
                                                               MonsumLocalization.Get(LocalizationKey.popup_title_gacha_end);
                                                   });
            }
        }

        /// <summary>
        /// 画像切り替えを開始
        /// </summary>
        private void RunImageChange()
        {
            // 画像が2種類以上ある場合に切り替え開始
            if (!this.isStartImageChange && this.ImageUrls.Count() > 1) {
                this.isStartImageChange = true;
                // Any running stream is disposed first, so at most one interval subscription
                // drives the image.
                this.StopImageChange();
                // Every ImageChangeInterval seconds (8) the index advances with wrap and the next
                // URL is loaded, and the pager follows once loading finishes. This stream has no
                // AddTo, so only StopImageChange, which OnDisable calls, ends it.
                this.imageChangeStream = Observable.Interval(TimeSpan.FromSeconds(ImageChangeInterval))
                                                   .Subscribe(x => {
                                                        // 切り替えのindex追加
                                                        ++ImageChangeIndex;
                                                        // 画像変更してページャーindex切り替え
                                                        gachaImageTexture.ChangeImage(ImageUrls.ElementAt(ImageChangeIndex),
                                                                                      () => pagerGrid.PageIndex = ImageChangeIndex);
                                                    });
            }
        }

        /// <summary>
        /// 画像切り替え停止
        /// </summary>
        private void StopImageChange()
        {
            // Called with no stream running, this only clears the flag.
            if (this.imageChangeStream != null) {
                this.imageChangeStream.Dispose();
                this.imageChangeStream = null;
            }

            this.isStartImageChange = false;
        }

        /// <summary>
        /// カウントダウン停止
        /// </summary>
        private void StopCountDown()
        {
            // Dropping the reference forces InitEvents to create a new timer the next time a
            // countdown starts.
            if (this.countDownTimer != null) {
                this.countDownTimer.StopCountDown();
                this.countDownTimer = null;
            }
            this.isStartCountdown = false;
        }
    }
}
