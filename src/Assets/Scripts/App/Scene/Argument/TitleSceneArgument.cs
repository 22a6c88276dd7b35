/*
 * Tells the title scene whether to skip its opening.
 */
namespace App.Scene.Argument
{
    sealed class TitleSceneArgument
    {
        #region Accessors

        internal bool SkipOpening { get; set; }

        #endregion
    }
}
