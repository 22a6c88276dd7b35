/*
 * Shows one gift as a small icon. The prefab is loaded from Resources once and kept in a static
 * field, and CreateInstance adds a copy of it under the given parent. Assigning GiftshipInfo then
 * fills the texture and an "×amount" label, and for acard gifts it also fills a role frame sprite.
 */
using App.Api.DomainModel;
using App.Define.Resource;
using UnityEngine;

namespace App.View.Giftship
{
  sealed class GiftshipIconView : MonoBehaviour
  {
    static readonly string PrefabPath = PrefabDirectoryPath.ViewGiftship.StringValue() + typeof(GiftshipIconView).Name;

    enum Controls
    {
      [StringValue("Texture")]      Texture,
      [StringValue("RoleSprite")]   RoleSprite,
      [StringValue("Label")]        Label
    }

    static GameObject _prefab = null;

    internal GiftshipInfo GiftshipInfo
    {
      set
      {
        // The texture arrives through a callback, so it can be set after this setter has returned.
        value.LoadTexture((texture) => { this.GetChildComponent<UITexture>(Controls.Texture).mainTexture = texture; });
        this.GetChildComponent<UILabel>(Controls.Label).text = "×" + value.amount;

        // Only acard gifts touch the role sprite; for other types it stays as the prefab left it.
        if (value.GiftObjectType == Api.EnumModel.GiftObjectType.acard)
        {
          // The cast expects Content to hold a CharacterInfo whenever the type is acard.
          var charaInfo = (Api.DomainModel.CharacterInfo)value.Content;

          var roleSprite = this.GetChildComponent<UISprite>(Controls.RoleSprite);
          roleSprite.spriteName = charaInfo.RoleFrameSpriteName;
          roleSprite.gameObject.SetActive(true);
        }
      }
    }

    static GameObject Prefab
    {
      get
      {
        // The load only runs while the cached prefab is null, so later instances reuse the first
        // load.
        if (_prefab == null)
        {
          _prefab = Resources.Load<GameObject>(PrefabPath);
        }

        return _prefab;
      }
    }

    internal static GiftshipIconView CreateInstance(GameObject parent)
    {
      var content = NGUITools.AddChild(parent, Prefab);
      var component = content.GetComponent<GiftshipIconView>();
      return component;
    }
  }
}
