/*
 * A sealed BarController subclass with no added behaviour.
 */
using App.Common;
using App.Scene.Battle.Unit;
using UnityEngine;

namespace App.Scene.Battle.UI
{
    public sealed class EnemyBar : BarController
    {

    }
}
