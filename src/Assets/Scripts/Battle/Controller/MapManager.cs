/*
 * Runs the map sections of a battle stage. It finds the map roots under the maps object, keeps one
 * of them active, and prepares the objects inside it. InitData must run first, because it creates
 * the object list, caches the master controller and picks the starting map. InitUIFade must run
 * before any fade, because it caches the tween components. ShowNextMap moves CurrentMapId forward
 * and starts FadeOut, which shows the progress banner and then calls OnCompleteFadeOut. That step
 * switches to the new root and either reruns InitDataMap or starts the win map's own actions.
 */
using System.Collections.Generic;
using App.Api.EnumModel;
using App.Define;
using App.Define.Battle;
using App.Manager;
using App.Scene.Battle.Stage;
using App.Scene.Battle.Unit;
using App.Scene.Battle.UI;
using App.Util;
using Ionic.Zlib;
using UnityEngine;
using System.Linq;
using App.Common;
using System.Collections;
using System;
using Tools.StageCreator;
using Object = UnityEngine.Object;

namespace App.Scene.Battle.Controller
{
    public class MapManager : MonoBehaviour
    {
        /// <summary>
        /// Used both as the wait before FadeIn starts and as the TweenAlpha duration set in
        /// InitUIFade.
        /// </summary>
        private const float TimeFadeAnimationSec = 0.5f;
        private const float AnnounceOverlappingTime = 0.5f;
        /// <summary>
        /// This base and the per-map step below are combined in SetObjectId to build runtime object
        /// ids.
        /// </summary>
        private const int ID_FIRST_OBJECT = 20000;
        private const int ID_MAPCOUNT_OBJECT = 1000;
        private int _currentMapId;
        private UIPlayTween alphaUITween;

        public BackgroundType BackgroundType { get; private set; }

        public UnityEngine.Transform MapsTransform { get; set; }

        public Transform CurrentMapRoot { get; set; }

        public Vector3 MapCenter { get; set; }

        public bool WinMap { get; set; }

        private GameObject announceLabelGO;

        private MasterController masterController;

        private GameObject groundGO;

        public int PreviousMapId { get; set; }
        public int NumStaticTreasures { get; set; }

        /// <summary>
        /// Every assignment, even of the same value, copies the old id into PreviousMapId. So the
        /// first assignment after creation leaves PreviousMapId at 0.
        /// </summary>
        public int CurrentMapId
        {
            get
            {
                return this._currentMapId;
            }
            set
            {
                this.PreviousMapId = this._currentMapId;
                this._currentMapId = value;
            }
        }

        /// <summary>
        /// Write-only. On first use it looks up the black overlay by name, then sets its colour to
        /// black at the given alpha.
        /// </summary>
        public float BlackTextureAlpha
        {
            set
            {
                if (blackTextureGO == null)
                {
                    blackTextureGO = GameObject.Find("black_texture");
                }
                blackTextureGO.GetComponent<UITexture>().color = new Color(0, 0, 0, value);
            }
        }

        /// <summary>
        /// NumMaps does not count the win map, so this is true on the last normal map.
        /// </summary>
        public bool IsLastMap
        {
            get { return CurrentMapId == NumMaps; }
        }

        /// <summary>
        /// Returns 0 unless the units controller reports a boss in the current map. It then counts
        /// the following maps, in id order, that contain a boss and stops at the first one that
        /// does not. Example: on map 2 of 5, with bosses in maps 3 and 4 but not in 5, the result
        /// is 2.
        /// </summary>
        public int RemainBossNum
        {
            get
            {
                if (!Singleton<MasterController>.Instance.unitsController.BossInCurrentMap(false))
                {
                    return 0;
                }
                var remainBossNum = 0;
                for (int i = this.CurrentMapId + 1; i <= this.NumMaps; i++)
                {
                    var mapRoot = this.GetMapRootById(i);
                    if (!mapRoot.transform.GetComponentsInChildren<EnemyEditor>(true).Any(x => x.enemyStageInfo.EnemyType == EnemyType.boss))
                    {
                        break;
                    }
                    remainBossNum++;
                }
                return remainBossNum;
            }
        }

