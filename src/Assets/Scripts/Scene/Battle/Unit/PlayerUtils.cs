/*
 * Answers collision and role questions about one character from its CharacterInfo, and turns its
 * collision type into pass-through flags.
 */
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Define.Battle;

namespace App.Scene.Battle.Unit
{
    public sealed class PlayerUtils
    {
        CharacterInfo characterInfo;

        public PlayerUtils(CharacterInfo characterInfo)
        {
            this.characterInfo = characterInfo;
        }
        public bool CanReflect()
        {
            return characterInfo.CollisionType == CollisionType.reflection;
        }

        public bool CanPierceEnemies()
        {
            return characterInfo.CollisionType == CollisionType.penetration;
        }

        /// <summary>
        /// Returns true unconditionally, so GetThroughState always includes the Player flag.
        /// </summary>
        public bool CanPierceAllies()
        {
            return true;
        }

        /// <summary>
        /// Reads through JobInfo and RoleInfo with no null checks, so both must be set.
        /// </summary>
        public RoleType GetRoleType()
        {
            return characterInfo.JobInfo.RoleInfo.RoleType;
        }

        public RoleInfo GetRoleInfo()
        {
            return characterInfo.JobInfo.RoleInfo;
        }

        /// <summary>
        /// CollisionType holds a single value, so penetration gives Player | Enemy, while
        /// reflection or any other type gives Player alone.
        /// </summary>
        public GoThroughFlag GetThroughState()
        {
            var state = GoThroughFlag.None;
            if (CanPierceAllies())
            {
                state |= GoThroughFlag.Player;
            }

            if (CanPierceEnemies())
            {
                state |= GoThroughFlag.Enemy;
            }

            return state;
        }
    }
}
