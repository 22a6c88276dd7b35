/*
 * Builds the popup that lists received gifts or mission rewards. CreateInstance instantiates a
 * fresh prefab on each call, with no cache and no parent. The caller then assigns GiftshipInfos to
 * add one GiftshipItemRowView per gift under the table, sets ExistsCannotRecieveChara to toggle a
 * warning, and sets GiftshipType to choose which localization keys the message and notice use.
 */
using System;
using App.Define.Resource;
using App.Localize;
using UnityEngine;

namespace App.View.Giftship
{
  public sealed class GiftshipReceivePopupView : MonoBehaviour
  {
    static readonly string PrefabPath = PrefabDirectoryPath.ViewGiftship.StringValue() + typeof(GiftshipReceivePopupView).Name;

    /// <summary>
    /// Picks which pair of localization keys the GiftshipType setter assigns.
    /// </summary>
    public enum GiftshipTypes
    {
      Gift,
      MissionReward
    }

    enum Controls
    {
      [StringValue("Message")]              Message,
      [StringValue("Container")]            Container,
      [StringValue("Container/Scroll/Table")]      Table,
      [StringValue("WarningCharacterNum")]  WarningCharacterNum,
      [StringValue("NoticeCanReceive")]     NoticeCanReceive,
    }


    internal Api.DomainModel.GiftshipInfo[] GiftshipInfos
    {
      set
      {
        var grid = this.FindChildGO(Controls.Table);

        // Rows are appended to whatever the table already holds. Each row is named by its index
        // ("0", "1", ...), so the names follow the array order.
        value.ForEachWithIndex((x, i) =>
        {
          var itemRow = GiftshipItemRowView.CreateInstance(grid);
          itemRow.GiftshipInfo = x;
          itemRow.name = i.ToString();
        });

        // Repositioning runs once after every row has been added, so the table lays them out
        // together.
        grid.GetComponent<UITable>().Reposition();
      }
    }

    internal bool ExistsCannotRecieveChara
    {
      // True shows the warning object and false hides it.
      set { this.FindChildGO(Controls.WarningCharacterNum).SetActive(value); }
    }

    internal GiftshipTypes GiftshipType
    {
      set
      {
        var message = this.GetChildComponent<UILocalize>(Controls.Message);
        var noticeCanReceive = this.GetChildComponent<UILocalize>(Controls.NoticeCanReceive);

        switch (value)
        {
          case GiftshipTypes.Gift:
          {
            message.key = LocalizationKey.giftship_recieve_popup_message.ToString();
            noticeCanReceive.key = LocalizationKey.giftship_notice_can_receive_num.ToString();
            break;
          }
          case GiftshipTypes.MissionReward:
          {
            message.key = LocalizationKey.mission_recieve_popup_message.ToString();
            noticeCanReceive.key = LocalizationKey.mission_notice_can_receive_num.ToString();
            break;
          }
          default:
            // Any value other than the two defined members throws.
            throw new ArgumentOutOfRangeException();
        }
      }
    }

    internal static GiftshipReceivePopupView CreateInstance()
    {
      // Instantiate is called without a parent, so the popup is created at the scene root.
      var prefab = Resources.Load<GameObject>(PrefabPath);
      var obj = UnityEngine.Object.Instantiate(prefab);
      obj.name = typeof(GiftshipReceivePopupView).Name;
      return obj.GetComponent<GiftshipReceivePopupView>();
    }
  }
}
