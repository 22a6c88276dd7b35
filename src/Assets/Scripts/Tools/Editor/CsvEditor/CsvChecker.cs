/*
 * Loads a fixed set of master-data CSV tables when constructed, then runs one validation pass per
 * table. The passes report numeric fields that are zero, keys missing from a referenced table's
 * first column, text that does not parse as an enum, and sound keys with no matching prefab. Check
 * runs the passes in a fixed order. Each pass first sets the static csvPath so the helper methods
 * label their messages with the file being checked, then walks that file's rows by array index.
 * Stage enemy and stage player files are not preloaded: they are listed from their directories and
 * loaded inside their own passes, while every cross-table lookup reads the arrays loaded at
 * construction.
 */
using System;
using System.Globalization;
using System.Linq;
using App.Define;
using App.Util;
using App.Define.Resource;
using App.Api.EnumModel;
using App.Api.DomainModel;
using App.Data.Master;
using App.Api.NetworkModel;

namespace Tools.CsvEditor
{
    /// <summary>
    /// チェック
    /// </summary>
    public class CsvChecker
    {

        /// <summary>
        /// Shared by every helper as the file name in its messages. Each pass overwrites it before
        /// reporting, and the stage passes overwrite it once per file. Being static, it is one
        /// value across all instances and keeps whatever the last pass set.
        /// </summary>
        public static string csvPath;
        #region 参照キー設定用リスト

        /// <summary>
        /// キャラグラフィックcsv
        /// </summary>
        private string[][] csvCharacterGraphics;
        /// <summary>
        /// 特殊能力csv
        /// </summary>
        private string[][] csvAbilities;        
        /// <summary>
        /// 攻撃アトリビュートデータcsv
        /// </summary>
        private string[][] csvAttacks;
        /// <summary>
        /// 攻撃スピードデータcsv
        /// </summary>
        private string[][] csvAttackSpeed;        
        /// <summary>
        /// 攻撃計算定数csv
        /// </summary>
        private string[][] csvBattleConstants;
        /// <summary>
        /// バトルスキルcsv
        /// </summary>
        private string[][] csvBattleSkills;
        /// <summary>
        /// バトルスキルリストcsv
        /// </summary>
        private string[][] csvbattleSkillList;
        /// <summary>
        /// キャラクター
        /// </summary>
        private string[][] csvCharacters;
        /// <summary>
        /// コンボスキル
        /// </summary>
        private string[][] csvCombos;

        /// <summary>
        /// 敵攻撃
        /// </summary>
        private string[][] csvEnemyAttacks;
        /// <summary>
        /// 敵攻撃リスト
        /// </summary>
        private string[][] csvEnemyAttackList;
        /// <summary>
        /// 敵csv        
        /// </summary>
        private string[][] csvEnemies;
        /// <summary>
        /// 職業csv
        /// </summary>
        private string[][] csvJobs;
        /// <summary>
        /// レアリティcsv
        /// </summary>
        private string[][] csvRarities;
        /// <summary>
        /// 役割csv
        /// </summary>
        private string[][] csvRoles;
        /// <summary>
        /// 特技csv
        /// </summary>
        private string[][] csvSpecialSkills;
        /// <summary>
        /// ステージドロップcsv
        /// </summary>
        private string[][] csvStageDrops;

        /// <summary>
        /// アイテムcsv
        /// </summary>
        private string[][] csvItems;

        /// <summary>
        /// ドロップcsv
        /// </summary>
        private string[][] csvDrops;

        #endregion
        /// <summary>
        /// CSVチェッカー
        /// </summary>
        public CsvChecker()
        {
            // Every pass and every reference lookup reads the arrays filled here, so constructing
            // the checker reads all the files up front; Check adds only the stage directory files
            // on top.
            InitReferences();
        }

