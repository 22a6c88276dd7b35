/*
 * Holds one job row of fourteen CSV columns, including the role, two flags and the parent and root
 * job keys, and writes it back in the same order.
 */
using App.Api.EnumModel;
using App.Define.Resource;
using System;

namespace App.Data.Master
{
    /// <summary>
    /// 職業マスタ
    /// </summary>
    public class JobCharacterMaster : Base.MasterBase
    {
        public string key;
        public string name;
        public string short_name;
        public string description;
        public RoleType role_type;
        public string weapon_type;
        public bool publication;
        public bool lawful_flag;
        public string parent_job_key;
        public int descendant_index;
        public string root_job_key;
        public string crystal_item_key;
        public string book_item_key;
        public float critical_rate;

        /// <summary>
        /// Defaults: strings are empty, the role is tank (RoleType zero), flags are false and
        /// numbers are zero.
        /// </summary>
        public JobCharacterMaster() {
            key = String.Empty;
            name = String.Empty;
            short_name = String.Empty;
            description = String.Empty;
            role_type = RoleType.tank;
            weapon_type = String.Empty;
            parent_job_key = String.Empty;
            root_job_key = String.Empty;
            crystal_item_key = String.Empty;
            book_item_key = String.Empty;
        }

        public JobCharacterMaster(string[] csv) : base(csv)
        {
            this.csvFiles = CsvFilePath.Jobs.StringValue();

            key = csv[0];
            name = csv[1];
            short_name = csv[2];
            description = csv[3];
            // Column 4 must name a RoleType member. The write side uses role_type.ToString(),
            // which is the member name, so both directions use the same text.
            role_type = CastToEnum<RoleType>(csv[4]);
            weapon_type = csv[5];
            // Flags are written back with bool.ToString, which gives True or False.
            publication = CastToBoolean(csv[6]);
            lawful_flag = CastToBoolean(csv[7]);
            // Key columns 8, 10, 11 and 12 go through CastToString, unlike the plain text columns
            // 0 to 3 and 5.
            parent_job_key = CastToString(csv[8]);
            descendant_index = CastToInt(csv[9]);
            root_job_key = CastToString(csv[10]);
            crystal_item_key = CastToString(csv[11]);
            book_item_key = CastToString(csv[12]);
            critical_rate = CastToFloat(csv[13]);
        }

        /// <summary>
        /// This order mirrors the constructor's column indices, so a new field needs the same index
        /// in both places.
        /// </summary>
        public override string[] GenerateCsvData() {
            return new string[]{
                key,
                name,
                short_name,
                description,
                role_type.ToString(),
                weapon_type,
                publication.ToString(),
                lawful_flag.ToString(),
                parent_job_key,
                descendant_index.ToString(),
                root_job_key,
                crystal_item_key,
                book_item_key,
                critical_rate.ToString()
            };
        }
    }
}
