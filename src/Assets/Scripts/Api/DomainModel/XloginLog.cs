/*
 * Serializable login bonus entry that lays its gift list out as stamp sheets of MaxSheetContents
 * slots. A cyclic bonus shows the same gift array as two sheets and reduces the stamp start modulo
 * the sheet size. A non-cyclic bonus splits its gifts into consecutive sheets. The stamp indexes
 * pick the starting sheet and the range to stamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Api.EnumModel;
using UnityEngine;

namespace App.Api.DomainModel
{
    [Serializable]
    public sealed class XloginLog
    {
        /// <summary>
        /// Slots per stamp sheet; it sets both the chunk size and the modulo and division used by
        /// the stamp indexes.
        /// </summary>
        private const int MaxSheetContents = 10;

        //報酬のグループ分け.比較条件"通算"または"連続"
        public string category_key;
        //報酬の条件
        public string compare_operation;
        //報酬の条件連続何日目か
        public int continuation_counter;
        //報酬データベース参照キー
        public string key;
        //報酬の名称
        public string name;
        //挨拶文	
        public string message;
        //循環するか
        public bool cycle_flag;
        //捺印始め
        public int stamp_index_begin;
        //捺印終わり
        public int stamp_index_end;
        //捺印GAP
        public int stamp_index_step;

        public GiftshipInfo[] giftship_infos;

        private List<GiftshipInfo[]> _giftshipInfosList;

        public XloginLog()
        {
        }

        public LoginBonusCategory LoginBonusCategory
        {
            get { return (LoginBonusCategory)Enum.Parse(typeof(LoginBonusCategory), category_key); }
        }

        internal List<GiftshipInfo[]> GiftshipInfosList
        {
            get
            {
                var infos = new List<GiftshipInfo[]>();

                // Cyclic bonuses get two entries that refer to the same array.
                if (cycle_flag)
                {
                    infos.Add(giftship_infos);
                    infos.Add(giftship_infos);
                }
                else
                {
                    // Non-cyclic gifts are grouped by index divided by 10, so 25 gifts become
                    // sheets of 10, 10 and 5.
                    return
                        giftship_infos.Select((x, i) => new
                        {
                            index = i,
                            content = x
                        }).GroupBy(x => x.index / MaxSheetContents).Select(
                            x => x.Select(y => y.content).ToArray()).ToList();
                }

                return infos;
            }
        }

        /// <summary>
        /// 捺印済みのインデックス.
        /// </summary>
        /// <value>The index of the stamped.</value>
        internal int StampedIndex
        {
            get
            {
                if (cycle_flag)
                {
                    // Wraps into one sheet: a cyclic stamp_index_begin of 23 gives 3.
                    return stamp_index_begin%MaxSheetContents;
                }
                return stamp_index_begin;
            }
        }

        /// <summary>
        /// 捺印シートの開始位置.
        /// </summary>
        /// <value>The begin index of the sheet.</value>
        internal int BeginSheetIndex
        {
            // Non-cyclic begin 23 falls on sheet 2; a cyclic start below 10 gives sheet 0.
            get { return StampedIndex/MaxSheetContents; }
        }

        /// <summary>
        /// 捺印シートの終わり位置.
        /// </summary>
        /// <value>The end index of the sheet.</value>
        internal int StampEndIndex
        {
            // Adds the span between end and begin to the adjusted start: cyclic begin 23, end 25
            // gives 3 + 2 = 5.
            get { return StampedIndex + StampCount; }
        }

        private int StampCount
        {
            get { return stamp_index_end - stamp_index_begin; }
        }
    }
}
