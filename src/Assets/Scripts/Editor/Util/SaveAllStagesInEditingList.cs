/*
 * Walks every stage text file in the stage folder and passes each one to the stage controller's
 * LoadMap in turn, with a fixed player-physics name, logging one line per stage.
 */
using UnityEngine;
using App.Define.Resource;
using App.Util;

public class SaveAllStages : MonoBehaviour
{
    private const string ASSETS = "Assets";
    private const string EXT = ".txt";

    [SerializeField] private Tools.StageCreator.StageController stageController;
    
    private string pathApp;

    public void SaveAllMaps()
    {
        pathApp = Application.dataPath;
        var arrayFile = MonSumFileUtils.GetFilesName(ASSETS + StageToolPath.StageFolder.StringValue(), "txt", string.Empty);
        var playerPhysic = "player_stage_PLv10";
        for (var counter = 0; counter < arrayFile.Length; counter++)
        {
            // Blocks the calling thread for two seconds before each load, so N stages take at
            // least 2N seconds.
            System.Threading.Thread.Sleep(2000);
            stageController.LoadMap(pathApp + StageToolPath.StageFolder.StringValue()+ arrayFile[counter] + EXT, playerPhysic, arrayFile[counter], true);
            Debug.LogFormat("Stage {0} saved", arrayFile[counter]);
        }
    }
}
