/*
 * Shows one gift as a row in a list. The prefab is loaded from Resources once and cached, and
 * CreateInstance adds a copy under the parent and renames it after the class. Assigning
 * GiftshipInfo sets the icon texture and the NameWithAmount text, and for acard gifts it shows the
 * character's role frame sprite.
 */
using App.Api.DomainModel;
using App.Define.Resource;
using UnityEngine;

namespace App.View.Giftship
{
  sealed class GiftshipItemRowView : MonoBehaviour
  {
    static readonly string PrefabPath = PrefabDirectoryPath.ViewGiftship.StringValue() + typeof(GiftshipItemRowView).Name;

    enum Controls
    {
      [StringValue("Icon")]             Icon,
      [StringValue("RoleIcon")]         RoleIcon,
      [StringValue("Description")]      Description
    }

    static GameObject _prefab = null;

    static GameObject Prefab
    {
      get
      {
        if (_prefab == null)
        {
          _prefab = Resources.Load<GameObject>(PrefabPath);
        }

        return _prefab;
      }
    }

    internal GiftshipInfo GiftshipInfo
    {
      set
      {
        // The icon is filled from a callback, so it may appear later than the description text.
        value.LoadTexture((texture) => { this.GetChildComponent<UITexture>(Controls.Icon).mainTexture = texture; });
        this.GetChildComponent<UILabel>(Controls.Description).text = value.NameWithAmount;

        // The role icon is only activated for acard gifts and is not touched for other types.
        if (value.GiftObjectType == Api.EnumModel.GiftObjectType.acard)
        {
          var charaInfo = (Api.DomainModel.CharacterInfo)value.Content;

          var roleSprite = this.GetChildComponent<UISprite>(Controls.RoleIcon);
          roleSprite.spriteName = charaInfo.RoleFrameSpriteName;
          roleSprite.gameObject.SetActive(true);
        }
      }
    }

    internal static GiftshipItemRowView CreateInstance(GameObject parent)
    {
      var content = NGUITools.AddChild(parent, Prefab);
      // The name set here is overwritten by GiftshipReceivePopupView, which renames each row to
      // its index.
      content.name = typeof(GiftshipItemRowView).Name;

      var component = content.GetComponent<GiftshipItemRowView>();
      return component;
    }
  }
}
