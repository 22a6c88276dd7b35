/*
 * Holds one job entry, filled either from a master record or from a CSV row, and answers questions
 * about the job tree by scanning the cached static data on every property access. Each job names
 * its parent, its tree root and its depth. Parent, child, sibling and job-change lookups compare
 * those keys and depth values across JobInfo.All rather than following stored references. Nothing
 * is cached, so each call re-runs a linear search, and results depend on MonsumCache.StaticData
 * being loaded first. Related role, weapon, change-material and character data are found the same
 * way, by key.
 */
using System;
using System.Linq;
using App.Api.EnumModel;
using App.Data.Cache;
using App.Data.Master;
using App.Localize;
using App.Util;
using UnityEngine;

namespace App.Api.DomainModel
{
    /// <summary>
    /// 職業情報
    /// </summary>
    [Serializable]
    public sealed class JobInfo
    {
        public string key;
        public string name;
        public string short_name;
        public string description;
        public string role_key;
        public string weapon_key;
        public bool publication;
        public bool lawful_flag;
        public string parent_job_key;
        public int descendant_index; // 職業ツリーでの深さのindex. 同じ段の小職種は同じ値を持つ.
        public string root_job_key;
        public string crystal_item_key;
        public string book_item_key;
        public float critical_rate;

        public JobInfo()
        {
        }

        public JobInfo(JobCharacterMaster jobCharacterMaster)
        {
            key = jobCharacterMaster.key;
            name = jobCharacterMaster.name;
            short_name = jobCharacterMaster.short_name;
            description = jobCharacterMaster.description;
            // role_key stores the enum member's name via ToString, so the RoleInfo lookup matches
            // role_infos keys against that name; weapon_key works the same way.
            role_key = jobCharacterMaster.role_type.ToString();
            weapon_key = jobCharacterMaster.weapon_type.ToString();
            publication = jobCharacterMaster.publication;
            lawful_flag = jobCharacterMaster.lawful_flag;
            parent_job_key = jobCharacterMaster.parent_job_key;
            descendant_index = jobCharacterMaster.descendant_index;
            root_job_key = jobCharacterMaster.root_job_key;
            crystal_item_key = jobCharacterMaster.crystal_item_key;
            book_item_key = jobCharacterMaster.book_item_key;
            critical_rate = jobCharacterMaster.critical_rate;
        }

        public JobInfo(string[] csv)
        {
            // A null row logs a warning and returns, leaving every field at its default value.
            if (csv == null)
            {
                Debug.LogWarning("職業がない");
                return;
            }
            // Columns are read by fixed position 0 to 13, so a row with fewer than 14 entries
            // throws IndexOutOfRangeException partway through.
            key = csv[0];  
            name = csv[1];
            short_name = csv[2];  
            description = csv[3]; 
            role_key = csv[4];  
            weapon_key = csv[5];  
            publication = DomainModelUtils.CastToBoolean(csv[6]);  
            lawful_flag = DomainModelUtils.CastToBoolean(csv[7]);  
            parent_job_key = csv[8];  
            descendant_index = DomainModelUtils.CastToInt(csv[9]);  
            root_job_key = csv[10];  
            crystal_item_key = csv[11];  
            book_item_key = csv[12];  
            critical_rate = DomainModelUtils.CastToFloat(csv[13]);
        }

        #region プロパティに相当するもの

        public RoleInfo RoleInfo
        {
            get { return MonsumCache.StaticData.role_infos.FirstOrDefault(x => x.key == role_key); }
        }

        public WeaponInfo WeaponInfo
        {
            get { return MonsumCache.StaticData.weapon_infos.FirstOrDefault(x => x.key == weapon_key); }
        }

        public JobInfo ParentJobInfo
        {
            // Null when no cached job has parent_job_key as its key; IsRoot and FindRoot treat
            // that null as having no parent.
            get { return MonsumCache.StaticData.job_infos.FirstOrDefault(x => x.key == parent_job_key); }
        }

        /// <summary>
        /// マスターに登録されている職業情報
        /// </summary>
        public static JobInfo[] All
        {
            get { return MonsumCache.StaticData.job_infos; }
        }

        /// <summary>
        /// 職業ごとに必要な転職素材
        /// </summary>
        public JobChangeMaterialInfo[] JobChangeMaterialInfos
        {
            get { return MonsumCache.StaticData.job_change_material_infos.Where(x => x.job_key == key).ToArray(); }
        }