        /// <summary>
        /// 関係テーブルの初期化
        /// </summary>
        private void InitReferences()
        {
            // Each table is held as rows of string cells. CheckMandatoryRefKey matches a key only
            // against cell 0 of each row, so a table's key must sit in its first column for
            // references to it to resolve. The character graphic, item and drop tables are loaded
            // only as reference targets and have no pass of their own.
            this.csvCharacterGraphics = CsvUtil.LoadCsvAsArray(CsvFilePath.CharacterGraphic.StringValue(), true);
            this.csvAbilities = CsvUtil.LoadCsvAsArray(CsvFilePath.Abilities.StringValue(), true);
            this.csvAttacks = CsvUtil.LoadCsvAsArray(CsvFilePath.Attacks.StringValue(), true);
            this.csvAttackSpeed = CsvUtil.LoadCsvAsArray(CsvFilePath.AttacksSpeed.StringValue(), true);
            this.csvBattleConstants = CsvUtil.LoadCsvAsArray(CsvFilePath.BattleDamageConstants.StringValue(), true);
            this.csvBattleSkills = CsvUtil.LoadCsvAsArray(CsvFilePath.BattleSkill.StringValue(), true);
            this.csvbattleSkillList = CsvUtil.LoadCsvAsArray(CsvFilePath.BattleSkillList.StringValue(), true);
            this.csvCharacters = CsvUtil.LoadCsvAsArray(CsvFilePath.CharacterCSV.StringValue(), true);
            this.csvCombos = CsvUtil.LoadCsvAsArray(CsvFilePath.ComboSkills.StringValue(), true);
            this.csvEnemyAttacks = CsvUtil.LoadCsvAsArray(CsvFilePath.EnemyAttacks.StringValue(), true);
            this.csvEnemyAttackList = CsvUtil.LoadCsvAsArray(CsvFilePath.EnemyAttacksList.StringValue(), true);
            this.csvEnemies = CsvUtil.LoadCsvAsArray(CsvFilePath.EnemyCSV.StringValue(), true);
            this.csvJobs = CsvUtil.LoadCsvAsArray(CsvFilePath.Jobs.StringValue(), true);
            this.csvRarities = CsvUtil.LoadCsvAsArray(CsvFilePath.Rarity.StringValue(), true);
            this.csvRoles = CsvUtil.LoadCsvAsArray(CsvFilePath.Roles.StringValue(), true);
            this.csvSpecialSkills = CsvUtil.LoadCsvAsArray(CsvFilePath.SpecialSkill.StringValue(), true);
            this.csvStageDrops = CsvUtil.LoadCsvAsArray(CsvFilePath.StageDrop.StringValue(), true);
            this.csvItems = CsvUtil.LoadCsvAsArray(CsvFilePath.Item.StringValue(), true);
            this.csvDrops = CsvUtil.LoadCsvAsArray(CsvFilePath.Drop.StringValue(), true);
        }

        /// <summary>
        /// チェックを行う。
        /// </summary>
        public void Check()
        {
            // The passes do not depend on one another's results; the order only decides which file
            // csvPath names and the order in which messages appear.
            Abilities();
            Attacks();
            AttacksSpeed();
            BattleDamageConstants();
            BattleSkills();
            BattleSkillsList();
            Characters();
            ComboSkills();
            EnemyAttacks();
            EnemyAttacksList();
            Enemies();
            Jobs();
            OfficialRarity();
            Role();
            SpecialSkill();
            StageDrop();
            StageEnemies();
            StagePlayers();
            
        }

        #region チェック用関数

        /// <summary>
        /// 特殊能力csvのチェック
        /// </summary>
        void Abilities()
        {
            csvPath = CsvFilePath.Abilities.StringValue();

            for (int i = 0; i < this.csvAbilities.Length; ++i)
            {
                var info = new AbilityInfo(this.csvAbilities[i]); 
                
                // Invalid rows, special-anti rows and the clear_trap, unlock and attention group
                // types are exempt from the percentage check; every other ability row must have a
                // nonzero percentage.
                if (info.IsInvalid || info.IsSpecialAnti || info.SubAbilityGroupType == SubAbilityGroupType.clear_trap || info.SubAbilityGroupType == SubAbilityGroupType.unlock||info.SubAbilityGroupType == SubAbilityGroupType.attention)
                {
                    continue;
                }
                CheckFloat("percentage", i, info.percentage);       
            }
        }

