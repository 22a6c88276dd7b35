/*
 * Validates stage data against CSV tables by looking up values in their first column and printing
 * an error for each value that is not found.
 */
using System.IO;
using UnityEngine;
using System.Linq;
using App.Define.Resource;
using App.Util;
using App.Define.Battle;

namespace Tools.StageCreator
{
    public class StageCheckData : MonoBehaviour
    {
        public static bool CheckValue(string pathCsv, string value)
        {
            string[][] data = CsvUtil.LoadCsvAsArray(pathCsv, true);
            bool hasValue = data.Any(x => x[0] == value);
            if (!hasValue)
            {
                string message = string.Format("File: {0} has no value: ", pathCsv);
                StageToolMessage.PrintMessage(StageToolMessage.MessageStatus.ERROR, message, value, string.Empty);
            }
            return hasValue;
        }

        public static bool CheckEnemyData(string[][] enemyData)
        {
            bool status;
            bool result = true;

            // Every row is checked without stopping early, so each missing attack is reported; the
            // attack CSV is reloaded for each row, and each row needs at least six columns.
            enemyData.ForEach(x =>
            {
                status = StageCheckData.CheckValue(CsvFilePath.EnemyAttacksList.StringValue(), x[5]);

                if (!status)
                {
                    result = status;
                }
            });

            return result;
        }
    }
}
