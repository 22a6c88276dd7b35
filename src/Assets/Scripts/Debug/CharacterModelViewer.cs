/*
 * Builds and shows one character model under this object, using the key chosen in either the
 * player or the enemy dropdown. Awake turns on keyboard control for the viewer camera and parses
 * the local graphic CSV into CharacterGraphicInfo rows. OnBtnEnterKeyClick switches the panels,
 * resolves the CSV row for the key and clears the old children. It then hands the row to
 * CharacterGraphicMaster, whose callback instantiates the prefab and sets up the animator, shader
 * and textures. Motion and gender calls use the animator captured in that callback, so a model
 * must have been built first.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using App.Common;
using App.Util;
using App.Define;
using App.Define.Resource;
using App.Define.Battle;
using App.Data.Master;
using App.Data.Cache;
using App.Api.DomainModel;
using App.Api.EnumModel;

/// <summary>
/// 汎用キャラクター表示用コンポーネントです
/// </summary>
public sealed class CharacterModelViewer : Singleton<CharacterModelViewer>
{
	/// <summary>
	/// 参照.
	/// </summary>
	[SerializeField,Header("参照")]
	Dropdown characterDropDown;

	/// <summary>
	/// 参照.
	/// </summary>
	[SerializeField]
	Dropdown enemyDropDown;

	/// <summary>
	/// 参照.
	/// </summary>
	[SerializeField]
	Dropdown genderDropDown;

	/// <summary>
	/// 参照.
	/// </summary>
	[SerializeField]
	Text animatorLabel;

	/// <summary>
	/// 参照.
	/// </summary>
	[SerializeField]
	GameObject playerPanel;
	/// <summary>
	/// 参照.
	/// </summary>
	[SerializeField]
	GameObject enemyPanel;

	/// <summary>
	/// Animator
	/// </summary>
	Animator animator;

	/// <summary>
	/// 現在のアニメーション状態
	/// </summary>
	MotionName currentAnimation;

	/// <summary>
	/// キャラクタータブを開いているか
	/// </summary>
	bool showCharacterPanel;

	/// <summary>
	/// キャラクターごとの情報
	/// </summary>
	CharacterGraphicInfo [] characterGraphicInfo;

	/// <summary>
	/// ローカルのcsvを読み込むか
	/// </summary>
	public bool readLocalCharacterGraphics;

	/// <summary>
	/// 内部保存情報
	/// </summary>
	string[][] csvCharacterGraphicInfo;
	/// <summary>
	/// 初期化
	/// </summary>
	void Awake ()
	{
		// The main-camera-tagged object must carry a CharacterModelViewerCamera, or this access
		// fails.
		var camera = GameObject.FindGameObjectWithTag (Tags.MainCamera.StringValue ()).GetComponent<CharacterModelViewerCamera> ();
		camera.KeyboardControlEnabled = true;
		// The local CSV is parsed even when readLocalCharacterGraphics is false; only the local
		// branch below reads these rows.
		csvCharacterGraphicInfo = CsvUtil.LoadCsvAsArray (CsvFilePath.CharacterGraphic.StringValue (), true);
		characterGraphicInfo = csvCharacterGraphicInfo.Select (x => new CharacterGraphicInfo (x)).ToArray ();
	}

	/// <summary>
	/// エンターが押された際に表示されてるタグに応じたキャラクターモデルを生成する
	/// </summary>
	public void OnBtnEnterKeyClick(bool showCharacterPanel)
	{
		this.showCharacterPanel = showCharacterPanel;

		playerPanel.SetActive (showCharacterPanel);
		enemyPanel.SetActive (!showCharacterPanel);

		var key = SelectKey (showCharacterPanel);
		// Panels are already switched at this point; an empty or single-space key then stops here
		// and leaves the current model in place.
		if (string.IsNullOrEmpty (key) || key==" ")
			return;
		string[] array =null;
		if (!readLocalCharacterGraphics)
		{
			array = ModelUtil.GetModelCsvData (key);
		}
		else
		{
			// In local mode the row is looked up by key among the CharacterGraphicInfo rows built
			// in Awake.
			array = characterGraphicInfo.FirstOrDefault (x => x.key == key).StringArray;
		}
		if (array == null) {
		  return;
		}

		// The old model is destroyed only after a row was found, so a key with no data keeps the
		// previous model on screen.
		gameObject.DestroyAllChildren ();

		new CharacterGraphicMaster (array, master => {
			var CharacterModel = Instantiate (master.Prefab, Vector3.zero, Quaternion.identity) as GameObject;
			CharacterModel.transform.parent = transform;
			CharacterModel.transform.localEulerAngles = Vector3.zero;
			// The model sits at the origin of this object, lowered by 0.5 units.
			CharacterModel.transform.localPosition = new Vector3 (0f, -0.5f, 0f);
			CharacterModel.transform.localScale = Vector3.one;
			CharacterModel.name = key;

			animator = CharacterModel.GetComponent<Animator> ();
			animator.runtimeAnimatorController = master.Animation;
			animatorLabel.text = "アニメーター：" + animator.runtimeAnimatorController.name;
			// Changing sharedMaterials edits the material assets themselves, so every user of
			// those materials gets the Custom/BattleCharacter shader.
			CharacterModel.GetComponentsInChildren (typeof(SkinnedMeshRenderer)).ToList ().ForEach (x => {
				var skinnedMeshRndr = (SkinnedMeshRenderer)x;
				skinnedMeshRndr.sharedMaterials.ForEach (y => {
					y.shader = Shader.Find ("Custom/BattleCharacter");
				});
			});

			var root = CharacterModel.transform.GetChildTransformRecursive ("root");
			root.GetChilds ().ForEach (x => {
				// Children of the "root" transform whose name contains "_weapon" get WeaponTexture
				// when there is one. All other children, and weapon parts when WeaponTexture is
				// null, get AllTexture. Reading .materials gives each renderer its own material
				// instances.
				if (x.name.Contains ("_weapon") && master.WeaponTexture != null) {
					x.GetComponent <SkinnedMeshRenderer> ().materials [0].mainTexture = master.WeaponTexture;
				} else {
					x.GetComponent <SkinnedMeshRenderer> ().materials [0].mainTexture = master.AllTexture;
				}
			});
		});
	}

	/// <summary>
	/// モーション実行
	/// </summary>
	/// <param name="type">MotionName === int.</param>
	public void OnBtnRunAnimationClick(int type)
	{
		// Skipped for models whose name contains "m0". Otherwise the gender option text is parsed
		// with Enum.Parse, so the options must spell GenderType member names exactly.
		if (!animator.name.Contains ("m0"))
		{
			var genderString = genderDropDown.options [genderDropDown.value].text;
			SetGender ((GenderType)Enum.Parse (typeof(GenderType),genderString));
		}

		// The motion's enum name is used as the Animator state name, so each state must be named
		// after its MotionName member.
		currentAnimation = (MotionName)type;
		animator.Play (currentAnimation.ToString ());
	}

	public void OnBtnPreviousClick()
	{
		if (showCharacterPanel)
		{
			// Unity's Dropdown clamps value to the option range, so stepping back from index 0
			// stays at 0.
			characterDropDown.value--;
		}
		else
		{
			enemyDropDown.value--;
		}
	}

	public void OnBtnNextClick()
	{
		if (showCharacterPanel)
		{
			// Clamped the same way at the last option.
			characterDropDown.value++;
		}
		else
		{
			enemyDropDown.value++;
		}

	}

 	/// <summary>
	/// タブに応じて参照するドロップダウンを返す
	/// </summary>
	/// <returns>The key.</returns>
	string SelectKey(bool character)
	{
		if (character)
		{
			// Returns the text of the selected option, which is the character key.
			return characterDropDown.options [characterDropDown.value].text;
		} 
		return enemyDropDown.options [enemyDropDown.value].text;
	}

	/// <summary>
	/// モデルのアニメーションの種類を切り替える
	/// </summary>
	void SetGender(GenderType gender)
	{
		switch (gender) 
		{
			// Unknown leaves GenderBlender at its current value.
			case GenderType.unknown:
				break;
			case GenderType.male:
				// GenderBlender 1 selects the male blend and 0 selects the female blend.
				animator.SetFloat ("GenderBlender", 1f);
				break;
			case GenderType.female:
				animator.SetFloat ("GenderBlender", 0f);
				break;
		}
	}

	/// <summary>
	/// カメラを初期化する
	/// </summary>
	public void OnBtnResetCameraClick()
	{
		// Looks the camera up again by tag rather than keeping the reference from Awake.
		var camera = GameObject.FindGameObjectWithTag (Tags.MainCamera.StringValue ()).GetComponent<CharacterModelViewerCamera> ();
		camera.Reset ();
	}
}
