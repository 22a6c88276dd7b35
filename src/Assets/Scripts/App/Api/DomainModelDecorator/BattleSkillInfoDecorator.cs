/*
 * Wraps a BattleSkillInfo for display: the Decorate extension creates the wrapper, and UseTimes
 * builds a label, colon and count string from the localized use_times label and the model's
 * use_times.
 */
using App.Localize;
using UnityEngine;

namespace App.Api.DomainModelDecorator
{
    public static class BattleSkillInfoEx
    {
        public static BattleSkillInfoDecorator Decorate(this DomainModel.BattleSkillInfo battleSkillInfo)
        {
            return new BattleSkillInfoDecorator(battleSkillInfo);
        }
    }

    public sealed class BattleSkillInfoDecorator
    {
        private DomainModel.BattleSkillInfo model;

        public BattleSkillInfoDecorator(DomainModel.BattleSkillInfo battleSkillInfo)
        {
            model = battleSkillInfo;
        }

        public string UseTimes
        {
            get {
                return string.Format("{0}: {1}", MonsumLocalization.Get(LocalizationKey.use_times), model.use_times); 
            }
        }
    }
}