        public int NumMaps { get; private set; }

        /// <summary>
        /// Counts only registered objects whose mapId equals the current map, so objects kept from
        /// earlier maps are excluded.
        /// </summary>
        public int ObjectCountInCurrentMap
        {
            get
            {
                return mapObjects.Count(x => x.mapId == CurrentMapId);
            }
        }

        public GameObject blackTextureGO { get; set; }

        public int NumBosses { get; set; }

        /// <summary>
        /// Example: on map 2 with 3 registered objects, 3 + 20000 + 2 * 1000 = 23003. Ids stay
        /// apart across maps while each map registers fewer than 1000 objects.
        /// </summary>
        public int SetObjectId
        {
            get
            {
                return ObjectCountInCurrentMap + ID_FIRST_OBJECT + CurrentMapId * ID_MAPCOUNT_OBJECT;
            }
        }

        /// <summary>
        /// Dead destructible blocks are left out; only the ids of other dead objects are returned.
        /// </summary>
        public int[] BrokenMapObjectIds
        {
            get { return mapObjects.Where(x => x.isDead && !(x is BlockDestructible)).Select(x => x.objectId).ToArray(); }
        }

        public List<MapObject> MapObjects
        {
            get { return mapObjects; }
        }
                
        /// <summary>
        /// Builds a new filtered list on every access, so callers that loop should keep the result.
        /// </summary>
        public List<BlockDestructible> Blocks
        {
            get { return mapObjects.Where(x => x is BlockDestructible).Select(x => x as BlockDestructible).ToList(); }
        }

        public List<TreasureBoxStatic> Treasures
        {
            get { return mapObjects.Where(x => x is TreasureBoxStatic).Select(x => x as TreasureBoxStatic).ToList(); }
        }

        private List<MapObject> mapObjects;

        #region Init

        /// <summary>
        /// Rebuilds the object list on every call. Boss editors are counted across all maps,
        /// including inactive ones. A requested start map above the map count is clamped down, so
        /// asking for map 4 when there are 3 maps starts at map 3.
        /// </summary>
        public IEnumerator InitData(int currentMapId = 1)
        {
            mapObjects = new List<MapObject>();
            masterController = Singleton<MasterController>.Instance;
            WinMap = false;
            NumMaps = 0;
            var maps = GameObject.Find(BattleConstants.MAPS).transform;
            // A child counts as a map only if its name contains the map key word and not the win
            // key word.
            NumMaps = maps.GetChilds().Count(x => x.name.Contains(Constant.MAP_KEY_WORD) && !x.name.Contains(Constant.WIN_KEY_WORD));
            NumBosses = maps.GetComponentsInChildren<EnemyEditor>(true).Where(x => x.enemyStageInfo.enemy_type_key == EnemyType.boss.ToString()).ToArray().Length;
            if (NumMaps < currentMapId)
            {
                currentMapId = NumMaps;
            }
            CurrentMapId = currentMapId;
            // Must be set before SetMapActive, which walks these children.
            this.MapsTransform = GameObject.Find(BattleConstants.MAPS).transform;
            SetMapActive(CurrentMapId);
            this.CurrentMapRoot.position = Vector3.zero;
            // Waits for the map setup to finish before reading the background setting and the
            // treasure total.
            yield return StartCoroutine(InitDataMap());
            this.BackgroundType = MapsTransform.GetComponentInChildren<BackgroundSetting>().backgroundType;
            NumStaticTreasures = MapsTransform.GetComponentsInChildren<TreasureBoxStatic>(true).Length;
        }

        public List<T> GetMapObjects<T>() where T : MapObject
        {
            return MapObjects.Where(x => x is T).Select(x => (T)x).ToList();
        }

        public MapObject GetMapObjectById(int id)
        {
            return mapObjects.FirstOrDefault(x => x.objectId == id);
        }

        public T GetMapObjectById<T>(int id) where T : MapObject
        {
            // The type test sits inside the predicate, so an id that belongs to a different type
            // gives null instead of a failed cast.
            return (T)mapObjects.FirstOrDefault(x => x.objectId == id && x is T);
        }

