/*
 * Slide-up stamp picker for multiplayer battles. InitData builds one StampIcon per Stamp value
 * from a Resources prefab and hides the panel. OnEnable fades it in, slides the stamp area up and
 * plays a sound. Close fades it out and slides it down, and once the slide time has passed it
 * deactivates the panel and shows the open button again.
 */
namespace App.Scene.Battle.UI.Menu
{
	using System;
	using System.Linq;
	using App.Common;
	using App.Define;
	using App.Define.Resource;
	using App.Manager;
	using App.Scene.Battle.UI.Button;
	using UnityEngine;
	using UniRx;

	public class StampMenu : MonoBehaviour {
		
		private enum Controls {
			
			[StringValue("stamp_icon")]
			StampPrehabName,
			
			[StringValue("stamp_area")]
			StampArea
		}
		
		private enum Stamp {
			
			[StringValue("stamp01")]
			stamp01,
			
			[StringValue("stamp02")]
			stamp02,
			
			[StringValue("stamp03")]
			stamp03,

			[StringValue("stamp04")]
			stamp04
		}

		private const float InitY = -450f;

		private const int Height = 200;
		
		private const float AlphaDelay = 0.1f;
		
		private const float MoveDuration = 0.15f;
		
		private GameObject StampArea {
			get {
				return this.transform.FindChild(Controls.StampArea.StringValue()).gameObject;
			}
		}

		private StampWindowOpenButton stampWindowOpenButton;

		public void InitData(Photon.MonoBehaviour photon, StampWindowOpenButton stampWindowOpenButton) {

			this.stampWindowOpenButton = stampWindowOpenButton;

			var prehab = Resources.Load(PrefabDirectoryPath.BattleUI.StringValue() + Controls.StampPrehabName.StringValue());

			// Runs once per InitData call, so calling InitData again adds a second set of icons.
			Enum.GetValues(typeof(Stamp)).Cast<Stamp>().ForEach(x => {
				GameObject createObject = NGUITools.AddChild(StampArea, (GameObject)prehab);
				createObject.GetComponent<StampIcon>().InitData(photon, this, x.StringValue());
			});

			TweenAlpha.Begin(this.gameObject, 0f, 0f).PlayForward();

			StampAreaMoveto(false);

			this.GetComponent<UIWidget>().OnClickAsObservable()
				.TakeUntilDestroy(this)
				.Subscribe(_ => {
				Close();
			}).AddTo(this);
		}
		
		private void OnEnable() {
			TweenAlpha.Begin(this.gameObject, 0f, 1f).PlayForward();

			this.StampAreaMoveto(true);
			
			Singleton<SoundManager>.Instance.PlaySe(SEType.S1024OpenStampWindow);
		}

		private void StampAreaMoveto(bool isShow) {
			Vector3 vector3 = Vector3.zero;

			// Shown at y = -450; hidden at -450 - 200 = -650, below the visible position.
			vector3.y = isShow ? InitY : InitY - Height;

			TweenPosition tweendPosition = TweenPosition.Begin(StampArea, MoveDuration, vector3);

			tweendPosition.PlayForward();
		}

		public void Close() {
			// Invoke looks methods up by name, so renaming SetAlpha or OnCompleteClose breaks
			// closing without an error. The fade starts 0.1 s in, and the panel is deactivated
			// after the 0.15 s slide.
			Invoke("SetAlpha", AlphaDelay);

			StampAreaMoveto(false);
			
			Invoke ("OnCompleteClose", MoveDuration);
		}

		private void SetAlpha() {
			TweenAlpha.Begin(this.gameObject, 0f, 0f).PlayForward();
		}

		private void OnCompleteClose() {
			this.gameObject.SetActive(false);
			stampWindowOpenButton.Show();
		}
	}
}
