/*
 * Describes one popup button for PopupButton.CreateInstance: the caller sets OnClick, TitleKey,
 * ButtonBgType and IsDisable, while Title, SpriteName and SEType are derived from TitleKey and
 * ButtonBgType on every read.
 */
using System;
using App.Define;
using App.Localize;

namespace App.View.Window
{
	/// <summary>
	/// ポップアップ・ダイアログに並べるボタンの情報.
	/// </summary>
	public sealed class PopupButtonInfo
	{
		/// <summary>押した時の処理</summary>
		public Action OnClick { get; set; }

		/// <summary>ボタンの文言のキー</summary>
		public LocalizationKey TitleKey { get; set; }

		/// <summary>ボタンの背景</summary>
		public PopupButtonBgType ButtonBgType { get; set; }

		/// <summary>押せなくするか</summary>
		public bool IsDisable { get; set; }

		/// <summary>ボタンの文言</summary>
		public string Title
		{
			// Looked up on each read, so the text comes from the localization current when the
			// button is built.
			get { return MonsumLocalization.Get(this.TitleKey); }
		}

		/// <summary>背景のスプライト名</summary>
		public string SpriteName
		{
			get { return this.ButtonBgType.StringValue(); }
		}

		/// <summary>押した時の効果音(肯定は決定音、それ以外はキャンセル音)</summary>
		public SEType SEType
		{
			get { return this.ButtonBgType == PopupButtonBgType.BtnPositive ? SEType.S0002Button : SEType.S0003Cancel; }
		}
	}
}