        public void AddMapObject(MapObject mapObject)
        {
            mapObjects.Add(mapObject);
        }

        /// <summary>
        /// Needs an exact name match: id 3 matches only the map key word followed by "3". Returns
        /// null when no child matches.
        /// </summary>
        private GameObject GetMapRootById(int id)
        {
            return MapsTransform.GetChilds().FirstOrDefault(x => x.name == Constant.MAP_KEY_WORD + id.ToString());
        }

        /// <summary>
        /// Activates the child whose name exactly matches the id and hides the other map children.
        /// Children whose names lack the map key word are left alone. When WinMap is set, a win
        /// child also becomes CurrentMapRoot, and whichever matching child comes last in order is
        /// kept as the root.
        /// </summary>
        private void SetMapActive(int id)
        {
            for (int i = 0; i < this.MapsTransform.childCount; i++)
            {
                if (this.MapsTransform.GetChild(i).name == (Constant.MAP_KEY_WORD + id.ToString()))
                {
                    this.CurrentMapRoot = this.MapsTransform.GetChild(i);
                    this.CurrentMapRoot.gameObject.SetActive(true);
                }
                else if (this.WinMap && this.MapsTransform.GetChild(i).name.Contains(Constant.WIN_KEY_WORD))
                {
                    this.CurrentMapRoot = this.MapsTransform.GetChild(i);
                    this.MapsTransform.GetChild(i).gameObject.SetActive(true);
                }
                else if (this.MapsTransform.GetChild(i).name.Contains(Constant.MAP_KEY_WORD))
                {
                    this.MapsTransform.GetChild(i).gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Touch input is blocked first. Going past the last normal map without winMap returns with
        /// no fade.
        /// </summary>
        public IEnumerator ShowNextMap(bool winMap = false)
        {
            Singleton<BlockTouchController>.Instance.SetActive(true);
            this.WinMap = winMap;
            CurrentMapId += 1;
            if (!winMap)
            {
                if (CurrentMapId > this.NumMaps)
                {
                    yield break;
                }
            }

            if (winMap)
            {
                // In a Photon room, only the owner of the active player sends the compressed
                // detail data. Every client then waits for the sync.
                if (PhotonNetwork.inRoom)
                {
                    byte[] resultBytes = null;
                    if (masterController.unitsController.GetActivePlayer().IsMine)
                    {
                        resultBytes = GZipStream.CompressString(JsonUtility.ToJson(masterController.battleData.detailData));
                    }
                    var time = Time.time;
                    yield return StartCoroutine(masterController.Photon.Controller.WaitForSynchronization("FinalStageResult", resultBytes));
                    // Pads the sync time up to 1.5 seconds. If the sync took 0.4 s, this waits 1.1
                    // s more; if it took over 1.5 s, Max makes the wait 0.
                    yield return new WaitForSeconds(Mathf.Max(0, 1.5f - (Time.time - time)));
                    yield return new WaitForSeconds(0.2f);
                }
                else
                {
                    yield return new WaitForSeconds(1.5f);
                }
            }
            else
            {
                Singleton<SoundManager>.Instance.PlayBattleSe(SEType.S1004Walk);
            }
            if (CurrentMapId > 1)
            {
                // Started without waiting, so this coroutine ends before the new map is ready.
                StartCoroutine(FadeOut());
            }
        }

        /// <summary>
        /// Plays the overlay tween in reverse, waits 0.2 s, and shows a banner such as "Battle
        /// 2/5". The banner is skipped when the id is above NumMaps, as when the win map follows
        /// the last map. The map switch begins after 0.9 s in total.
        /// </summary>
        private IEnumerator FadeOut()
        {
            this.alphaUITween.Play(false);
            yield return new WaitForSeconds(0.2f);

            if (CurrentMapId <= this.NumMaps)
            {
                var message = "Battle " + CurrentMapId + "/" + NumMaps;
                StartCoroutine(masterController.battleUIController.Announce(message, 1.5f));
            }

            yield return new WaitForSeconds(0.7f);
            StartCoroutine(OnCompleteFadeOut());
        }

        /// <summary>
        /// Waits TimeFadeAnimationSec, then plays the alpha tween forward and waits for its full
        /// duration.
        /// </summary>
        public IEnumerator FadeIn()
        {
            yield return new WaitForSeconds(TimeFadeAnimationSec);
            var tweenAlpha = blackTextureGO.GetComponent<TweenAlpha>();
            tweenAlpha.PlayForward();
            yield return new WaitForSeconds(tweenAlpha.duration);
        }

        private IEnumerator OnCompleteFadeOut()
        {
            SetMapActive(CurrentMapId);
            this.CurrentMapRoot.position = Vector3.zero;
            // The win map runs its own setup from its WinController instead of the normal map
            // setup.
            if (WinMap)
            {
                CurrentMapRoot.GetComponent<WinController>().InitDataWinMap();
                CurrentMapRoot.GetComponent<WinController>().ActionsWinMap();
            }
            else
            {
                yield return StartCoroutine(InitDataMap());
            }

            yield return null;
        }

        /// <summary>
        /// Starts fully black. TweenAlpha and UIPlayTween share tween group 5, so playing the
        /// UIPlayTween drives this alpha tween.
        /// </summary>
        public void InitUIFade()
        {
            blackTextureGO = GameObject.Find("black_texture");

            this.BlackTextureAlpha = 1f;
            var tweenAlpha = blackTextureGO.GetComponent<TweenAlpha>();
            tweenAlpha.duration = TimeFadeAnimationSec;
            tweenAlpha.tweenGroup = 5;

            this.alphaUITween = blackTextureGO.GetComponent<UIPlayTween>();
            this.alphaUITween.tweenGroup = 5;
        }

        private void InitTreasureBoxes()
        {
            // Called without the include-inactive flag, so only active treasure boxes in the
            // current root are prepared. The same holds for the other Init helpers below.
            this.CurrentMapRoot.GetComponentsInChildren<TreasureBoxStatic>()
                .ForEach(x =>
                {
                    x.InitData();
                });
        }

        private void InitBlocks()
        {
            var blocks = this.CurrentMapRoot.GetComponentsInChildren<Block>();
            blocks.ForEach(x =>
            {
                x.InitData();
            });
            var triggerObjects = this.CurrentMapRoot.GetComponentsInChildren<TriggerObject>();
            triggerObjects.ForEach(x =>
            {
                x.InitData();
            });
            var indestructibleBlocks = this.CurrentMapRoot.GetComponentsInChildren<BlockIndestructible>();
            indestructibleBlocks.ForEach(x =>
            {
                x.InitData();
            });
            var destructibleBlocks = this.CurrentMapRoot.GetComponentsInChildren<BlockDestructible>();
            destructibleBlocks.ForEach(x =>
            {
                x.InitData();
            });
        }

        private void InitMagicGimmicks()
        {
            var magicBarriers = this.CurrentMapRoot.GetComponentsInChildren<MagicBarrier>();
            magicBarriers.ForEach(x =>
            {
                x.InitData();
            });
            var barriers = this.CurrentMapRoot.GetComponentsInChildren<Barrier>();
            barriers.ForEach(x =>
            {
                x.InitData();
            });
            var warps = this.CurrentMapRoot.GetComponentsInChildren<Warp>();
            warps.ForEach(x =>
            {
                x.InitData();
            });
        }

        private void InitMapSpecialObjects()
        {
            var traps = CurrentMapRoot.GetComponentsInChildren<Trap>();
            traps.ForEach(x =>
            {
                x.InitData();
            });
            var arrowMovements = CurrentMapRoot.GetComponentsInChildren<ArrowMovement>();
            arrowMovements.ForEach(x =>
            {
                x.InitData();
            });
        }

        /// <summary>
        /// The order matters. MapCenter is computed before the ground is placed at it, and the
        /// ground must be resized before the out-of-bounds check reads its bounds.
        /// </summary>
        private IEnumerator InitDataMap()
        {
            masterController.unitsController.CleanMapUI();
            masterController.unitsController.CleanEnemiesUI();
            MapCenter = CalculateCenterMap();
            SetUpGroundCollider();
            InitTreasureBoxes();
            InitBlocks();
            InitMagicGimmicks();
            InitMapSpecialObjects();
            CheckCollidersOutOfBonds(CurrentMapRoot);

            // On the first map, or when returning to a battle, units are set up from scratch.
            // Saved runtime state is restored only when returning.
            if (CurrentMapId == 1 || masterController.isReturnBattle)
            {
                masterController.unitsController.InitData();
                if (masterController.isReturnBattle)
                {
                    masterController.saveLoadStageRuntime.LoadStageInfoRunTime();
                }
            }
            else
            {
                // On later maps, the units carry over. Active effects are cleared, and the screen
                // fades in before boss checks, enemy reveal and turn setup.
                masterController.unitsController.InitDataNextStage();
                GC.Collect();
                masterController.unitsController.players.ForEach(x => x.graphicController.DespawnActiveEffect());
                yield return StartCoroutine(FadeIn());
                yield return StartCoroutine(masterController.unitsController.CheckBoss());
                yield return StartCoroutine(masterController.unitsController.ShowEnemies());
                masterController.turnsController.InitData();
                // Heals the team by a quarter of its maximum, rounded. For example, a maximum of
                // 400 restores 100.
                BattlePlayerInfo.Hit_Points_Team += (int)Mathf.Round(BattlePlayerInfo.max_hit_points_team * 0.25f);
                Vector3 positionEffect = masterController.battleUIController.barPlayer.transform.GetLocalPosRelativeParent(masterController.battleUIController.transform);
                // Places the heal effect 16 units above the player bar, in the battle UI's local
                // space.
                positionEffect.y = positionEffect.y + 16.0f;
                Singleton<EffectManager>.Instance.SpawnUI("map_clear_cure", positionEffect, masterController.battleUIController.transform);
                masterController.unitsController.players.ForEach(x =>
                {
                    Vector3 pos = x.transform.position;
                    // Puts the effect just above the feet. With y = 1 and body_size = 2, it spawns
                    // at 1 - 1 + 0.1 = 0.1.
                    Vector3 position = new Vector3(pos.x, x.transform.position.y - x.userCharacterInfo.CharacterInfo.body_size * 0.5f + 0.1f, x.transform.position.z);
                    Singleton<EffectManager>.Instance.Spawn("continue_cure", position, 1);
                    x.unitAnimatorController.Play(MotionName.Wait);
                });
                yield return new WaitForSeconds(0.5f);
                // Hands control back to the turn system once the effects have had 0.5 s.
                yield return StartCoroutine(masterController.turnsController.NextUnitTurn(true, false));
            }
        }

        /// <summary>
        /// Sizes the ground box to the largest collider size on each of x and z and keeps the
        /// ground's own height. For boxes (10,2,8) and (6,3,12), the ground becomes 10 by 12. The
        /// colliders container needs at least one child, because Max throws on an empty sequence.
        /// </summary>
        private void SetUpGroundCollider()
        {
            var mapSizeName = "base_ground";
            groundGO = GameObject.Find(mapSizeName);
            var lstMapRanger = new List<UnityEngine.Transform>();
            var cols = this.CurrentMapRoot.GetChildTransformRecursive(BattleConstants.COLLIDERS);
            for (int i = 0; i < cols.childCount; i++)
            {
                lstMapRanger.Add(cols.GetChild(i));
            }

            Vector3 newSize = Vector3.zero;
            newSize.x = lstMapRanger.Max(x => x.GetComponent<BoxCollider>().size.x);
            newSize.y = lstMapRanger.Max(x => x.GetComponent<BoxCollider>().size.y);
            newSize.z = lstMapRanger.Max(x => x.GetComponent<BoxCollider>().size.z);
            var collideForGround = groundGO.GetComponent<BoxCollider>();
            collideForGround.size = new Vector3(newSize.x, collideForGround.size.y, newSize.z);
            // Recentres the ground on the map's x and z at height 0.
            groundGO.transform.position = new Vector3(MapCenter.x, 0, MapCenter.z);
        }

        /// <summary>
        /// Sums the positions of the inner colliders and divides by 4. This is their average only
        /// when there are exactly four. For example, x values 0, 10, 0 and 10 give 20 / 4 = 5.
        /// </summary>
        private Vector3 CalculateCenterMap()
        {
            var cols = this.CurrentMapRoot.GetChildTransformRecursive(BattleConstants.COLLIDERS);

            Vector3 total = Vector3.zero;
            for (int i = 0; i < cols.childCount; i++)
            {
                if (cols.GetChild(i).name.Contains(BattleConstants.INNER_COLLIDER))
                {
                    total += cols.GetChild(i).position;
                }
            }
            if (total.x != 0)
            {
                total.x = total.x / 4;
            }
            if (total.y != 0)
            {
                total.y = total.y / 4;
            }
            if (total.z != 0)
            {
                total.z = total.z / 4;
            }
            return total;
        }

        /// <summary>
        /// Returns the children named "objects". When a target is given, it instead returns the
        /// children of the first such container that have an enabled renderer on themselves or a
        /// child and that lie strictly between the camera and the target on z. A camera at z -10
        /// and a target at z 5 keep children with z between -10 and 5. A target at the exact origin
        /// counts as no target.
        /// </summary>
        public List<GameObject> GetStaticObjects(Vector3 targetPos = default(Vector3))
        {
            List<GameObject> objectsTransparent = this.CurrentMapRoot.GetChilds(true).Where(x => x.name.Equals("objects")).ToList();
            if (!objectsTransparent.IsEmpty())
            {
                if (targetPos != default(Vector3))
                {
                    var lstTarget = objectsTransparent.First().
                        GetChilds(false).
                        Where(x =>
                        {
                            var childRenderer = x.GetComponent<Renderer>();
                            if (childRenderer == null)
                                childRenderer = x.GetComponentInChildren<Renderer>();
                            return childRenderer != null && childRenderer.enabled;
                        }).ToList();
                    var cameraPos = masterController.battleCamera.transform.position;
                    if (cameraPos.z < targetPos.z)
                    {
                        objectsTransparent = lstTarget.Where(x => cameraPos.z < x.transform.position.z && x.transform.position.z < targetPos.z).ToList();
                    }
                    else
                    {
                        objectsTransparent = lstTarget.Where(x => cameraPos.z > x.transform.position.z && x.transform.position.z > targetPos.z).ToList();
                    }
                }
            }
            return objectsTransparent;
        }

        public GameObject GetArroundGameObject()
        {
            // Returns the first child of the current root tagged as the map prefab, or null.
            return this.CurrentMapRoot.GetChilds(true).FirstOrDefault(x => x.tag == Tags.MapPrefab.StringValue());
        }

        /// <summary>
        /// Walks depth-first and checks children before their parent. End-wall objects are not
        /// disabled themselves, but their children are still checked.
        /// </summary>
        private void CheckCollidersOutOfBonds(UnityEngine.Transform target)
        {
            for (int i = 0; i < target.childCount; i++)
            {
                CheckCollidersOutOfBonds(target.GetChild(i));
            }
            if (target.tag != BattleConstants.END_WALL_TAG)
            {
                UpdateColliderOutOfBonds(target);
            }
        }

        /// <summary>
        /// Only x and z decide the result, because the test point takes the ground collider's
        /// centre height. A collider outside the ground box is disabled.
        /// </summary>
        private void UpdateColliderOutOfBonds(UnityEngine.Transform target)
        {
            if (target.GetComponent<Collider>() != null)
            {
                var groundCenterPos = new Vector3(target.position.x, groundGO.GetComponent<BoxCollider>().center.y, target.position.z);
                if (!groundGO.GetComponent<BoxCollider>().bounds.Contains(groundCenterPos))
                {
                    target.GetComponent<Collider>().enabled = false;
                }
            }
        }
        #endregion
        /// <summary>
        /// Goes through Blocks, which rebuilds the filtered list on every call.
        /// </summary>
        public BlockDestructible GetBlockById(int objectId)
        {
            return Blocks.FirstOrDefault(x => x.objectId == objectId);
        }
    }
}
