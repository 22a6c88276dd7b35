/*
 * InitData finds a SlingMaskController among the children, inactive ones included, and
 * ShowSlingMask forwards calls to it, so InitData must run first.
 */
using App.Common;
using App.Scene.Battle.UI;
using UnityEngine;

public class BattleBackUIController : MonoBehaviour
{
    private SlingMaskController slingMaskController;

    public void InitData()
    {
        slingMaskController = GetComponentInChildren<SlingMaskController>(true);
    }

    public void ShowSlingMask(bool value)
    {
        slingMaskController.ShowSlingMaskView(true, value);
    }
}
