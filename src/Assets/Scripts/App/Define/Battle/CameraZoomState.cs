namespace App.Define.Battle
{
    /// <summary>
    /// カメラの状態.
    /// </summary>
    public enum CameraZoomState
    {
        /// <summary>
        /// 引き.
        /// </summary>
        wide,
        /// <summary>
        /// 寄り.
        /// </summary>
        tele,
        /// <summary>
        /// 中央.
        /// </summary>
        center,
    }
}
