/*
 * Drives a friend-search screen. It shows the user's own search number, reformats the search input
 * with delimiters as it is typed, and while enabled turns a search click into an integer passed to
 * OnClickSearch. OnInputChanged and the click handler read the same input field, and old holds the
 * last accepted text.
 */
namespace App.View.Friend
{
	using UniRx;

	public sealed class FriendSearchSceneView : Common.MonsumSceneViewBase
	{
		public override string HeaderTitle
		{
			get
			{
				return Localize.MonsumLocalization.Get(Localize.LocalizationKey.friend_search_title);
			}
		}

		public System.Action<int> OnClickSearch { get; set; }

		public void OnInputChanged()
		{
			var input = this.GetChildComponent<UIInput>(Controls.InputLabel);
			try
			{
				// Comparing with old skips text that is already in its formatted form.
				if (string.IsNullOrEmpty(input.value) || this.old == input.value)
				{
					return;
				}

				// Commas are stripped before parsing, so "12,345" parses to 12345 and is rewritten
				// with delimiters. Non-numeric or out-of-int-range text throws and goes to the
				// catch.
				input.value = int.Parse(input.value.Replace(",", string.Empty)).ToStringWithDelimiterForInput();
				this.old = input.value;
			}
			catch
			{
				// Reverting to old drops the rejected text. Before any input has been accepted,
				// old is null.
				input.value = this.old;
			}
		}

		private string old;

		public override void BeforeFadeIn()
		{
			this.GetChildComponent<UILabel>(Controls.IdLabel).text =
				Localize.MonsumLocalization.GetWithFormat(
					Localize.LocalizationKey.friend_search_your_id,
					Data.Cache.MonsumCache.UserData.search_number.ToStringWithDelimiter());
		}

		public override void OnEnableChanged(bool enable)
		{
			if (!enable)
			{
				return;
			}

			// The subscription is made on each enable and ends at disable through
			// TakeUntilDisable, so only one click handler is live at a time.
			this.GetChildComponent<UIButton>(Controls.BtnSearch)
				.OnClickAsObservable()
				.TakeUntilDisable(this)
				.Subscribe(_ =>
					{
						var input = this.GetChildComponent<UIInput>(Controls.InputLabel);
						var searchNumber = 0;
						// The same comma stripping lets delimited text parse. If parsing fails, an
						// invalid-number dialog is shown instead of running a search.
						if (int.TryParse(input.value.Replace(",", string.Empty), out searchNumber))
						{
							OnClickSearch(searchNumber);
						}
						else
						{
							Manager.DialogManager.Instance.ShowOK(Localize.LocalizationKey.friend_search_message_invalid_search_number);
						}
					})
				.AddTo(this);
		}

		#region Controls

		private enum Controls
		{
			// ReSharper disable InconsistentNaming
			[StringValue("Id/Label")]
			IdLabel,

			[StringValue("Input/Label")]
			InputLabel,

			[StringValue("BtnSearch")]
			BtnSearch,

		}

		#endregion
	}
}
