namespace App.Api.EnumModel
{
    /// <summary>
    /// 合成結果.
    /// </summary>
    public enum CombineResultType
    {
        /// <summary>
        /// great is 0 and ultra is 1; append any new result after ultra.
        /// </summary>
        great,
        ultra,
    }
}