        /// <summary>
        /// 攻撃アトリビュートデータcsvのチェック
        /// </summary>
        void Attacks()
        {
               csvPath = CsvFilePath.Attacks.StringValue();

               for (int i = 0; i < this.csvAttacks.Length; ++i)
               {
                   var info = new AttackInfo(this.csvAttacks[i]);

                   // damage_value must be nonzero only when the formula is neither normal nor
                   // percentage; those two formulas are allowed a zero damage_value.
                   if (info.DamageFormulaType != DamageFormulaType.normal && info.DamageFormulaType != DamageFormulaType.percentage)
                   {
                   CheckFloat("damage_value", i, info.damage_value);                    
                   }

                  
                   // The battle skill list key is optional for every attack type, but if the cell
                   // is filled it must name a row of the battle skill list table.
                   CheckOptRefKey(this.csvbattleSkillList, "battle_skill_list_key", i,info.battle_skill_list_key, CsvFilePath.BattleSkillList.StringValue());
                   
                   // The attack type decides which shape fields must be nonzero. For example, an
                   // explosion needs only radius, while a cone_laser needs distance, time and
                   // angle. Types not listed in the switch get no shape check.
                   switch (info.AttackType)
                   {
                       case AttackType.explosion:        
                           CheckFloat("radius", i, info.radius);         
                           break;                       
                       case AttackType.cylinder_laser:                           
                       case AttackType.stop_cylinder_laser:
                           CheckFloat("distance", i, info.distance);
                           CheckFloat("time", i, info.time);
                           CheckFloat("radius", i, info.radius);      
                           break;
                       case AttackType.radiation_bullet:                           
                       case AttackType.slash_wave:                          
                       case AttackType.stop_meteo:                       
                       case AttackType.slash_turn:            
                           CheckFloat("distance", i, info.distance);
                           CheckFloat("radius", i, info.radius);              
                           break;                       
                       case AttackType.stop_bullet:
                       case AttackType.bomb:  
                           CheckFloat("distance", i, info.distance);
                           CheckFloat("radius", i, info.radius);       
                           CheckFloat("angle", i, info.angle);  
                           break;                       
                       case AttackType.normal:       
                           CheckFloat("distance", i, info.distance);
                           CheckInt("num_targets", i, info.num_targets);
                           break;
                       case AttackType.cone_laser:        
                           CheckFloat("distance", i,  info.distance);
                           CheckFloat("time", i, info.time);
                           CheckFloat("angle", i, info.angle);
                           break;                       
                       case AttackType.multiple_target:
                           CheckInt("num_targets", i, info.num_targets);
                           break;                       
                       case AttackType.battle_skill:
                           // A battle_skill attack must name a skill list even though the general
                           // check above treats the key as optional. This message goes through
                           // SimpleMessage, so it carries no file, row or status.
                           if (string.IsNullOrEmpty(info.battle_skill_list_key))
                           {
                               Localize.SimpleMessage("バートルスキル攻撃", "ブランクの値ダメです");
                           }
                           break;                     

                   }             
                   
               }
        }

        /// <summary>
        /// 攻撃スピードデータcsvのチェック
        /// </summary>
        void AttacksSpeed()
        {
            csvPath = CsvFilePath.AttacksSpeed.StringValue();

            for (int i = 0; i < this.csvAttackSpeed.Length; ++i)
            {
                var info = new AttackSpeedMaster(this.csvAttackSpeed[i]);
                // A zero speed is reported at WARNING level, the only check here that lowers the
                // default ERROR status.
                CheckFloat("speed", i, info.speed,CsvChecker.MessageStatus.WARNING);





                // Each of the four sound keys is checked independently, and blank keys are
                // skipped. Every CheckSound call lists the sound directory again, so each row
                // triggers up to four directory listings.
                CheckSound(info.sound_start_key);
                CheckSound(info.sound_loop_key);
                CheckSound(info.unit_collision_sound_key);
                CheckSound(info.block_collision_sound_key);
            }
        }

        /// <summary>
        /// 攻撃計算定数csvのチェック
        /// </summary>
        void BattleDamageConstants()
        {
            csvPath = CsvFilePath.BattleDamageConstants.StringValue();

            for (int i = 0; i < this.csvBattleConstants.Length; ++i)
            {
                var info = new BattleDamageConstantsMaster(this.csvBattleConstants[i]);

                // All four damage multipliers must be nonzero on every row, with no exemptions.
                CheckFloat("critical_damage", i, info.critical_damage);
                CheckFloat("back_damage", i, info.back_damage);
                CheckFloat("weak_point_damage", i, info.weak_point_damage);
                CheckFloat("time_damage_penetration", i, info.time_damage_penetration);
            }
        }

