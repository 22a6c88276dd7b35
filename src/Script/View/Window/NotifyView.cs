/*
 * Shows queued one-line messages one at a time from a single, lazily created object that survives
 * scene loads. AddNotify localizes a key and enqueues the text on Instance. Each frame, Update
 * hides the current message once ShowSec has passed. Then, unless IsWait is set, it moves the next
 * queued text into the label. shownAt holds the time the current message appeared, or -1 while
 * none is shown.
 */
using System.Collections.Generic;
using App.Define;
using App.Define.Resource;
using App.Localize;
using App.View.Common;
using UnityEngine;

namespace App.View.Window
{
	/// <summary>
	/// 画面上部に一行の通知を順番に一定時間ずつ出す.
	/// </summary>
	public sealed class NotifyView : MonsumViewBase
	{
		private enum Controls
		{
			[StringValue("Container")]
			Container,
			[StringValue("Container/Label")]
			Label,
		}

		private const float ShowSec = 2f;
		private static readonly string PrefabPath = PrefabDirectoryPath.ViewWindow.StringValue() + typeof(NotifyView).Name;
		private static NotifyView _instance;

		private readonly Queue<string> messages = new Queue<string>();
		private float shownAt = -1f;

		public static NotifyView Instance
		{
			get
			{
				// Unity's null check is also true for a destroyed object, so a destroyed instance
				// is rebuilt from the prefab on the next access.
				if (_instance == null)
				{
					var go = Instantiate(Resources.Load<GameObject>(PrefabPath)) as GameObject;
					go.name = typeof(NotifyView).Name;
					// Kept across scene loads so the queue is not lost; the container starts
					// hidden until Update has a message to show.
					DontDestroyOnLoad(go);
					_instance = go.GetComponent<NotifyView>();
					_instance.FindChildGO(Controls.Container).SetActive(false);
				}
				return _instance;
			}
		}

		/// <summary>シーン切り替え中など、通知を出さずに溜めておく時</summary>
		public bool IsWait { get; set; }

		protected override Layers LayerType
		{
			get { return Layers.Window; }
		}

		protected override int PanelDepth
		{
			get { return 300; }
		}

		/// <summary>
		/// 通知を追加する
		/// </summary>
		public static void AddNotify(LocalizationKey key, string[] args = null)
		{
			var message = args == null ? MonsumLocalization.Get(key) : MonsumLocalization.GetWithFormat(key, args);
			Instance.messages.Enqueue(message);
		}

		private void Update()
		{
			var container = this.FindChildGO(Controls.Container);
			// Hiding runs before showing, so a second queued message appears in the same frame the
			// first disappears, e.g. one shown at 10.0 is replaced on the first frame at or after
			// 12.0; IsWait only blocks new messages, never the hiding of one already shown.
			if (this.shownAt >= 0f && Time.time - this.shownAt >= ShowSec)
			{
				container.SetActive(false);
				this.shownAt = -1f;
			}
			if (this.shownAt < 0f && !this.IsWait && this.messages.Count > 0)
			{
				this.GetChildComponent<UILabel>(Controls.Label).text = this.messages.Dequeue();
				container.SetActive(true);
				this.shownAt = Time.time;
			}
		}
	}
}