        /// <summary>
        /// アニメータ設定を見るためにつけた
        /// </summary>
        public int SortIndex
        {
            // IndexOf compares with Equals, which JobInfo does not override. The result is
            // therefore the position of this exact instance in All, and -1 for an instance not
            // taken from the cache, such as one built directly from a CSV row.
            get { return Array.IndexOf(All, this); }
        }

        #endregion

        #region ツリー構造を参照するための情報

        public JobInfo Root
        {
            // First throws InvalidOperationException if no cached job has root_job_key as its key.
            get { return All.First(x => x.key == root_job_key); }
        }

        public JobInfo FindRoot
        {
            // With a parent, returns that parent's Root, the entry keyed by the parent's
            // root_job_key; with no resolvable parent, returns this instance. Siblings, Ancestors
            // and ChildrenSiblings use its key to pick the tree.
            get { return ParentJobInfo != null ? ParentJobInfo.Root : this; }
        }

        /// <summary>
        /// 自分が上位の情報かどうか.
        /// </summary>
        public bool IsRoot
        {
            get { return ParentJobInfo == null; }
        }

        /// <summary>
        /// 子供
        /// </summary>
        public JobInfo[] Children
        {
            get { return All.Where(x => x.parent_job_key == key).ToArray(); }
        }

        /// <summary>
        /// 兄弟
        /// </summary>
        public JobInfo[] Siblings
        {
            // Same tree and same depth, excluding this instance by reference. Example: for a
            // depth-1 job, every other depth-1 job in the tree is returned, whatever its parent.
            get { return All.Where(x => x.root_job_key == FindRoot.key && (x.descendant_index == descendant_index) && x != this).ToArray(); }
        }

        /// <summary>
        /// 上位
        /// </summary>
        public JobInfo[] Ancestors
        {
            // Every entry of the tree with a smaller depth, not only the chain of parents.
            get { return All.Where(x => x.root_job_key == FindRoot.key && (x.descendant_index < descendant_index)).ToArray(); }
        }

        /// <summary>
        /// 子孫
        /// </summary>
        public JobInfo[] DirectDescendants
        {
            // Children of each child, so entries two levels below this one; the children
            // themselves are not included.
            get { return Children.SelectMany(x => x.Children).ToArray(); }
        }

        /// <summary>
        /// 子供を取得していて、ツリー構造的に兄弟と打てる職業取得.
        /// </summary>
        public JobInfo[] ChildrenSiblings
        {
            // Every entry in the tree exactly one level deeper, including children of other jobs
            // at this depth.
            get { return All.Where(x => x.root_job_key == FindRoot.key && (x.descendant_index == descendant_index + 1)).ToArray(); }
        }

        /// <summary>
        /// 転職できる職業の取得.
        /// </summary>
        public JobInfo[] JobChangeTargets
        {
            // Deeper entries come first, and OrderByDescending is stable, so equal depths keep
            // their order from All. Example: a depth-1 job with depth-1 siblings and depth-2
            // entries lists the depth-2 entries first.
            get { return Siblings.Concat(ChildrenSiblings).OrderByDescending(x => x.descendant_index).ToArray(); }
        }

        /// <summary>
        /// 転職できるかどうか.
        /// </summary>
        public bool CanJobChange
        {
            get { return !JobChangeTargets.IsEmpty(); }
        }

        #endregion

        /// <summary>
        /// 当てはまるキャラクター情報を取得
        /// </summary>
        public CharacterInfo[] CharacterInfos
        {
            get { return CharacterInfo.All.Where(x => x.job_key == key).ToArray(); }
        }

        /// <summary>
        /// 取得した職業と同じ家系の職業
        /// </summary>
        /// <param name="characterInfo">特定の職業</param>
        /// <returns></returns>
        public CharacterInfo Family(CharacterInfo characterInfo)
        {
            // Returns only the first match, or null when none. characterInfo must be non-null
            // whenever this job has characters, since the lambda reads its family_key.
            return CharacterInfos.FirstOrDefault(x => x.family_key == characterInfo.family_key);
        }

        /// <summary>
        /// 職業の説明を取る時に必要.
        /// </summary>
        public static string GetLocalizeKey(RoleType type)
        {
            switch (type)
            {
                case RoleType.tank:
                    return LocalizationKey.character_role_tank.ToString();

                case RoleType.physical_attacker:
                    return LocalizationKey.character_role_physical_attacker.ToString();

                case RoleType.magical_attacker:
                    return LocalizationKey.character_role_magical_attacker.ToString();

                case RoleType.assist:
                    return LocalizationKey.character_role_assist.ToString();

                case RoleType.healer:
                    return LocalizationKey.character_role_healer.ToString();

                default:
                    // Any RoleType other than the five listed throws.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