        /// <summary>
        /// バトルスキルcsvのチェック
        /// </summary>
        void BattleSkills()
        {
            csvPath = CsvFilePath.BattleSkill.StringValue();

            for (int i = 0; i < this.csvBattleSkills.Length; ++i)
            {
                var info = new BattleSkillInfo(this.csvBattleSkills[i]);
               
                    // turn_duration is required to be nonzero on every skill row, unlike the value
                    // check below, which has exemptions.
                    CheckInt("turn_duration", i, info.turn_duration);
               
                CheckFloat("probability", i, info.probability);

                // A skill whose fixed_value and percentage are both zero is reported twice, once
                // under each column. The exceptions are stat-no-poison, grant and clear skills and
                // the hate_anchor type, which may carry no value.
                if (info.fixed_value == 0 &&info.percentage == 0 && !info.IsStatNoPoison && !info.IsGrant && !info.IsClear&& info.BattleSkillType!= BattleSkillType.hate_anchor)
                {
                   Localize.ErrorMessage(csvPath, "fixed_value", i, info.fixed_value.ToString(), "fixed_valueとpercentageが０の値です");
                   Localize.ErrorMessage(csvPath, "percentage", i, info.percentage.ToString(), "fixed_valueとpercentageが０の値です");
                }
                

                 
                   
                
            }
        }

        /// <summary>
        /// バトルスキルリストcsvのチェック
        /// </summary>
        void BattleSkillsList()
        {
            csvPath = CsvFilePath.BattleSkillList.StringValue();

            for (int i = 0; i < this.csvbattleSkillList.Length; ++i)
            {
                var info = new BattleSkillListInfo(this.csvbattleSkillList[i]);

              // Every key in the row's list must exist in the battle skill table. The lambda runs
              // synchronously inside the loop, so i is the current row.
              info.battle_skill_keys.ForEach(y => {
                  CheckMandatoryRefKey(this.csvBattleSkills, "battle_skill_keys", i, y, CsvFilePath.BattleSkill.StringValue());
              });

         
            }
        }

        /// <summary>
        /// キャラクターcsvのチェック
        /// </summary>
        void Characters()
        {
            csvPath = CsvFilePath.CharacterCSV.StringValue();

            for (int i = 0; i < this.csvCharacters.Length; ++i)
            {
                var ary = this.csvCharacters[i];
                var info = new CharacterInfo(ary);


                
                // The character's own key must also exist as a key in the character graphic table,
                // so each character needs a matching graphic row.
                CheckMandatoryRefKey(csvCharacterGraphics, "key", i, info.key, CsvFilePath.CharacterGraphic.StringValue());
                CheckMandatoryRefKey(csvRarities, "official_rarity_key", i, info.official_rarity_key, CsvFilePath.Rarity.StringValue());
                CheckMandatoryRefKey(csvJobs, "job_key", i, info.job_key, CsvFilePath.Jobs.StringValue());

                // Skill keys come from raw cell 8 rather than the model object, so this check
                // depends on the column position. Moving that column in the character CSV would
                // make it split a different cell.
                var skills = DomainModelUtils.SplitKeys(ary[8]);
                skills.ForEach(y => {
                    CheckMandatoryRefKey(csvBattleSkills,"battle_skill_keys", i, y, CsvFilePath.BattleSkill.StringValue());
                    });
           
                CheckOptRefKey(csvSpecialSkills, "special_skill_key", i, info.special_skill_key, CsvFilePath.SpecialSkill.StringValue());                
                CheckOptRefKey(csvCombos, "combo_skill_key", i, info.combo_skill_key, CsvFilePath.ComboSkills.StringValue());

                // Ability keys are likewise read from raw cell 11 and split into individual keys,
                // each of which must exist in the abilities table.
                var abilities = DomainModelUtils.SplitKeys(ary[11]);
                abilities.ForEach(y => {
                    CheckMandatoryRefKey(this.csvAbilities, "ability_keys", i, y, CsvFilePath.Abilities.StringValue());
                });
            }
        }

        /// <summary>
        /// コンボスキルcsvのチェック
        /// </summary>
        void ComboSkills()
        {
            csvPath = CsvFilePath.ComboSkills.StringValue();

            for (int i = 0; i < this.csvCombos.Length; ++i)
            {
                var info = new ComboSkillMaster(this.csvCombos[i]);

                // A combo skill must point at an existing attack and must fire it a nonzero number
                // of times.
                CheckMandatoryRefKey(csvAttacks, "attack_key", i, info.attack_key, CsvFilePath.Attacks.StringValue());
                CheckInt("attack_count", i, info.attack_count);                
            }
        }

