/*
 * Accumulates points toward a special mode from a ModeInfo definition and tracks the mode's
 * remaining turns. CalculatePoint finds a private getter by reflection from the damage and
 * attribute names, and adds that getter's point value from PointPatternInfo. When IsOverPoint
 * holds, setMode turns the mode on, clears points and loads turns_duration. DecreaseTurnCount
 * counts the turns down until IsLimitOver reports the limit is reached. reset returns the attached
 * effect to the pool and clears all counters.
 */
using App.Api.EnumModel;
using App.Api.DomainModel;
using UnityEngine;
using System.Reflection;
using App.Common;
using App.Manager;

namespace App.Scene.Battle.Combat
{
    [System.Serializable]
    public class ModeStates
    {
        

        ModeInfo modeInfo;
        bool onMode;
        
        public ModeStates(ModeInfo mode_info)
        {
            this.modeInfo = mode_info;
        }

        public int point{
            get;
            private set;
        }

        public int turnCount{
            get;
            private set;
        }

        public Transform Effect{
            get;
            private set;
        }

        public int RequireValue
        {
            get { return this.modeInfo.require_points; }
        }

        public ModeInfo ModeInfo
        {
            get{ return this.modeInfo;}
        }

        public bool OnMode
        {
            get{ return this.onMode; }
        }

        public bool IsOverPoint
        {
            get{ return this.point >= this.modeInfo.require_points; }
        }
        
        public bool IsLimitOver
        {
            get{
                // True only while the mode is on and the turns have run out; a mode that is off is
                // never over its limit.
                return OnMode && turnCount <= 0;
            }
        }

        public void CalculatePoint(DamageType damage_type, AttributeType attribute_type = AttributeType.none)
        {   
            // Points do not build up while the mode is active, or from unit damage.
            if (OnMode) return;
            if (damage_type == DamageType.unit) return;

            // Builds names such as getPhysicalFire. The title-cased enum names must match the
            // getter suffixes below exactly, or no points are added.
            string type_name = "get" + damage_type.ToString().ToTitleCase() + attribute_type.ToString().ToTitleCase();
            MethodInfo function = GetType().GetMethod(type_name,BindingFlags.NonPublic | BindingFlags.Instance);
            // Combinations with no matching getter are ignored silently.
            if (function == null) return;
            int incr_point = (int)function.Invoke(this,null);     
            point += incr_point;
        }

        public void setMode()
        {
            
            onMode = true;
            point = 0;
            // Points restart at 0 and the turn budget comes from ModeInfo.turns_duration.
            turnCount = ModeInfo.turns_duration;
        }

        public void reset()
        {
            if (this.Effect != null)
            {
                // The effect goes back to the "pool_effects" pool through EffectManager instead of
                // being destroyed.
                Singleton<EffectManager>.Instance.Despawn(this.Effect, "pool_effects");
            }

            onMode = false;
            point = 0;
            turnCount = 0;
        }

        public void DecreaseTurnCount()
        {
            turnCount--;
        }

        public void setEffect(Transform effect)
        {
            this.Effect = effect;
        }

        #region Physical
        /// <summary>
        /// The private getters in both regions are reached only through the reflection lookup in
        /// CalculatePoint; renaming one silently stops points for its combination.
        /// </summary>
        int getPhysicalNone()
        {
            return modeInfo.PointPatternInfo.physical_none_pt;
        }

        int getPhysicalFire()
        {
            return modeInfo.PointPatternInfo.physical_fire_pt;
        }

        int getPhysicalWater()
        {
           return modeInfo.PointPatternInfo.physical_water_pt;
        }

        int getPhysicalWood()
        {
            return modeInfo.PointPatternInfo.physical_wood_pt;
        }

        int getPhysicalThunder()
        {
            return modeInfo.PointPatternInfo.physical_thunder_pt;
        }

        int getPhysicalLight()
        {
            return modeInfo.PointPatternInfo.physical_light_pt;
        }

        int getPhysicalDarkness()
        {
            return modeInfo.PointPatternInfo.physical_darkness_pt;
        }
        #endregion

        #region Magical
        /// <summary>
        /// Magical counterparts of the physical getters, matched when the damage type's title-cased
        /// name is Magical.
        /// </summary>
        int getMagicalNone()
        {
            return modeInfo.PointPatternInfo.magical_none_pt;
        }

        int getMagicalFire()
        {
            return modeInfo.PointPatternInfo.magical_fire_pt;
        }

        int getMagicalWater()
        {
            return modeInfo.PointPatternInfo.magical_water_pt;
        }

        int getMagicalWood()
        {
            return modeInfo.PointPatternInfo.magical_wood_pt;
        }

        int getMagicalThunder()
        {
            return modeInfo.PointPatternInfo.magical_thunder_pt;
        }

        int getMagicalLight()
        {
            return modeInfo.PointPatternInfo.magical_light_pt;
        }

        int getMagicalDarkness()
        {
            return modeInfo.PointPatternInfo.magical_darkness_pt;
        }

        #endregion
    }
}
