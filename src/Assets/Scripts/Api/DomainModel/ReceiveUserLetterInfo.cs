/*
 * Serializable holder for a collection result: an integer collected_ids, a collected_at string,
 * and arrays of received characters and item amounts.
 */
using System;

namespace App.Api.DomainModel
{
    [Serializable]
    public sealed class ReceiveUserLetterInfo
    {
        public ReceiveUserLetterInfo()
        {
        }

        public int collected_ids;
        public string collected_at;

        public UserCharacterInfo[] acardships;
        public ItemAmountInfo[] item_amounts;
    }
}