        /// <summary>
        /// 敵攻撃csvのチェック
        /// </summary>
        void EnemyAttacks()
        {
            csvPath = CsvFilePath.EnemyAttacks.StringValue();

            for (int i = 0; i < this.csvEnemyAttacks.Length; ++i)
            {
                var info = new EnemyAttackMaster(this.csvEnemyAttacks[i]);
                
                // Every enemy attack must point at an existing attack row and have a nonzero turn.
                CheckMandatoryRefKey(csvAttacks, "attack_key", i, info.attack_key, CsvFilePath.Attacks.StringValue());
                CheckInt("turn", i, info.turn);
            }
        }
        /// <summary>
        /// 敵攻撃リストのチェック
        /// </summary>
        void EnemyAttacksList()
        {
            csvPath = CsvFilePath.EnemyAttacksList.StringValue();

            for (int i = 0; i < this.csvEnemyAttackList.Length; ++i)
            {
                // No model object is built here: the keys are split straight from raw cell 1, and
                // each one must exist in the enemy attack table.
                var data = DomainModelUtils.SplitKeys(this.csvEnemyAttackList[i][1]);
                data.ForEach(y => {
                    CheckMandatoryRefKey(this.csvEnemyAttacks,"enemy_attack_keys", i, y, CsvFilePath.EnemyAttacks.StringValue());
                });
              
            }
        }

        /// <summary>
        /// 敵csvのチェック
        /// </summary>
        void Enemies()
        {
            csvPath = CsvFilePath.EnemyCSV.StringValue();

            for (int i = 0; i < this.csvEnemies.Length; ++i)
            {
                var info = new EnemyInfo(this.csvEnemies[i]);

                // As with characters, the enemy key must exist in the character graphic table.
                // Each weak attribute string must parse as an AttributeType name.
                CheckMandatoryRefKey(csvCharacterGraphics, "key", i, info.key, CsvFilePath.CharacterGraphic.StringValue());
                info.weak_attribute_keys.ForEach(y => {
                    CheckEnum<AttributeType>("weak_attribute", i, y);
                });
                
                info.ability_keys.ForEach(y => {
                    CheckMandatoryRefKey(csvAbilities, "abilities_keys", i, y, CsvFilePath.Abilities.StringValue());
                });

               
            }
        }

        /// <summary>
        /// 職業csvのチェック
        /// </summary>
        void Jobs()
        {
            csvPath = CsvFilePath.Jobs.StringValue();

            for (int i = 0; i < this.csvJobs.Length; ++i)
            {
                var info = new JobInfo(this.csvJobs[i]);
                CheckMandatoryRefKey(this.csvRoles, "role_key", i, info.role_key, CsvFilePath.Roles.StringValue());
                // parent_job_key refers back into the jobs table itself. csvPath is passed as the
                // reference path because at this point it holds the jobs file.
                CheckOptRefKey(this.csvJobs, "parent_job_key", i, info.parent_job_key, csvPath);
                CheckOptRefKey(this.csvItems, "crystal_item_key", i, info.crystal_item_key, CsvFilePath.Item.StringValue());
                CheckOptRefKey(this.csvItems, "book_item_key", i, info.book_item_key, CsvFilePath.Item.StringValue());
                CheckFloat("critical_rate", i, info.critical_rate); 

            }
        }

        /// <summary>
        /// レアリティcsvのチェック
        /// </summary>
        void OfficialRarity()
        {
            csvPath = CsvFilePath.Rarity.StringValue();

            for (int i = 0; i < this.csvRarities.Length; ++i)
            {
          
                // No model object is used here: raw cell 4 is an optional item key, and raw cell 5
                // must parse as a RewardBoxColor.
                CheckOptRefKey(this.csvItems, "jewel_item_key", i, this.csvRarities[i][4], CsvFilePath.Item.StringValue());
                CheckEnum<RewardBoxColor>("treasure_box_color", i, this.csvRarities[i][5]);
             
            }
        }

        /// <summary>
        /// 役割csvのチェック
        /// </summary>
        void Role()
        {  
            csvPath = CsvFilePath.Roles.StringValue();

            for (int i = 0; i < this.csvRoles.Length; ++i)
            {
                // Raw cell 2 is an optional item key; blank cells pass.
                CheckOptRefKey(this.csvItems, "proof_item_key", i, this.csvRoles[i][2], CsvFilePath.Item.StringValue());
            }
        }

