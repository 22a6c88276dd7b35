/*
 * Fills the dropdown with character keys taken from rows of character graphic CSV data. The rows
 * come from cached static data, or from a local CSV when the viewer singleton's
 * readLocalCharacterGraphics flag is set. Only rows whose first column contains one of the filter
 * substrings are kept. Start builds the option list, and CompleteEdit later jumps the selection to
 * the first option that matches the search field.
 */
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using App.Util;
using App.Common;
using App.Api.DomainModel;
using App.Data.Cache;
using App.Define.Resource;

/// <summary>
/// プレイヤーキャラクターのモデル選択を提供するコンポーネントです.
/// </summary>
public class CharacterModelSelect : MonoBehaviour
{
	/// <summary>
	/// ドロップダウン参照.
	/// </summary>
	[SerializeField]
	Dropdown dropDown;

	/// <summary>
	/// 検索フィルタidリスト
	/// </summary>
	[SerializeField]
	string[] filterId;

	/// <summary>
	/// 検索入力フィールド
	/// </summary>
	[SerializeField]
	InputField inputField;

	/// <summary>
	/// キャラクター指定csvデータ配列
	/// </summary>
	string[][] csvData;

	/// <summary>
	/// キャラクター指定csvデータ
	/// </summary>
	List<Dropdown.OptionData> SetKeys()
	{
		var listCharacters = new List<Dropdown.OptionData> ();
		// The leading empty option sits at index 0 and stands for "no character"; the viewer
		// returns early on an empty key.
		listCharacters.Add (new Dropdown.OptionData (string.Empty));

		csvData.ForEach (x => {
			// Column 0 of each row is the key shown in the dropdown and later passed to the
			// viewer.
			if (ContainsFilterId(filterId,x[0]))
			{
				listCharacters.Add(new Dropdown.OptionData (x[0]));
			}
		});

		return listCharacters;
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	void Start ()
	{
		// Reads the flag through CharacterModelViewer.Instance, so the viewer singleton must
		// already exist when Start runs.
		if (!CharacterModelViewer.Instance.readLocalCharacterGraphics)
		{
			csvData = MonsumCache.StaticData.character_graphic_infos.Select (x => x.StringArray).ToArray ();
		}
		else
		{
			csvData = CsvUtil.LoadCsvAsArray (CsvFilePath.CharacterGraphic.StringValue (), true);
			
		}
		dropDown.options = SetKeys ();
	}

	bool ContainsFilterId(string[] filterId,string key)
	{
		// Substring match: with filter "m0", key "em01" passes. An empty filterId array admits no
		// rows, and an empty-string filter admits every row.
		return filterId.Any (x => key.Contains (x)==true);
	}

	/// <summary>
	/// 検索入力フィールドにフォーカスが外れたとき、対象を検索して設定する.
	/// </summary>
	public void CompleteEdit()
	{
		// An empty search text matches the first option, the empty entry, because every string
		// contains "".
		Dropdown.OptionData search = dropDown.options.FirstOrDefault (x => x.text.Contains (inputField.text)==true);
		if (search!=null)
		{
			dropDown.value = dropDown.options.IndexOf (search);
		}
	}
}
