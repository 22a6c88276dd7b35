/*
 * Keeps the client's local state in one static class, using three kinds of storage. PlayerPrefs
 * keys hold scalars and flags, files under Application.persistentDataPath hold whole objects, and
 * plain static fields live only for the running process. Object properties go through SaveObject
 * and LoadObject, which BinaryFormatter-serialize the object (raw bytes for byte[]) and by default
 * pass it through AesEncryptor; setting such a property to null deletes its file. Most PlayerPrefs
 * setters call PlayerPrefs.Save right after writing, and a few setters also push values into
 * GlobalMenuController or reset a related flag. An image cache stores downloaded bytes per
 * CacheImageType alongside a per-type list of cached URLs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AvoEx;
using App.Api.DomainModel;
using App.Api.StaticData;
using App.Api.DynamicDatas;
using App.Scene.Battle.SaveLoad;
using App.Scene.Common;
using App.Manager;
using App.View.Tutorial;
using App.Util;
using UniRx;

namespace App.Data.Cache
{
	/// <summary>
	/// Cacheドキュメント
	/// 各モデルファイルのコメントに記載されているタイミングでダウンロードを行う
	/// Cacheファイルはアプリ更新時に上書きされないため、各モデルの古いデータセットに対する処理実装時は注意
	/// </summary>
	public static class MonsumCache
	{
		/// <summary>
		/// Memory copy of StaticData; the getter fills it lazily from the StaticData file and the
		/// setter writes it together with the file.
		/// </summary>
		private static StaticDataResponse _staticData;
		/// <summary>
		/// Held only in memory with no backing file, so it is empty after a restart until
		/// DynamicData is assigned again.
		/// </summary>
		private static DynamicDataResponse _dynamicData;
		private static UserLetter[] _userLetters;
		/// <summary>
		/// Set through MedalShopEventInfos, whose setter stamps each entry's LastUpdateTime;
		/// MedalShopEventInfosNow measures remaining time from that stamp.
		/// </summary>
		private static MedalShopEventInfo[] _medalShopEventInfos;

		//リソースバージョンコード
		public static string ResourceVersionCode {
			// Returns an empty string when the key was never set, which is the
			// PlayerPrefs.GetString default.
			get	{
				return PlayerPrefs.GetString("ResourceVersion");
			}

			set	{
				PlayerPrefs.SetString("ResourceVersion", value);
				PlayerPrefs.Save();
			}
		}

		/// <summary>
		/// Uid and the three tutorial flags below are plain auto-properties, kept only for the
		/// running process and never persisted here.
		/// </summary>
		public static string Uid {
			get;
			set;
		}

		public static bool IsTutorialBattleCompleted {
			get;
			set;
		}

		public static bool IsTutorialCompleted {
			get;
			set;
		}

		public static bool IsFirstStageClear {
			get;
			set;
		}

		/// <summary>
		/// ユーザーのログインなどに必要なデータ（端末内から再生成不可能）
		/// </summary>
		public static User UserData {
			// Reads and deserializes the file on every access, so each get returns a new object
			// and changes to it persist only if it is assigned back; returns null when no file
			// exists.
			get{
				return LoadObject<User>("UserData");
			}
			set{
				// Assigning null removes the file, so the next get returns null and IsRegistration
				// turns false.
				if (value == null) {
					DeleteObject("UserData");
				}else{
					SaveObject(value, "UserData");
				}
			}
		}

		/// <summary>
		/// ステージ準備APIをリクエスト中かどうか
		/// </summary>
		public static bool IsStagePreparationRequestReciving {
			get{
				// Flag.True is 1 and Convert.ToInt32(true) is 1, so the setter's stored value and
				// this comparison agree; an unset key reads false.
				return PlayerPrefs.HasKey("IsStagePreparationRequestReciving") && PlayerPrefs.GetInt("IsStagePreparationRequestReciving") == (int)Flag.True;
			}
			set{
				PlayerPrefs.SetInt("IsStagePreparationRequestReciving", Convert.ToInt32(value));
				PlayerPrefs.Save();
			}
		}

		/// <summary>
		/// バトル戻るフラグ
		/// </summary>
		public static bool ReturnBattleFlag{
			get{
				return PlayerPrefs.HasKey("ReturnToBattle") && PlayerPrefs.GetInt("ReturnToBattle") == (int)Flag.True;
			}
			set{
				PlayerPrefs.SetInt("ReturnToBattle", Convert.ToInt32(value));
				PlayerPrefs.Save();
			}
		}

		/// <summary>
		/// バトルの再開前の情報（ランタイム）
		/// </summary>
		public static StageInfoRunTime StageInfoRunTimeData {
			// Returns null when no saved run exists, because LoadObject yields default(T) for a
			// missing file.
			get{
				return LoadObject<StageInfoRunTime>("StageInfoRunTimeData");
			}
			set{
				// Clearing the saved run also writes ReturnBattleFlag false, so without a saved
				// run the flag reads false as well.
				if (value == null) {
					DeleteObject("StageInfoRunTimeData");
					ReturnBattleFlag = false;
				}
				else {
					SaveObject(value, "StageInfoRunTimeData");
				}
			}
		}

		/// <summary>
		/// StageKey, SupportCode and MultiPlayStageKey are each stored as one encrypted file named
		/// after the property; null deletes the file and a missing file reads back as null.
		/// </summary>
		public static string StageKey {
			get{ 	
				return LoadObject<string>("StageKey");
			} 
			set{ 
				if (value == null) {
					DeleteObject("StageKey");
				}
				else{ 
					SaveObject(value, "StageKey");
				}
			} 
		}

		public static string SupportCode {
			get{ 	
				return LoadObject<string>("SupportCode");
			} 
			set{ 
				if (value == null) {
					DeleteObject("SupportCode");
				}
				else{ 
					SaveObject(value, "SupportCode");
				}
			} 
		}

		public static string MultiPlayStageKey {
			get{ 	
				return LoadObject<string>("MultiPlayStageKey");
			} 
			set{ 
				if (value == null) {
					DeleteObject("MultiPlayStageKey");
				}
				else{ 
					SaveObject(value, "MultiPlayStageKey");
				}
			}  
		}

		/// <summary>
		/// True only when a user exists and search_number is above zero; CreateInitUserData sets
		/// -1, so a freshly created local user counts as unregistered. Each UserData access here
		/// reads the file again.
		/// </summary>
		public static bool IsRegistration{
			get{
				return UserData != null && 0 < UserData.search_number;
			}
		}

		public static string StaticDataHash {
			get	{
				return PlayerPrefs.GetString("StaticDataHash");
			}

			set	{
				PlayerPrefs.SetString("StaticDataHash", value);
				PlayerPrefs.Save();
			}
		}

		/// <summary>
		/// Stored as JSON text in PlayerPrefs via JsonUtility rather than as a file;
		/// DeleteAssetBundleData removes this key.
		/// </summary>
		public static AssetBundleData AssetBundleData {
			get	{
				var json = PlayerPrefs.GetString("AssetBundleData");
				return (AssetBundleData)JsonUtility.FromJson(json, typeof(AssetBundleData));
			}

			set	{
				PlayerPrefs.SetString("AssetBundleData", JsonUtility.ToJson(value));
				PlayerPrefs.Save();
			}
		}

		public static int CurrentDeckId {
			private get	{
				// int.TryParse sets its out value to 0 when parsing fails, so an unset or
				// non-numeric entry reads as 0; the getter is private, and callers reach the deck
				// through CurrentDeck.
				var a = PlayerPrefs.GetString("CurrentDeckId");
				var i = -1;
				int.TryParse(a, out i);
				return i;
			}

			set	{
				PlayerPrefs.SetString("CurrentDeckId", value.ToString());
				PlayerPrefs.Save();
			}
		}

		/// <summary>
		/// Needs DynamicData with at least one deck: picks the deck whose id matches CurrentDeckId,
		/// otherwise the first deck; First() throws if deck_infos is empty.
		/// </summary>
		public static DeckInfo CurrentDeck{
			get{ 
				var deck = DynamicData.deck_infos.FirstOrDefault(x => x.id == CurrentDeckId);
				return deck != null ? deck: DynamicData.deck_infos.First();
			}  
		}

		public static string MultiPlaySecretCode {
			get	{
				return PlayerPrefs.GetString("MultiPlaySecretCode");
			}

			set	{
				PlayerPrefs.SetString("MultiPlaySecretCode", value);
				PlayerPrefs.Save();
			}
		}

		public static StaticDataResponse StaticData {
			get{ 
				// The file is loaded only while the memory copy is null; a file BinaryFormatter
				// cannot read is deleted and null is returned, and since null is not cached, every
				// later get checks the file again.
				if (_staticData == null) {
					try {
						_staticData = LoadObject<StaticDataResponse>("StaticData");
					} catch (System.Runtime.Serialization.SerializationException) {
						DeleteObject("StaticData");
						_staticData = null;
					}
				}

				return _staticData;
			} 
			set{ 
				// The memory copy is updated first, then the file is written or deleted to match
				// it.
				_staticData = value;

				if (value == null) {
					DeleteObject("StaticData");
				}else{
					SaveObject(value, "StaticData");
				}
			} 
		}

		/// <summary>
		/// Unlike StaticData, no file backs this, so it must be assigned after each launch before
		/// CurrentDeck is read.
		/// </summary>
		public static DynamicDataResponse DynamicData {
			get{ 
				return _dynamicData;
			}
			set{ 
				_dynamicData = value;
			}
		}

		/// <summary>
		/// 現在のチュートリアルのステップ
		/// </summary>
		public static TutorialSteps TutorialCurrentStep {
			get{
				// The step is stored by enum name; an empty value means nothing was saved yet and
				// maps to ShowMissionDescPopup, the same step ResetTutorialCurrentStep writes.
				// Enum.Parse throws on a name TutorialSteps does not define.
				var s = PlayerPrefs.GetString("currentStep");

				if (string.IsNullOrEmpty(s)) {
					return TutorialSteps.ShowMissionDescPopup;
				} else {
					return (TutorialSteps)System.Enum.Parse (typeof(TutorialSteps), s);
				}
			}
			set{
				PlayerPrefs.SetString("currentStep", value.ToString());
				PlayerPrefs.Save();
			}
		}

		/// <summary>
		/// 前回ユーザーが使用したサポートユニットのキャッシュ
		/// </summary>
		public static SupportUserInfo[] CacheSupportUsers {
			get;
			set;
		}

		public static UserLetter[] UserLetters {
			get { return _userLetters; }
			set {
				_userLetters = value;
				// Along with storing the array, every assignment pushes its element count to
				// GlobalMenuController.Instance.GiftNum.
				GlobalMenuController.Instance.GiftNum = value.Count ();
			}
		}

		/// <summary>
		/// ビギナーズブーストの情報キャッシュ
		/// </summary>
		public static BeginnerBoostInfo BeginnerBoost {
			get;
			set;
		}

		/// <summary>
		/// 経験値てこ入れイベント情報
		/// </summary>
		public static ExpLeverageEventInfo ExpLeverageEventInfo{ get; set; }

		/// <summary>
		/// ステージ準備完了レスポンス
		/// </summary>
		public static App.Api.Stages.PreparationResponse StagePreparationResponse {
			get {
				// Kept in an encrypted file rather than memory, so the response outlives the
				// process; null deletes it.
				return LoadObject<App.Api.Stages.PreparationResponse> ("StagePreparationResponse");
			}
			set {
				if (value == null) {
					DeleteObject ("StagePreparationResponse");
				} else {
					SaveObject (value, "StagePreparationResponse");
				}
			}
		}

		public static App.Api.Stages.ResultPostParam PendingBattleResultPostParam {
			get {
				var param = LoadObject<App.Api.Stages.ResultPostParam> ("PendingBattleResultPostParam");
				// LoadKillEnemyCounts runs on the deserialized object before it is returned; it is
				// skipped when no file exists and null comes back.
				if (param != null) param.LoadKillEnemyCounts ();

				return param;
			}
			set {
				if (value == null) {
					DeleteObject ("PendingBattleResultPostParam");
				} else {
					SaveObject (value, "PendingBattleResultPostParam");
				}
			}
		}

		public static DateTime BattleStartTime {
			get {
				// With no saved file, LoadObject returns default(DateTime), which is
				// DateTime.MinValue; the setter has no null case because DateTime is a value type,
				// so it always rewrites the file.
				return LoadObject<DateTime> ("BattleStartTime");
			}
			set {
				SaveObject (value, "BattleStartTime");
			}
		}

		public static WaitingQuestInfo[] WaitingQuestInfos {
			get;
			set;
		}

		public static long OshiraseLastOpenTime {
			get {
				// Stored as a decimal string because PlayerPrefs has no long type; a missing or
				// empty value reads as 0, and long.Parse throws on a non-numeric value.
				var str = PlayerPrefs.GetString ("OshiraseLastOpenTime");
				return !string.IsNullOrEmpty(str) ? long.Parse(str) : 0L;
			}
			set {
				PlayerPrefs.SetString ("OshiraseLastOpenTime", value.ToString());
				PlayerPrefs.Save ();
				// Also hands the saved time to
				// GlobalMenuController.Instance.OshiraseLastUpdateTimes.
				GlobalMenuController.Instance.OshiraseLastUpdateTimes = value;
			}
		}

		public static long ContinousLoginBonusLastOpenTime {
			get {
				var str = PlayerPrefs.GetString ("ContinousLoginBonusLastOpenTime");
				return !string.IsNullOrEmpty(str) ? long.Parse(str) : 0L;
			}
			set {
				PlayerPrefs.SetString ("ContinousLoginBonusLastOpenTime", value.ToString());
				PlayerPrefs.Save ();
			}
		}

		public static MedalShopEventInfo[] MedalShopEventInfos {
			get { return _medalShopEventInfos; }
			set {
				_medalShopEventInfos = value;
				// Every entry's LastUpdateTime is stamped with the current DateTimeUtil.UnixNow at
				// assignment, so each time_left counts from this moment.
				value.ForEach (x => {
					x.LastUpdateTime = DateTimeUtil.UnixNow;
				});
			}
		}

		/// <summary>
		/// メダル屋EXを公開中かどうか
		/// </summary>
		public static bool MedalShopEventInPublishing {
			get {
				// Reads the memory array, so MedalShopEventInfos must have been assigned first;
				// true when any entry reports InPublishing.
				return MedalShopEventInfos.Where (x => x.InPublishing).Count () > 0;
			}
		}

		public static MedalShopEventInfo[] MedalShopEventInfosNow {
			get {
				// Keeps entries whose time since assignment is still below time_left, longest
				// remaining first. Example: an entry stamped at 1000 with time_left 300 stays at
				// UnixNow 1299 (299 < 300) and drops out at 1300.
				var events = MedalShopEventInfos
				.Where (x => DateTimeUtil.UnixNow - x.LastUpdateTime < x.time_left)
				.ToArray ();
				events = events.OrderByDescending (x => x.time_left).ToArray ();
				return events;
			}
		}

		public static string StageName {
			get {
				// Falls back to "Stage_01" when no stage name was ever saved.
				return PlayerPrefs.GetString("stage_name", "Stage_01");
			}

			set {
				PlayerPrefs.SetString("stage_name", value);
				PlayerPrefs.Save();
			}
		}

		/// <summary>
		/// The volume defaults apply only until a value is saved: BGM reads 3 and SE reads 4 on a
		/// fresh install.
		/// </summary>
		public static int BGMVolumeLevel {
			get {
				return PlayerPrefs.GetInt ("BgmVolumeLevel", 3);
			}

			set {
				PlayerPrefs.SetInt ("BgmVolumeLevel", value);
				PlayerPrefs.Save();
			}
		}

		public static int SEVolumeLevel {
			get {
				return PlayerPrefs.GetInt ("SEVolumeLevel", 4);
			}

			set {
				PlayerPrefs.SetInt ("SEVolumeLevel", value);
				PlayerPrefs.Save();
			}
		}

		public static bool StaminaNotificationFlag {
			get{
				// Notification flags default to true when never set; TermsOfUseAgreementFlag
				// passes false, so agreement reads true only after it is saved.
				return GetCacheFlag ("StaminaNotificationFlag");
			}
			set{
				SetCacheFlag ("StaminaNotificationFlag", value);
			}
		}

		public static bool QuestEventNotificationFlag {
			get{
				return GetCacheFlag ("QuestEventNotificationFlag");
			}
			set{
				SetCacheFlag ("QuestEventNotificationFlag", value);
			}
		}

		public static bool TermsOfUseAgreementFlag {
			get{
				return GetCacheFlag ("TermsOfUseAgreementFlag", false);
			}
			set{
				SetCacheFlag ("TermsOfUseAgreementFlag", value);
			}
		}

		/// <summary>
		/// ユーザーが端末に作成されていない場合にキャッシュを生成する
		/// </summary>
		public static void CreateInitUserData ()
		{
			// Creates the user only when no UserData file exists, so an existing client code is
			// never replaced; search_number -1 keeps IsRegistration false until a positive number
			// is stored.
			if (UserData == null) {
				var user = new User ();

				user.client_code = APIUtil.GenerateClientCode ();
				user.search_number = -1;

				UserData = user;
			}
		}

		/// <summary>
		/// フラグのゲッター
		/// </summary>
		public static bool GetCacheFlag (string key, bool defaultFlag = true)
		{
			// The default is used only when the key is absent; a stored 1 reads true and any other
			// stored int reads false.
			return (int)Flag.True == PlayerPrefs.GetInt (key, defaultFlag ? (int)Flag.True : (int)Flag.False);
		}

		/// <summary>
		/// フラグのセッター
		/// </summary>
		public static void SetCacheFlag (string key, bool flag)
		{
			PlayerPrefs.SetInt (key, flag ? (int)Flag.True : (int)Flag.False);
			PlayerPrefs.Save ();
		}

		#region メダル屋
		/// <summary>
		/// メダル屋のブラウズ済ID一覧を保存
		/// </summary>
		/// <param name="contentIds"></param>
		/// <param name="cacheKey"></param>
		public static void AddMedalShopLastBrowsedContentIds (
			IEnumerable<int> contentIds, string cacheKey = "MedalShopBrowseIds")
		{
			// Union keeps the cached ids and adds new ones without duplicates: cached {1,2} plus
			// {2,3} saves {1,2,3}.
			var cachedContentIds = LoadCachedMedalShopLastBrowsedContentIds (cacheKey);
			var addedIds = cachedContentIds.Union (contentIds);
			SaveObject (addedIds.ToArray (), cacheKey);
		}

		/// <summary>
		/// メダル屋のブラウズ済IDを取得
		/// </summary>
		/// <param name="cacheKey"></param>
		/// <returns>The cached medal shop last browsed content identifiers.</returns>
		public static IEnumerable<int> LoadCachedMedalShopLastBrowsedContentIds (
			string cacheKey = "MedalShopBrowseIds")
		{
			// A missing file gives an empty sequence rather than null, so callers can enumerate
			// the result directly.
			return LoadObject<int[]> (cacheKey) ?? new int[]{ };
		}

		/// <summary>
		/// メダル屋のブラウズ済IDから表示が寿命が切れたものに関してクリアしていく
		/// </summary>
		/// <param name="contentIds"></param>
		/// <param name="cacheKey"></param>
		public static void CleanMedalShopLastBrowsedContentIds (
			IEnumerable<int> contentIds, string cacheKey = "MedalShopBrowseIds")
		{
			var cachedContentIds = LoadCachedMedalShopLastBrowsedContentIds (cacheKey);
			// Keeps only cached ids that also appear in contentIds and drops the rest: cached
			// {1,2,3} with contentIds {2,3,4} saves {2,3}; ids found only in contentIds are not
			// added.
			var removedIds = cachedContentIds
					.Where (x => contentIds.Any (y => y == x));
			SaveObject (removedIds.ToArray (), cacheKey);
		}
		#endregion

		public static bool GetCanOnceAction (string actionKey)
		{
			// True only on the first call per actionKey: that call stores a timestamp under
			// "OnceAction_" + actionKey, so every later call finds a non-empty value and returns
			// false.
			var canAction = string.IsNullOrEmpty (PlayerPrefs.GetString ("OnceAction_" + actionKey));
			if (canAction) {
				PlayerPrefs.SetString ("OnceAction_" + actionKey, DateTime.Now.ToString ("yyyy-MM-dd HH:mm:ss"));
				PlayerPrefs.Save ();
			}
			return canAction;
		}

		public static bool GetCanDailyAction (string actionKey, DateTime? actionTime = null)
		{
			// The stored date is compared with DateTimeUtil.Today, while actionTime (today by
			// default) is only the value written. Example: with yesterday stored, a call today
			// returns true and stores today, and a second call the same day returns false.
			// ParseExact throws on a stored value not in yyyy-MM-dd.
			if (actionTime == null) {
				actionTime = DateTimeUtil.Today;
			}
			var dateStr = PlayerPrefs.GetString ("DailyAction_" + actionKey);
			if (!string.IsNullOrEmpty (dateStr)) {
				var lastActionTime = DateTime.ParseExact (dateStr, "yyyy-MM-dd", null);
				if (0 > lastActionTime.CompareTo (DateTimeUtil.Today)) {
					PlayerPrefs.SetString ("DailyAction_" + actionKey, actionTime.Value.ToString ("yyyy-MM-dd"));
					PlayerPrefs.Save ();
					return true;
				}
			} else {
				PlayerPrefs.SetString ("DailyAction_" + actionKey, actionTime.Value.ToString ("yyyy-MM-dd"));
				PlayerPrefs.Save ();
				return true;
			}
			return false;
		}

		public static void ResetCanDailyAction (string actionKey)
		{
			// Removing the stored date makes the next GetCanDailyAction for this key return true;
			// this method does not call PlayerPrefs.Save afterwards.
			PlayerPrefs.DeleteKey ("DailyAction_" + actionKey);
		}

		#region image cache
		public static string[] GetCachedImageUrls (CacheImageType type)
		{
			// Per-type list of URLs whose bytes were saved, kept as an encrypted file; the images
			// themselves are stored unencrypted under "Image_" + type + escaped URL.
			var urls = LoadObject<string[]> ("ImageUrl_" + type.ToString ());
			return urls != null ? urls : new string[]{ };
		}

		public static void DeleteCachedImage (CacheImageType type, string url)
		{
			DeleteObject ("Image_" + type.ToString () + WWW.EscapeURL (url));

			SaveCachedImageUrls (type,
				GetCachedImageUrls (type).Where (x => x != url));
		}

		public static void CacheImagesAsync (CacheImageType type,
		                                     IEnumerable<string> urls,
		                                     Action completion)
		{
			// The list is extended before each download starts, so a URL repeated within urls is
			// skipped on its second occurrence.
			var cacheImageUrlList = GetCachedImageUrls (type).ToList ();
			var endCount = 0; 
			var skipCount = 0;

			// endCount counts finished downloads, successes and failures alike, and skipCount
			// counts URLs already listed; completion fires once their sum reaches urls.Count().
			// The check after the if covers items that need no download: three already cached URLs
			// reach 0 + 3 on the last item and complete without rewriting the list. An empty urls
			// runs no item, so completion is not invoked.
			urls.ForEach (x => {
				// 既に保存済みだったらスキップ
				if (cacheImageUrlList.Any (y => y == x)) {
					skipCount ++;
				} else {
					cacheImageUrlList.Add (x);
					ObservableWWW.GetAndGetBytes (x)
					.Subscribe (bytes => {
						SaveObject (bytes, "Image_" + type.ToString () + WWW.EscapeURL (x), false);
						endCount ++;
						if (endCount + skipCount >= urls.Count ()) {
							if (endCount > 0) {
								SaveCachedImageUrls (type, cacheImageUrlList);
							}
							completion ();
						}
					}, ex => {
						// A failed download is removed from the list and any file for it is
						// deleted, and it still counts toward endCount so completion can be
						// reached.
						cacheImageUrlList.Remove (x);
						DeleteCachedImage (type, x);
						endCount ++;
						if (endCount + skipCount >= urls.Count ()) {
							if (endCount > 0) {
								SaveCachedImageUrls (type, cacheImageUrlList);
							}
							completion ();
						}
					}, () => {
					});
				}
				if (endCount + skipCount >= urls.Count ()) {
					if (endCount > 0) {
						SaveCachedImageUrls (type, cacheImageUrlList);
					}
					completion ();
				}
			});
		}

		public static Texture GetCacheImage (CacheImageType type, string url, 
			int width, int height)
		{
			// LoadImage replaces the texture's size with the decoded image's size, so width and
			// height only set the initial texture; bytes are read without decryption, matching how
			// CacheImagesAsync saves them.
			var texture = new Texture2D (width, height);

			var bytes = LoadObject<byte[]> ("Image_" + type.ToString () + WWW.EscapeURL (url), false);
			texture.LoadImage (bytes);

			return texture;
		}

		public static void DeleteAllImageCache ()
		{
			// Goes through every CacheImageType value and deletes each listed image;
			// DeleteCachedImage rewrites the list after each removal, and the list file itself is
			// deleted at the end.
			var images = Enum.GetValues (typeof(CacheImageType)).Cast<CacheImageType> ();
			images.ForEach (x => {
				GetCachedImageUrls (x).ForEach (y => {
					DeleteCachedImage (x, y);
				});
				// キャッシュ画像がすべて消えている（エラー時でも）ため、保存したURLリストを同時に削除
				SaveCachedImageUrls (x, null);
			});
		}

		private static void SaveCachedImageUrls (CacheImageType type, IEnumerable<string> value)
		{
			// null deletes the list file; any other sequence is turned into an array before
			// saving.
			if (value == null) {
				DeleteObject ("ImageUrl_" + type.ToString ());
			} else {
				SaveObject (value.ToArray (), "ImageUrl_" + type.ToString ());
			}
		}
		#endregion

		#region tutorial
		public static void ResetTutorialCurrentStep ()
		{
			MonsumCache.TutorialCurrentStep = TutorialSteps.ShowMissionDescPopup;
		}
		#endregion

		#region object save/load/delete methods from XAssetBundles

		private static void SaveObject (object targetObject, string fileName, bool encrypt = true)
		{
			// The old file is removed first, so if serialization or encryption throws, no file is
			// left rather than the previous content.
			DeleteObject (fileName);
			var path = GetSavePath (fileName);
			var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter ();
			using (var memoryStream = new System.IO.MemoryStream ()) {
				byte[] serializedByteArray;
				{
					var type = targetObject.GetType ();
					// byte[] data is written as is, skipping BinaryFormatter, and
					// LoadObject<byte[]> likewise returns the raw bytes without deserializing.
					if (type == typeof(byte[]))
						serializedByteArray = targetObject as byte[];
					else {
						formatter.Serialize (memoryStream, targetObject);
						serializedByteArray = memoryStream.ToArray ();
					}
				}

				// encrypt must match the flag later passed to LoadObject for the same name; image
				// bytes use false and every other object uses the default true.
				if (encrypt)
					serializedByteArray = AesEncryptor.Encrypt (serializedByteArray);
				System.IO.File.WriteAllBytes (path, serializedByteArray);
			}
		}

		private static T LoadObject<T> (string fileName, bool encrypt = true)
		{
			var path = GetSavePath (fileName);
			if (System.IO.File.Exists (path)) {
				byte[] serializedByteArray = System.IO.File.ReadAllBytes (path);
				var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter ();
				// Decrypts first when encrypt is true; requests for byte[] get the raw bytes back
				// without deserializing.
				using (var memoryStream = new System.IO.MemoryStream (encrypt ? AesEncryptor.Decrypt (serializedByteArray) : serializedByteArray)) {
					var t = typeof(T);
					if (t == typeof(byte[]))
						return (T)((object)(memoryStream.ToArray ()));
					else {
						return (T)(formatter.Deserialize (memoryStream));
					}
				}
			} else {
				// A missing file yields default(T): null for classes and arrays, DateTime.MinValue
				// for DateTime.
				return default(T);
			}
		}

		public static void DeleteObject (string fileName)
		{
			var path = GetSavePath (fileName);
			if (System.IO.File.Exists (path))
				System.IO.File.Delete (path);
		}

		private static string GetSavePath (string fileName)
		{
			// Every object name becomes a file directly under Application.persistentDataPath, so
			// names must be unique across all properties and image keys.
			return System.IO.Path.Combine (Application.persistentDataPath, fileName);
		}

		public static void DeleteAssetBundleData ()
		{
			// Clears both the PlayerPrefs entry read by AssetBundleData and the items
			// AssetBundleManager holds.
			PlayerPrefs.DeleteKey ("AssetBundleData");
			AssetBundleManager.DeleteAllItems ();
		}
		#endregion

		/// <summary>
		/// Stored values for flags: False is 0 and True is 1, which matches Convert.ToInt32 on a
		/// bool.
		/// </summary>
		private enum Flag : int
		{
			False,
			True,
		}
	}
}
