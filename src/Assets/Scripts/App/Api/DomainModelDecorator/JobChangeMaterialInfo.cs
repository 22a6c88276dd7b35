/*
 * Formats how many of each of the four job change materials the player holds. Each property
 * compares the held Amount of an item with the amount the change requires. When there is enough,
 * it shows "所持数：" followed by the capped text from ItemInfoDecorator, so holdings above 999 appear
 * as a red 999+. When there is not enough, the whole text is red and shows the raw, uncapped,
 * ungrouped amount.
 */
using App.Api.DomainModel;

namespace App.Api.DomainModelDecorator
{
    public static class JobChangeMaterialInfoEx
    {
        public static JobChangeMaterialInfoDecorator Decorate(this JobChangeMaterialInfo jobChangeMaterialInfo)
        {
            return new JobChangeMaterialInfoDecorator(jobChangeMaterialInfo);
        }
    }
    
    public sealed class JobChangeMaterialInfoDecorator
    {
        private JobChangeMaterialInfo model;

        public JobChangeMaterialInfoDecorator(JobChangeMaterialInfo jobChangeMaterialInfo)
        {
            this.model = jobChangeMaterialInfo;
        }

        public string ProofUseAmount
        {
            get
            {
                // For example, with 5 required and 3 held, the result is "[ff0000]所持数：3[-]"; with
                // 1200 held, it is "所持数：[ff0000]999+[-]".
                if (model.ProofItemInfo.Amount >= model.proof_item_amount)
                {
                    return string.Format("所持数：{0}", model.ProofItemInfo.Decorate().AmountConsideringLimit);
                }
                // Only reached when the holding is short. The raw Amount is printed without
                // thousands separators.
                return string.Format("[ff0000]所持数：{0}[-]", model.ProofItemInfo.Amount);
            }
        }

        public string CrystalUseAmount
        {
            get
            {
                if (model.CrystalItemInfo.Amount >= model.crystal_item_amount)
                {
                    return string.Format("所持数：{0}", model.CrystalItemInfo.Decorate().AmountConsideringLimit);
                }
                return string.Format("[ff0000]所持数：{0}[-]", model.CrystalItemInfo.Amount);
            }
        }

        public string JewelUseAmount
        {
            get
            {
                if (model.JewelItemInfo.Amount >= model.jewel_item_amount)
                {
                    return string.Format("所持数：{0}", model.JewelItemInfo.Decorate().AmountConsideringLimit);
                }
                return string.Format("[ff0000]所持数：{0}[-]", model.JewelItemInfo.Amount);
            }
        }

        public string BookUseAmount
        {
            get
            {
                if (model.BookItemInfo.Amount >= model.book_item_amount)
                {
                    return string.Format("所持数：{0}", model.BookItemInfo.Decorate().AmountConsideringLimit);
                }
                return string.Format("[ff0000]所持数：{0}[-]", model.BookItemInfo.Amount);
            }
        }
    }
}
