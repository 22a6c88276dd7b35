namespace App.Define
{
	/// <summary>
	/// サウンド定義.
	/// </summary>
	public static class SoundDefine
	{
		/// <summary>
		/// 音量レベル（0～5）ごとの音量.
		/// </summary>
		public static readonly float[] Volumes = { 0f, 0.2f, 0.4f, 0.6f, 0.8f, 1f };
	}
}
