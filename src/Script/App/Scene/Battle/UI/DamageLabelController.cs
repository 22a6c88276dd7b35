using System.Collections.Generic;
using UnityEngine;
using App.Define.Battle;
using App.Util;
using System.Linq;

/// <summary>
/// Manages damage labels that indicate the damage an battle unit suffer in the battle scene.
/// </summary>
public class DamageLabelController : MonoBehaviour
{
    // Animator that plays the label animations.
    private Animator animator;
    // Grid used in order to adjust values to be displayed.
    private UIGrid damageGrid;
    // Ui sprite that contains the color and size for the texts on the battle damage screen.
    private GameObject damageSprite;
    // damage currently displayed.
    private int damagePoint;
    // target damage value.
    private int damageValue;
    // number type.default or critical.
    private string spriteName = "nomal_";
    // color applied to the number sprites.
    private Color spriteColor = Color.white;
    // number item in grid.
    private List<UISprite> spriteList = new List<UISprite>();

    #region Unity

    void Awake()
    {
        // init animator in UI.
        damagePoint = 0;
        damageValue = 0;
        animator = this.GetComponent<Animator>();
        damageGrid = this.GetComponentInChildren<UIGrid>();
        // The first grid child serves as the digit template, and every extra digit is a clone of
        // it.
        damageSprite = damageGrid.GetChild(0).gameObject;
        spriteList.Add(damageSprite.GetComponent<UISprite>());
    }

    void Update()
    {
        // Counts up every other frame. From 0 toward 100 the first step adds 1 to 49, and each
        // later step adds at most half of what remains.
        if (UnityEngine.Time.frameCount % 2 == 0)
        {
            if (damagePoint < damageValue)
            {
                damagePoint += UnityEngine.Random.Range(1, (damageValue - damagePoint) / 2);
                // A step can overshoot, so the target itself is drawn once it is reached.
                if (damagePoint >= damageValue)
                {
                    SetGrid(damageValue);
                }
                else
                {
                    SetGrid(damagePoint);
                }
            }
        }
    }
    #endregion Unity

    /// <summary>
    /// Update the values to be displayed on the damage text during the battle damage display.
    /// </summary>
    /// <param name="value">Value to be set.</param>
    /// <param name="damageColor">Damage type.</param>
    /// <param name="isSpecialDamage">Critical Flag.</param>
    /// <param name="isInit">Init Flag</param>
    public void UpdateData(int value, DamageColor damageColor, bool isSpecialDamage = false, bool isInit = false)
    {
        // 色を設定.
        SetColor(damageColor);
        // ダメージの演出方法をセット
        if (isInit)
        {
            animator.Play("damage_text_show");
        }
        else if (isSpecialDamage)
        {
            animator.Play("damage_text_up");
            spriteName = "critical_";
        }
        // Only the target is stored; Update animates the shown number toward it.
        damageValue = value;
    }
    /// <summary>
    /// Change the number color by damage color.
    /// </summary>
    /// <param name="damageColor">Damage color.</param>
    private void SetColor(DamageColor damageColor)
    {
        switch(damageColor)
        {
            case DamageColor.Normal:
                spriteColor = Color.white;
                break;
            case DamageColor.Healing:
                spriteColor = Color.green;
                break;
            case DamageColor.Block:
            case DamageColor.OverKill:
                spriteColor = ColorUtil.HexToColor("ff4f43");
                break;
            case DamageColor.Poison:
                spriteColor = new Color(116.0f / 255.0f, 4.0f / 255.0f, 128.0f / 255.0f);
                break;
            default:
                spriteColor = Color.white;
                break;
        }
    }

    /// <summary>
    /// Set destroy animations independently.
    /// </summary>
    public void PlayDestroyAnimation()
    {
        animator.Play("damage_text_hide");
    }
    // Animation Destroy
    private void Hide()
    {
        UnityEngine.GameObject.Destroy(gameObject);
    }
    /// <summary>
    /// 指定した数値のグリッド表示切替え。
    /// </summary> 
    private void SetGrid(int value)
    {
        // 入力値を分割
        var values = value.ToString().ToCharArray();

        // Index 0 is always enabled, because ToString yields at least one character. Clones made
        // from it below therefore start enabled.
        spriteList.ForEachWithIndex((x, i) => x.enabled = i < values.Length);

        while (values.Length > spriteList.Count)
        {
            // New number ui
            GameObject damageSpriteNew = NGUITools.AddChild(damageGrid.gameObject, damageSprite);
            spriteList.Add(damageSpriteNew.GetComponent<UISprite>());

        }

        this.damageGrid.Reposition();

        for (int x = 0; x < values.Length; x++)
        {
            // Each character picks its own sprite, e.g. 305 with "nomal_" gives nomal_3, nomal_0
            // and nomal_5.
            spriteList[x].spriteName = spriteName + values[x].ToString();

            spriteList[x].color = spriteColor;
        }
    }
}
