// Stands in for SpriteStudio 5's Script_SpriteStudio_Root: plays named animations for a fixed length, draws nothing, calls the play-end callback.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Script_SpriteStudio_Root : MonoBehaviour
{
	public enum PlayStyle { NO_CHANGE = -1, NORMAL = 0, PINGPONG = 1 }

	public const int FramesPerSecond = 60;
	public const int FramesPerAnimation = 60;

	public bool FlagAnimationStopInitial;
	public Library_SpriteStudio.FunctionCallBackPlayEnd FunctionPlayEnd;
	public Library_SpriteStudio.FunctionCallBackUserData FunctionUserData;

	private readonly List<string> animationNames = new List<string>();
	private readonly List<string> cellMapNames = new List<string>();
	private readonly Dictionary<int, Texture> cellMapTextures = new Dictionary<int, Texture>();
	private int timesPlay = 1, timesDone;
	private float frame, rateSpeed = 1f;
	private bool playing;

	public int AnimationNo { get; private set; }

	/// <summary>
	/// An unknown name is added and gets the next index; SpriteStudio gives -1 for a name it lacks.
	/// </summary>
	public int IndexGetAnimation(string name) { return IndexOf(this.animationNames, name); }
	public int IndexGetCellMap(string name) { return IndexOf(this.cellMapNames, name); }

	public bool TextureChangeTableMaterial(int indexCellMap, Texture2D texture)
	{
		if (indexCellMap < 0 || indexCellMap >= this.cellMapNames.Count) return false;
		this.cellMapTextures[indexCellMap] = texture;
		return true;
	}

	// TimesPlay: 0 loops for ever, -1 keeps the last; RateSpeed: 0 keeps the last.
	public bool AnimationPlay(int No = -1, int TimesPlay = -1, int FrameInitial = -1, float RateSpeed = 0f, PlayStyle KindStylePlay = PlayStyle.NO_CHANGE, string LabelStart = "", int FrameOffsetStart = int.MinValue, string LabelEnd = "", int FrameOffsetEnd = int.MaxValue)
	{
		if (No >= 0) this.AnimationNo = No;
		if (this.AnimationNo >= this.animationNames.Count) return false;
		if (TimesPlay >= 0) this.timesPlay = TimesPlay;
		if (RateSpeed != 0f) this.rateSpeed = RateSpeed;
		// Style, labels and frame offsets are ignored in this stub, unlike SpriteStudio, which
		// plays the chosen range in the chosen style.
		this.frame = Math.Max(FrameInitial, 0);
		this.timesDone = 0;
		this.playing = true;
		return true;
	}

	public void AnimationStop() { this.playing = false; }
	public bool AnimationCheckPlay() { return this.playing; }

	private void Update()
	{
		if (!this.playing) return;
		this.frame += Time.deltaTime * FramesPerSecond * Math.Abs(this.rateSpeed);
		if (this.frame < FramesPerAnimation) return;
		this.frame = 0f;
		this.timesDone++;
		if (this.timesPlay == 0 || this.timesDone < this.timesPlay) return;
		this.playing = false;
		GameObject control = this.transform.parent != null ? this.transform.parent.gameObject : null;
		if (this.FunctionPlayEnd != null && !this.FunctionPlayEnd(this, control)) Destroy(this.gameObject);
	}

	private static int IndexOf(List<string> names, string name)
	{
		if (!names.Contains(name)) names.Add(name);
		return names.IndexOf(name);
	}
}
