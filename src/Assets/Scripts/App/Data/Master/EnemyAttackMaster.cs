/*
 * Maps one enemy attack CSV row of four columns to fields and back, keeping the column order.
 */
using App.Define.Resource;
using System;

namespace App.Data.Master
{
    /// <summary>
    /// 敵攻撃マスタ
    /// </summary>
    public class EnemyAttackMaster : Base.MasterBase
    {
        public string key;
        public string name;
        public string attack_key;
        public int turn;

        public EnemyAttackMaster() {
            key = String.Empty;
            name = String.Empty;
            attack_key = String.Empty;
        }

        /// <summary>
        /// Columns 0 to 2 are strings taken as they are; column 3 is parsed as the turn count.
        /// </summary>
        public EnemyAttackMaster(string[] csv) : base(csv)
        {
            this.csvFiles = CsvFilePath.EnemyAttacks.StringValue();

            key = csv[0];
            name = csv[1];
            attack_key = csv[2];
            turn = CastToInt(csv[3]);
        }

        public override string[] GenerateCsvData() {
            return new string[]{
                key,
                name,
                attack_key,
                turn.ToString()
            };
        }
    }
}