        /// <summary>
        /// 特技csvのチェック
        /// </summary>
        void SpecialSkill()
        {
            csvPath = CsvFilePath.SpecialSkill.StringValue();

            for (int i = 0; i < this.csvSpecialSkills.Length; ++i)
            {
                var info = new SpecialSkillInfo(this.csvSpecialSkills[i]);

                // wait_turn must be nonzero for every special skill.
                CheckInt("wait_turn", i, info.wait_turn);


                // Contact and shot attacks are checked only when the row has them. When present,
                // each must reference an attack row and have a nonzero attack count.
                if (info.HasSpecialSkillContact)
                {
                    CheckMandatoryRefKey(this.csvAttacks, "special_skill_contact_key", i,info.special_skill_contact_key, CsvFilePath.Attacks.StringValue());
                    CheckInt("attack_count_contact", i, info.attack_count_contact);
                }

                if (info.HasSpecialSkillShot)
                {
                    CheckMandatoryRefKey(this.csvAttacks, "special_skill_release_key", i, info.special_skill_release_key, CsvFilePath.Attacks.StringValue());
                    CheckInt("attack_count_release", i, info.attack_count_release);
                }


            }
        }

        /// <summary>
        /// ステージドロップcsvのチェック
        /// </summary>
        void StageDrop()
        {
            csvPath = CsvFilePath.StageDrop.StringValue();

            for (int i = 0; i < this.csvStageDrops.Length; ++i)
            {
                // Cell 1 is parsed through CastToFloat. For example, "abc" fails to parse, so
                // CastToFloat reports it and returns 0, and CheckFloat then reports a zero as
                // well, giving two messages for the one cell. A blank cell produces only the zero
                // message.
                CheckFloat("drop_probability", i, CastToFloat(this.csvStageDrops[i][1]));
                CheckMandatoryRefKey(this.csvDrops, "drop_key", i, this.csvStageDrops[i][2] , CsvFilePath.Drop.StringValue());           
            }
        }

        /// <summary>
        /// ステージ敵csvのチェック
        /// </summary>
        void StageEnemies()
        {

            // Stage enemy data is split across every csv file in the stage enemy directory. Each
            // file is loaded only here, and row indexes restart at 0 for each file.
            var fileNames = MonSumFileUtils.GetFilesName(App.Define.Resource.DirectoryPathFromRoot.StageEnemy.StringValue(), "csv", string.Empty);

            fileNames.ForEach(x =>
            {
                // The file name is appended directly to the StageEnemy path value, which serves
                // both as the message label and as the load path, so that value acts as the
                // directory prefix.
                csvPath = App.Define.Resource.CsvFilePath.StageEnemy.StringValue() + x;
                var data = CsvUtil.LoadCsvAsArray(App.Define.Resource.CsvFilePath.StageEnemy.StringValue() + x, true);

                for (int i = 0; i < data.Length; ++i)
                {
                    var info = new EnemyStageInfo(data[i]);

                    // Each stage enemy must name an existing enemy and an EnemyType name, and must
                    // have a nonzero level. Its attack list and drop keys may be blank.
                    CheckMandatoryRefKey(csvEnemies, "key", i, info.key, CsvFilePath.EnemyCSV.StringValue());
                    CheckEnum<EnemyType>("enemy_type", i, info.enemy_type_key);
                    CheckOptRefKey(csvEnemyAttackList, "enemy_attack_list_key", i, info.enemy_attack_list_key, CsvFilePath.EnemyAttacksList.StringValue());
                    CheckOptRefKey(csvStageDrops, "stage_drop_info_key", i, info.stage_drop_info_key, CsvFilePath.StageDrop.StringValue());                    
                    CheckInt("level", i, info.level);

                }
            });
        }

        /// <summary>
        /// ステージプレイヤーcsvのチェック
        /// </summary>
        void StagePlayers()
        {


            // Same scheme as the stage enemy pass: each player stage csv is listed, loaded and
            // labelled by itself.
            var fileNames = MonSumFileUtils.GetFilesName(App.Define.Resource.DirectoryPathFromRoot.StagePlayer.StringValue(), "csv", string.Empty);

            fileNames.ForEach(x =>
            {
                csvPath = App.Define.Resource.CsvFilePath.StagePlayer.StringValue() + x;
                var data = CsvUtil.LoadCsvAsArray(App.Define.Resource.CsvFilePath.StagePlayer.StringValue() + x, true);

                for (int i = 0; i < data.Length; ++i)
                {
                    var info = new PlayerStageInfo(data[i]);

                    // A stage player must refer to an existing character and have a nonzero level.
                    CheckMandatoryRefKey(csvCharacters, "key", i, info.key, CsvFilePath.CharacterCSV.StringValue());
                    CheckInt("level", i, info.level);
                }

            });


        }
                
