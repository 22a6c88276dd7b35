/*
 * Plays a two-stage job-change effect. Play fills in the character texture, job name and material
 * icons, picks the first-stage trigger from the number of materials and fires it. When the
 * animator is assigned, each clip whose name matches an AnimationNames member gets one event at
 * its end. A first-stage clip's event calls PlaySecondAnimation with the matching second-stage
 * trigger, which also schedules a material sound and a jingle. A second-stage clip's event calls
 * OnCompleteAnimation, which invokes OnComplete.
 */
using System;
using System.Linq;
using App.Api.DomainModel;
using App.Common;
using App.Define;
using App.Define.Resource;
using App.Manager;
using UniRx;
using UnityEngine;
using CharacterInfo = App.Api.DomainModel.CharacterInfo;

namespace App.View.Character.JobChange
{
	/// <summary>
	/// Filename		: JobChangeAnimationView.cs
	/// Description  	: ジョブチェンジ演出用のview
	/// </summary>
	sealed class JobChangeAnimationView : MonoBehaviour
	{
		private static readonly string PrefabPath = ALBELOREnumEx.StringValue(PrefabDirectoryPath.ViewCharacterJobChange) + typeof (JobChangeAnimationView).Name;

		/// <summary>
		/// These are the delays, in seconds after the second stage is triggered, before the
		/// material sound and the jingle play.
		/// </summary>
		const int MaterialSeDelaySeconds = 2;
		const int EffectJingleDelaySeconds = 3;
		private Animator _animator;

		private enum AnimationNames
		{
			[StringValue("mat1_a1")] JobChange_mat1_a1,
			[StringValue("mat2_a1")] JobChange_mat2_a1,
			[StringValue("mat3_a1")] JobChange_mat3_a1,
			[StringValue("mat4_a1")] JobChange_mat4_a1,
			[StringValue("mat1_a2")] JobChange_mat1_a2,
			[StringValue("mat2_a2")] JobChange_mat2_a2,
			[StringValue("mat3_a2")] JobChange_mat3_a2,
			[StringValue("mat4_a2")] JobChange_mat4_a2,
		}

		private enum Controls
		{
			[StringValue("sozai1")]
			Material_1,

			[StringValue("sozai2")]
			Material_2,

			[StringValue("sozai3")]
			Material_3,

			[StringValue("sozai4")]
			Material_4,

			[StringValue("player")]
			Character,

			[StringValue("jobname1/Label")]
			JobNameLabel,
		}

		private UserCharacterInfo baseUserCharacterInfo
		{
			set
			{
				// The texture is applied in a callback once loading delivers it.
				value.CharacterInfo.LoadDetailCardTexture(
					texture =>
					{
						this.GetChildComponent<UITexture>(Controls.Character).mainTexture = texture;
					});
				this.GetChildComponent<UILabel>(Controls.JobNameLabel).text = value.JobInfo.name;
			}
		}

		private CharacterInfo targetCharacterInfo
		{
			set
			{
				// 必要な素材を追加
				var itemInfos = value.JobChangeMaterialItemInfos;
				// Each material, indexed from 0, is shown in a control whose name is built from
				// its index among Material_1 to Material_4, so at most four materials have a slot.
				itemInfos.ForEachWithIndex((x, i) =>
				{
					var control = (Controls)Enum.Parse(typeof(Controls), "Material_" + i.Next(1));
					x.LoadTextureAsync(t => { this.GetChildComponent<UITexture>(control).mainTexture = t; });
				});

				// The first-stage animation follows the material count: three items select
				// JobChange_mat3_a1, whose trigger is "mat3_a1". A count outside 1 to 4 makes
				// Enum.Parse throw.
				animationName = (AnimationNames)Enum.Parse(typeof(AnimationNames), string.Format("JobChange_mat{0}_a1", itemInfos.Length));
			}
		}

		public Action OnComplete { get; set; }

		private AnimationNames animationName;

