/*
 * Keeps one object holding a character selection scroll view and a few preloaded textures.
 * Instance finds that object or instantiates it from Resources, and marks a new copy
 * DontDestroyOnLoad. InitCharacterScrollView runs a coroutine that creates or updates one icon per
 * UserCharacterInfo.All entry. It waits for each icon's texture, reports a running count, and
 * destroys icons whose ids are gone. It then clears IsCaching and calls onComplete.
 * LoadStaticItemTexture fills the texture properties asynchronously, so they read null until their
 * callbacks run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using App.Api.DomainModel;
using static App.Api.DomainModel.GameConfig;
using App.Define.Resource;
using App.View.Character.Box;
using App.View.Character.Common;
using App.View.Character.JobChange;
using App.View.Character.Sell;
using App.View.Character.Synthesis;
using App.View.Common;
using UniRx;
using UnityEngine;

namespace App.Scene.Common
{
    public sealed class ViewCacheController : MonoBehaviour
    {
        /// <summary>
        /// DestroyInstance destroys the object but does not clear this field. Unity's null
        /// comparison then treats the destroyed object as null, so the next Instance access finds
        /// or creates a new one.
        /// </summary>
        internal static ViewCacheController _instance;

        CharacterSelectScrollView _characterSelectScrollView;
        
        private static readonly string PrefabPath = PrefabDirectoryPath.Common.StringValue() + typeof(ViewCacheController).Name;

        /// <summary>
        /// ViewのCacheHolderのインスタンス取得処理
        /// 保持されていない場合Resourcesから生成される.
        /// </summary>
        internal static ViewCacheController Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = (ViewCacheController)FindObjectOfType(typeof(ViewCacheController));

                    if (_instance == null)
                    {
                        var prefab = Resources.Load<GameObject>(PrefabPath);
                        var newClone = (GameObject)Instantiate(prefab);
                        // Only a newly instantiated copy is made persistent. An instance found in
                        // the scene keeps its own lifetime.
                        DontDestroyOnLoad(newClone);
                        newClone.name = typeof(ViewCacheController).Name;
                        // Uses GetComponent, not GetOrAddComponent, so the prefab must carry this
                        // component or Instance returns null.
                        _instance = newClone.GetComponent<ViewCacheController>();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// キャラキターセレクトスクロールビュー
        /// </summary>
        internal CharacterSelectScrollView CharacterScrollView
        {
            get
            {
                if (_characterSelectScrollView == null)
                {
                    // Created on first access, passing this object's GameObject.
                    _characterSelectScrollView = CharacterSelectScrollView.CreateInstance(gameObject);
                }
                return _characterSelectScrollView;
            }
        }
        /// <summary>
        /// The running load subscription. It is kept so that a new InitCharacterScrollView call can
        /// cancel a load still in progress.
        /// </summary>
        private IDisposable initCharacterScrollView;

        /// <summary>
        /// 石のテクスチャ 
        /// </summary>
        internal UnityEngine.Texture ChargeStoneTexture { get; private set; }

        /// <summary>
        /// 配布石のテクスチャ 
        /// </summary>
        internal UnityEngine.Texture FreeStoneTexture { get; private set; }

        /// <summary>
        /// メダル(金)のテクスチャ
        /// </summary>
        internal UnityEngine.Texture GoldMedalTexture { get; private set; }

        /// <summary>
        /// メダル(銀)のテクスチャ
        /// </summary>
        internal UnityEngine.Texture SilverMedalTexture { get; private set; }

        /// <summary>
        /// メダル(銅)のテクスチャ
        /// </summary>
        internal UnityEngine.Texture BronzeMedalTexture { get; private set; }

        /// <summary>
        /// キャッシュ作成中か
        /// </summary>
        internal bool IsCaching { get; set; }

        /// <summary>
        /// インスタンスを破棄する.
        /// </summary>
        internal static void DestroyInstance()
        {
            if (_instance != null)
            {
                NGUITools.Destroy(_instance.gameObject);
            }
        }

        /// <summary>
        /// characterScrollViewの初期化（生成し全キャラのテクスチャを読み込みキャラクター選択スクロールに登録する）.
        /// onNext:次の処理（主にローディングバーのための処理を想定.指定した数だけ呼ばれる.）します.
        /// activeSceneView: Active表示されているSceneView。LoadIcon追加読み込みのときのみ使用する
        /// </summary>
        internal void InitCharacterScrollView(bool skip, Action onComplete, Action<int> onNext = null, MonsumSceneViewBase activeSceneView = null)
        {
            // Disposing stops the previous coroutine. Its completion handler then never runs, so
            // the previous caller's onComplete is not called by it.
            if (IsCaching && (initCharacterScrollView != null))
            {
                initCharacterScrollView.Dispose();
                initCharacterScrollView = null;
            }

            IsCaching = true;
            //AssetBundleのキャッシュ容量が始めて入手されたAssetBundleを保持し続けると容量があふれる為的な対応
            //INFO:trueでスキップした場合負荷かかり、ViewController.LoadAsyncでフレーム落ちが発生する。
            //SKipは強制ステージからスキップしたときのみ使用
            if (skip && (onComplete != null))
            {
                // With skip, onComplete runs at once, before any loading. The completion handler
                // below checks !skip, so onComplete runs exactly once either way unless the load
                // is cancelled.
                onComplete();
            }

            // FromCoroutine hands the coroutine an observer. Each OnNext count goes to onNext, and
            // OnCompleted triggers the second handler.
            initCharacterScrollView = Observable.FromCoroutine<int>(_ => LoadAsyncCharacterListIconViews(_))
                .Subscribe((count) =>
                {
                    if (onNext != null)
                    {
                        onNext(count);
                    }
                }, () =>
                {
                    IsCaching = false;
                    //アイテム売却の場合最後まで表示しているので別処理で対応
                    if (activeSceneView == null)
                    {
                        if (!skip && (onComplete != null))
                        {
                            onComplete();
                        }
                    }
                    else
                    {
                        // Only these four view types get the scroll view re-shown and reloaded,
                        // once, after every icon has loaded. Any other view only receives
                        // onComplete.
                        if ((activeSceneView is CharacterBoxSceneView) ||
                            (activeSceneView is JobChangeBaseSelectSceneView) ||
                            (activeSceneView is CharacterSellSelectSceneView) ||
                            (activeSceneView is SynthesisSelectSceneView)
                            )
                        {
                            //途中でCharacterScrollView表示に隠すによる不具合修正
                            //リロードは一度だけ
                            SetActiveCharacterScrollView(true);
                            CharacterScrollView.Reload(true);
                        }

                        if (!skip && (onComplete != null))
                        {
                            onComplete();
                        }
                    }
                });
        }

        /// <summary>
        /// スクロールに登録を行い、キャラクターの文字列再利用IDの生成も行う.（評価メダル表示の為にも.）
        /// </summary>
        IEnumerator LoadAsyncCharacterListIconViews(IObserver<int> observer)
        {
            // Reading CharacterScrollView here creates the scroll view if it does not exist yet.
            var table = CharacterScrollView.Table;

            //ここでグリッドのupdateが呼ばれる（バグ対応）
            SetActiveCharacterScrollView(false);

            // Passing true includes inactive icons, so hidden ones are matched and reused too.
            var children = table.GetComponentsInChildren<CharacterListIconView>(true);

            int count = 0;
            //UserCharacterInfo情報を更新するだけのゲームオブジェクト生成作業
            foreach (var userCharacterInfo in UserCharacterInfo.All)
            {
                // Reuses the icon whose id matches, or passes null so the yield instruction
                // creates one. The coroutine resumes once that icon's texture is loaded.
                yield return new WaitForCharacterListIconViewCache(table.gameObject, children.FirstOrDefault(y => y.UserCharacterInfo.id == userCharacterInfo.id), userCharacterInfo);

                // Counts run from 1 to N. For example, 50 characters give onNext calls with 1
                // through 50.
                observer.OnNext(++count);
            }
            //IDが一致するのは残しておくべきでない場合はDestroyする
            var cids = UserCharacterInfo.All.Select(x => x.id).ToArray();
            // Icons whose id is not in the current list are destroyed. For example, with icons for
            // ids 1, 2 and 3 and All holding 1 and 3, icon 2 is destroyed.
            children.Where(x => cids.All(y => y != x.UserCharacterInfo.id)).Select(x => x.gameObject).ForEach(NGUITools.Destroy);

            observer.OnCompleted();
        }

        /// <summary>
        /// CharacterScrollViewのActive変更
        /// </summary> 
        internal void SetActiveCharacterScrollView(bool isActive)
        {
            CharacterScrollView.gameObject.SetActive(isActive);
        }

        /// <summary>
        /// あらかじめテクスチャウリーディングしておく 
        /// </summary>
        internal void LoadStaticItemTexture()
        {
            // The five loads run independently and may finish in any order. Each property stays
            // null until its own callback assigns it.
            Cache.ChargeStone.LoadTextureAsync(texture =>
            {
                ChargeStoneTexture = texture;
            });

            Cache.FreeStone.LoadTextureAsync(texture =>
            {
                FreeStoneTexture = texture;
            });

            Cache.GoldMedal.LoadTextureAsync(texture =>
            {
                GoldMedalTexture = texture;
            });

            Cache.SilverMedal.LoadTextureAsync(texture =>
            {
                SilverMedalTexture = texture;
            });

            Cache.BronzeMedal.LoadTextureAsync(texture =>
            {
                BronzeMedalTexture = texture;
            });
        }

        /// <summary>
        /// Reset is also a MonoBehaviour editor message, so the Unity editor calls it as well when
        /// the component is reset.
        /// </summary>
        internal void Reset()
        {
            CharacterScrollView.SetInit(gameObject, 100, 10);
            SetActiveCharacterScrollView(false);
        }
    }

    /// <summary>
    /// Yield instruction that keeps the coroutine waiting until the icon's texture has loaded. All
    /// setup happens in the constructor.
    /// </summary>
    class WaitForCharacterListIconViewCache : CustomYieldInstruction
    {
        CharacterListIconView v;
        bool isWait = true;

        // explicit construtor
        public WaitForCharacterListIconViewCache(GameObject parent, CharacterListIconView view, UserCharacterInfo userCharacterInfo)
        {
            // An existing view is reused, and a new one is created only when none matched. Either
            // way it receives the current UserCharacterInfo.
            v = view ?? CharacterListIconView.CreateInstance(parent, userCharacterInfo);
            v.UserCharacterInfo = userCharacterInfo;
            isWait = false;
        }

        public override bool keepWaiting
        {
            get
            {
                // isWait is already false after construction, so in practice the wait depends only
                // on IsTextureLoaded.
                return isWait || !v.IsTextureLoaded;
            }
        }
    }
}