        #endregion

        #region チェック用ヘルパー


        /// <summary>
        /// Only an exact zero is reported; negative values pass. row is the index into the loaded
        /// array.
        /// </summary>
        void CheckInt(string column, int row, int value, MessageStatus status = MessageStatus.ERROR)
        {
            if (value == 0)
            {
                Localize.ErrorMessage(csvPath, column, row,value.ToString(), "０の値ダメです", status);
            }
        }
        /// <summary>
        /// Exact comparison: 0.0001 passes, and -0.0 equals 0, so it is reported.
        /// </summary>
        void CheckFloat(string column, int row, float value, MessageStatus status = MessageStatus.ERROR)
        {
            if (value == 0)
            {
                Localize.ErrorMessage(csvPath, column, row, value.ToString(), "０の値ダメです", status);
            }
        }
        /// <summary>
        /// A null or empty value counts as "no reference" and passes. Any other value must resolve
        /// exactly as in the mandatory check.
        /// </summary>
        void CheckOptRefKey(string[][] csv, string column, int row, string value, string pathCsvRef ,MessageStatus status = MessageStatus.ERROR)
        {    

            if (string.IsNullOrEmpty(value))
            {
                return;
            }
            
            CheckMandatoryRefKey(csv, column, row, value, pathCsvRef, status);
        }
        void CheckMandatoryRefKey(string[][] csv, string column, int row, string value, string pathCsvRef, MessageStatus status = MessageStatus.ERROR)
        {
            // A linear scan over cell 0 of every row using exact, case-sensitive equality, so
            // "Key" does not match "key". An empty value in a mandatory check is reported unless
            // some row's first cell is also empty.
            var hasRef = csv.Any(x => x[0] == value);

            if (!hasRef)
            {
                Localize.ErrorReferenceMessage(csvPath, column, row, value, "キーはファイルで入ってない", pathCsvRef,status);
            }
        }

        void CheckSound(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            // The prefab names are listed again on every call. The key must equal a returned name
            // exactly, and a miss is reported without a file, row or status.
            string[] names = MonSumFileUtils.GetFilesName(App.Define.Resource.DirectoryPathFromRoot.SoundObjects.StringValue(), "prefab", string.Empty);

            if (!names.Any(x => x == value))
            {
                Localize.SimpleMessage(value,"フォルダ /Assets/Resources/Prefab/Sound/は音を入ってません");
            }



        }

        /// <summary>
        /// CheckEnum
        /// </summary>
        void CheckEnum<T>(string column, int row, string value, MessageStatus status = MessageStatus.ERROR)
        {
            try
            {
               // Enum.Parse here is case-sensitive and also accepts numeric text, so "3" passes
               // for any T even if no member has that value. Comma-separated member names are
               // accepted too. Null or empty text throws and is reported.
               Enum.Parse(typeof(T), value);
            }
            catch
            {
                // Every exception from the parse is treated as "not an enum", whatever its type.
                Localize.ErrorMessage(csvPath, column, row, value, "Enumではありません", status);
            } 
        }

        /// <summary>
        /// Severity passed through to Localize with each report; the helpers default to ERROR.
        /// </summary>
        public enum MessageStatus
        {
            OK, 
            WARNING, 
            ERROR, 

        }

        /// <summary>
        /// Parses with the invariant culture, so "1.5" reads as 1.5 whatever the machine locale.
        /// Null or empty input returns 0 without a message. Text that fails to parse is reported
        /// and also yields 0.
        /// </summary>
        public static float CastToFloat (string value)
        {
            var float_value = 0f;
           
            try
            {
                float_value = string.IsNullOrEmpty(value) ? 0f : float.Parse(value, CultureInfo.InvariantCulture);
            }
            catch
            {
                Localize.SimpleMessage(value, "floatではありません");
            }
            

            return float_value;
        }
        #endregion
    }
}