		private Animator Animator
		{
			get
			{
				return _animator;
			}
			set
			{
				_animator = value;
				// アニメーション終了時のイベントを登録
				var animatorController = value.runtimeAnimatorController;
				animatorController.animationClips.ForEach(x =>
				{
					// Existing events are cleared first, so assigning an animator again does not
					// stack duplicate end events.
					x.events = new AnimationEvent[0];
					var onFinishAnimationEvent = GetOnFinishAnimationEvent(x);
					if (onFinishAnimationEvent != null)
					{
						x.AddEvent(onFinishAnimationEvent);
					}
				});
			}
		}

		public static JobChangeAnimationView CreateInstance(GameObject parent)
		{
			// コントローラ本体のプレハブを読み込んで返却
			var prefab = Resources.Load<GameObject>(PrefabPath);
			var instance = NGUITools.AddChild(parent, prefab);
			instance.name = typeof (JobChangeAnimationView).Name;
			var component = instance.GetComponent<JobChangeAnimationView>();
			// Setting Animator here installs the end events before any Play call.
			component.Animator = instance.GetComponent<Animator>();
			return component;
		}

		public void Play(UserCharacterInfo baseUserCharacterInfo, CharacterInfo targetCharacterInfo)
		{
			this.baseUserCharacterInfo = baseUserCharacterInfo;
			// This must run before SetTrigger, because this setter chooses animationName.
			this.targetCharacterInfo = targetCharacterInfo;
			Animator.SetTrigger(animationName.StringValue());
		}

		private void PlaySecondAnimation(string animationTriggerName)
		{
			System.IDisposable mStream = null;
			System.IDisposable eStream = null;
			Animator.SetTrigger(animationTriggerName);
			// Observable.Interval repeats, so each subscription disposes itself on its first tick
			// and fires only once; AddTo(this) ends both if the view is destroyed first.
			mStream = Observable.Interval(TimeSpan.FromSeconds(MaterialSeDelaySeconds)).Subscribe(
				x =>
				{
					mStream.Dispose();
					SoundManager.Instance.PlaySe(SEType.S4002Material, 0);
				}).AddTo(this);
			eStream = Observable.Interval(TimeSpan.FromSeconds(EffectJingleDelaySeconds)).Subscribe(
				x =>
				{
					eStream.Dispose();
					SoundManager.Instance.PlayJingle(JingleType.J4000Jobchange);
				}).AddTo(this);
		}

		private AnimationEvent GetOnFinishAnimationEvent(AnimationClip clip)
		{
			// Matching uses the enum member name, such as a clip called JobChange_mat2_a1, not the
			// shorter trigger string. Other clips get no event.
			var exists = Enum.GetValues(typeof(AnimationNames)).Cast<AnimationNames>().Any(x => x.ToString() == clip.name);
			if (!exists) {
				return null;
			}

			var animationName = (AnimationNames)Enum.Parse(typeof(AnimationNames), clip.name);
			var animationEvent = new AnimationEvent();
			// An animation event calls a method by name on the animator's GameObject, so the name
			// is taken from the method itself. stringParameter becomes its argument.
			animationEvent.functionName = ((Action<string>) PlaySecondAnimation).Method.Name;
			switch (animationName)
			{
				case AnimationNames.JobChange_mat1_a1:
					animationEvent.stringParameter = AnimationNames.JobChange_mat1_a2.StringValue();
					break;
				case AnimationNames.JobChange_mat2_a1:
					animationEvent.stringParameter = AnimationNames.JobChange_mat2_a2.StringValue();
					break;
				case AnimationNames.JobChange_mat3_a1:
					animationEvent.stringParameter = AnimationNames.JobChange_mat3_a2.StringValue();
					break;
				case AnimationNames.JobChange_mat4_a1:
					animationEvent.stringParameter = AnimationNames.JobChange_mat4_a2.StringValue();
					break;
				case AnimationNames.JobChange_mat1_a2:
				case AnimationNames.JobChange_mat2_a2:
				case AnimationNames.JobChange_mat3_a2:
				case AnimationNames.JobChange_mat4_a2:
					// Second-stage clips end the sequence instead of chaining to another stage.
					animationEvent.functionName = ((Action) OnCompleteAnimation).Method.Name;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
			// The event is placed at the clip's length so it fires when the clip finishes.
			animationEvent.time = clip.length;
			return animationEvent;
		}

		private void OnCompleteAnimation()
		{
			OnComplete();
		}
	}
}
