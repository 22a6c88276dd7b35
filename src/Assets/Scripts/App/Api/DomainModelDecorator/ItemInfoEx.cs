/*
 * The Decorate extension wraps an ItemInfo in ItemInfoDecorator, whose properties format the
 * item's Amount for display. They use "#,0" grouping, with an optional unit name. One form caps
 * the value at 999+ in red colour tags. Another prefixes a localized possession label and turns
 * the amount red when it is zero or below.
 */
using App.Api.DomainModel;

namespace App.Api.DomainModelDecorator
{
    public static class ItemInfoEx
    {
        public static ItemInfoDecorator Decorate(this ItemInfo ItemInfo)
        {
            return new ItemInfoDecorator(ItemInfo);
        }
    }

    public sealed class ItemInfoDecorator
    {
        private const int MaxDisplayAmount = 999;

        private ItemInfo model;

        public ItemInfoDecorator(ItemInfo itemInfo)
        {
            this.model = itemInfo;
        }

        public string Amount
        {
            // "#,0" rounds to a whole number and groups thousands by culture, e.g. 12345 gives
            // "12,345" under an English culture.
            get { return string.Format("{0:#,0}", model.Amount); }
        }

        public string AmountWithUnit
        {
            get { return string.Format("{0:#,0}{1}", model.Amount, model.UnitName); }
        }

        public string AmountConsideringLimit
        {
            get {
                // The cap is strict: 999 prints "999", while 1000 prints "[ff0000]999+[-]".
                if (MaxDisplayAmount < model.Amount)
                {
                    return string.Format("[ff0000]{0:#,0}+[-]", MaxDisplayAmount);
                }
                else
                {
                    return Amount;
                }
            }
        }

        public string AmountWithPossessionLabel
        {
            get {
                // Zero or a negative amount is wrapped in red colour tags; otherwise the text is
                // the same.
                if (model.Amount <= 0)
                {
                    return string.Format("{0}: [ff0000]{1:#,0}[-]{2}", App.Localize.MonsumLocalization.Get(App.Localize.LocalizationKey.possession), model.Amount, App.Localize.MonsumLocalization.Get(App.Localize.LocalizationKey.default_item_unit));     
                }
                else
                {
                    return string.Format("{0}: {1:#,0}{2}", App.Localize.MonsumLocalization.Get(App.Localize.LocalizationKey.possession), model.Amount, App.Localize.MonsumLocalization.Get(App.Localize.LocalizationKey.default_item_unit));
                }
            }
        }
    }
}
