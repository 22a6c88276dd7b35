/*
 * Three step states; current is 0, so default, not pending.
 */
namespace App.Scene.Battle.UI.Tutorial
{
    public enum StepStatus
    {
        current,
        pending,
        complete
    }
}
