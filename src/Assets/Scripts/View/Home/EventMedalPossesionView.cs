/*
 * Shows how many event medals the player holds. CreateInstance adds the prefab under the parent
 * and assigns MedalShopEventInfo, which sets the title, loads the icon asynchronously and writes
 * the amount. RefreshEventMedalShopInfo later hides the view or updates the amount from the stored
 * info.
 */
using App.Api.DomainModel;
using App.Define.Resource;
using UnityEngine;

namespace App.View.Home
{
  sealed class EventMedalPossesionView : MonoBehaviour
  {
    static readonly string PrefabPath = PrefabDirectoryPath.ViewHome.StringValue() + typeof(EventMedalPossesionView).Name;

    enum Controls
    {
      [StringValue("Title/Label")]              LabelEventMedalPossessionTitle,
      [StringValue("Container/Icon")]           IconEventMedalPossession,
      [StringValue("Container/Label")]          LabelEventMedalPossession
    }

    /// <summary>
    /// This backing field is kept so that RefreshEventMedalShopInfo can reread the amount later.
    /// </summary>
    MedalShopEventInfo _medalShopEventInfo;
    public MedalShopEventInfo MedalShopEventInfo
    {
      get { return _medalShopEventInfo; }
      set
      {
        _medalShopEventInfo = value;

        this.GetChildComponent<UILabel>(Controls.LabelEventMedalPossessionTitle).text = value.PossessionTitle;
        value.LoadIconTextureAsync((texture) => 
        {
          // Unity makes a destroyed component compare equal to null, so a late texture callback
          // skips a view that is already gone.
          if (this != null)
          {
            this.GetChildComponent<UITexture>(Controls.IconEventMedalPossession).mainTexture = texture;
          }
        });
        // The value is dereferenced here and above, so assigning null throws.
        this.GetChildComponent<UILabel>(Controls.LabelEventMedalPossession).text = value.TargetItemInfo.Amount.ToString();
      }
    }

    public static EventMedalPossesionView CreateInstance(GameObject parent, MedalShopEventInfo medalShopEventInfo)
    {
      var prefab = Resources.Load<GameObject>(PrefabPath);
      var content = NGUITools.AddChild(parent, prefab);
      content.name = typeof(EventMedalPossesionView).Name;
      var component = content.GetComponent<EventMedalPossesionView>();
      component.MedalShopEventInfo = medalShopEventInfo;
      return component;
    }

    public void RefreshEventMedalShopInfo()
    {
      // The view is hidden when there is no info or the event is not being published. activeSelf
      // then reads false, so the label update is skipped.
      gameObject.SetActive(MedalShopEventInfo != null && MedalShopEventInfo.InPublishing);
      if (gameObject.activeSelf)
      {
        this.GetChildComponent<UILabel>(Controls.LabelEventMedalPossession).text = MedalShopEventInfo.TargetItemInfo.Amount.ToString();
      }
    }
  }
}
