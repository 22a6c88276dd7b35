/*
 * Holds a serialized PlayerStageInfo on a scene object so it can be set in the inspector; the
 * class has no behaviour of its own.
 */
using App.Api.DomainModel;
using App.Common;
using App.Define;
using App.Scene.Battle.Unit;
using UnityEngine;
using App.Scene.Battle;

namespace App.Scene.Battle.Stage
{
    public sealed class PlayerEditor : MonoBehaviour
    {
        public PlayerStageInfo player_stage_info;
    }
}
