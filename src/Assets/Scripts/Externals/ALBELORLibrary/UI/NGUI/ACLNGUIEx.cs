/*
 * Extension methods for NGUI widgets, buttons, tables and grids. Click, press, drag and long-press
 * streams all come from an ObservableNGUITrigger obtained through the private Observable helpers.
 * The click chains add once-only or throttled, repeating behaviour tied to another component's
 * GameObject. The remaining helpers set widget depth, resize a table's height, pad a scroll view
 * with spacer rows, and tint sprites, textures and labels.
 */
using System;

using UnityEngine;
using UniRx;
using System.Linq;
using System.Collections.Generic;

public static class ACLNGUIEx {

    #region UIWidget

    /// <summary>
    /// delaySec is passed to the trigger unchanged.
    /// </summary>
    public static IObservable<int> OnClickAsObservable(this UIWidget widget, double delaySec = 0.05) {
        return widget.Observable().OnClickAsObservable(delaySec);
    }

    public static IObservable<int> OnClickAsObservableWithJustOnceCommonChain(this UIWidget widget, Component gameObjectComponent, double delaySec = 0.05) {
        return widget.Observable().OnClickAsObservableWithJustOnceCommonChain(gameObjectComponent, delaySec);
    }

    public static IObservable<int> OnClickAsObservableWithRepeatCommonChain(this UIWidget widget, Component gameObjectComponent, double delaySec = 0.05, double waitSec = 1.0) {
        return widget.Observable().OnClickAsObservableWithRepeatCommonChain(gameObjectComponent, delaySec, waitSec);
    }

    public static void ResetClickCount(this UIWidget widget) {
        widget.Observable().ResetClickCount();
    }

    #endregion

    #region UIButton

    public static IObservable<int> OnClickAsObservable(this UIButton button, double delaySec = 0.05) {
        return button.Observable().OnClickAsObservable(delaySec);
    }

    public static IObservable<int> OnClickAsObservableWithJustOnceCommonChain(this UIButton button, Component gameObjectComponent, double delaySec = 0.05) {
        return button.Observable().OnClickAsObservableWithJustOnceCommonChain(gameObjectComponent, delaySec);
    }

    public static IObservable<int> OnClickAsObservableWithRepeatCommonChain(this UIButton button, Component gameObjectComponent, double delaySec = 0.05, double waitSec = 1.0) {
        return button.Observable().OnClickAsObservableWithRepeatCommonChain(gameObjectComponent, delaySec, waitSec);
    }

    /// <summary>
    /// FirstOrDefault lets at most one click through and then completes. TakeUntilDisable also ends
    /// the stream when the given component's GameObject is disabled.
    /// </summary>
    private static IObservable<int> OnClickAsObservableWithJustOnceCommonChain(this ObservableNGUITrigger trigger, Component gameObjectComponent, double delaySec) {

        return trigger
            .OnClickAsObservable(delaySec)
            .FirstOrDefault()
            .TakeUntilDisable(gameObjectComponent.gameObject);
    }

    /// <summary>
    /// ThrottleFirst passes a click and then drops clicks for waitSec. With the default 1.0, clicks
    /// at 0.0, 0.4 and 1.2 s let 0.0 and 1.2 through. RepeatUntilDisable resubscribes after each
    /// completion until the GameObject is disabled.
    /// </summary>
    private static IObservable<int> OnClickAsObservableWithRepeatCommonChain(this ObservableNGUITrigger trigger, Component gameObjectComponent, double delaySec, double waitSec) {

        return trigger
            .OnClickAsObservable(delaySec)
            .ThrottleFirst(TimeSpan.FromSeconds(waitSec))
            .RepeatUntilDisable(gameObjectComponent.gameObject)
            .TakeUntilDisable(gameObjectComponent.gameObject);
    }

    public static void ResetClickCount(this UIButton button) {
        button.Observable().ResetClickCount();
    }

    public static IObservable<bool> OnPressAsObservable(this UIButton button) {
        return button.Observable().OnPressAsObservable();
    }

    #endregion

    #region UIWidget

    public static IObservable<Unit> OnLongPressAsObservable(this UIWidget widget, double intervalSec = 0.7) {
        return widget.Observable().OnLongPressAsObservable(intervalSec);
    }

    #endregion

    #region UIButton

    public static IObservable<Unit> OnLongPressAsObservable(this UIButton button, double intervalSec = 0.7) {
        return button.Observable().OnLongPressAsObservable(intervalSec);
    }

    /// <summary>
    /// Both arguments are frame counts, passed to the trigger unchanged.
    /// </summary>
    public static IObservable<Unit> OnContinuedLongPressAsObservable(this UIButton button, int repeatStartFrame = 30, int repeatIntervalFrame = 5) {
        return button.Observable().OnContinuedLongPressAsObservable(repeatStartFrame, repeatIntervalFrame);
    }

    #endregion

    #region UIWidget

    public static IObservable<Unit> OnDragOverAsObservable(this UIButton button) {
        return button.Observable().OnDragOverAsObservable();
    }

    public static IObservable<Vector2> OnDragAsObservable(this UIButton button) {
        return button.Observable().OnDragAsObservable();
    }


    public static IObservable<Unit> OnDragOutAsObservable(this UIButton button) {
        return button.Observable().OnDragOutAsObservable();
    }

    public static IObservable<bool> OnPressAndDragOverAsObservable(this UIButton button) {
        return button.Observable().OnPressAndDragOverAsObservable();
    }

    /// <summary>
    /// 子の親に対するWidgetのsort順を変更する
    /// </summary>
    /// <param name="m"></param>
    /// <param name="control"></param>
    /// <param name="depth"></param>
    public static void SetChildWidgetDepth(this MonoBehaviour m, Enum control, int depth) {
        // The enum value is turned into a child path with StringValue and handled by the string
        // overload.
        SetChildWidgetDepth(m, control.StringValue(), depth);
    }

    public static void SetChildWidgetDepth(this MonoBehaviour m, string path, int depth) {
        // The child is looked up by path each call; depth sets NGUI draw order among widgets.
        m.GetChildComponent<UIWidget>(path).depth = depth;
    }

    #endregion

    #region stand by

    /// <summary>
    /// 自身のWidgetのsort順を変更する
    /// </summary>
    /// <param name="m"></param>
    /// <param name="depth"></param>
    public static void SetWidgetDepth(this MonoBehaviour m, int depth) {
        m.GetComponent<UIWidget>().depth = depth;
    }

    #endregion

    #region UITable

    /// <summary>
    /// UITableがデータ件数に応じてwidgetの高さが自動調節されない問題(UITableのMAXに達してしまいscrollViewが機能しない)を独自やり方で自動調節する。
    /// それだけではなくLottoneのUITableには高さ制約が必ずつくので、uiTable.columnに指定するため,複数行になっても子ウィジットの高さを処理している
    /// </summary>
    /// <param name="uiTable">uiTable.</param>
    /// <param name="minHeight">adjustHeightで調整する要素の最少高さ デフォルトはscrollViewの高さ</param>
    /// <param name="elementHeight">UITable配下で調節高さの対象となるエレメントの高さ。デフォルトは一番目の要素の高さを採用する</param>
    public static void ResizeHeight(this UITable uiTable, int minHeight = -1, int elementHeight = -1) {

        // Sets the table's own widget height to cover its rows, or to minHeight when that is
        // larger.
        UIWidget uiTableWidget = uiTable.GetComponent<UIWidget>();

        List<Transform> childlen = uiTable.GetChildList();

        // Rounds up children divided by columns: 7 children in 3 columns gives 3.
        var columnNum = (int)Math.Ceiling((float)childlen.Count / (float)uiTable.columns);

        int paddingHeight = (int)Math.Ceiling(uiTable.padding.y);

        // A negative minHeight is replaced by the parent UIPanel's view height minus clip softness
        // on both edges. Without a parent panel it stays negative.
        if (0 > minHeight) {
            UIPanel parentPanel = uiTable.transform.parent.GetComponent<UIPanel>();
            if (parentPanel != null) {
                Vector2 viewSize = parentPanel.GetViewSize();
                minHeight = Mathf.FloorToInt(viewSize.y - parentPanel.clipSoftness.y * 2);
            }
        }

        // Handled before any child height is read, because there is no first child to measure.
        if (childlen.IsEmpty()) {
            uiTableWidget.height = minHeight;
            return;
        }

        // Only -1 triggers measuring the first child, using its height times its local Y scale,
        // rounded up.
        var childHeight = elementHeight;
        if (elementHeight == -1) {
            UIWidget childWidget = childlen.First().GetComponent<UIWidget>();
            childHeight = (int)Math.Ceiling(childWidget.height * childWidget.transform.localScale.y);
        }

        // With childHeight 100, 3 rows and padding 5: 100*3 + 5*2*3 = 330.
        var maxChildHeight = childHeight * columnNum + paddingHeight * 2 * columnNum;

        uiTableWidget.height = Math.Max(maxChildHeight, minHeight);
    }

    /// <summary>
    /// ScrollViewの高さをアイテム高さから動的に変更する
    /// </summary>
    public static void FixScrollViewHeight(this UIGrid uiGrid, UIScrollView scrollView = null, string spacerName = "SpaceRow") {

        //根本的にスペースを検知しなくてはならない
        uiGrid.GetChildList()
              .Where(x => x.gameObject.name == spacerName)
              .ForEach(x =>
              {
                  // Spacer rows from an earlier call are removed first. In play mode Destroy is
                  // deferred, so the spacer is detached from the grid to keep it out of the child
                  // list read below. Outside play mode DestroyImmediate removes it at once.
                  if (Application.isPlaying) {
                      x.parent = null;
                      UnityEngine.Object.Destroy(x.gameObject);
                  } else {
                      UnityEngine.Object.DestroyImmediate(x.gameObject);
                  }
              });

        // With no scroll view given, the grid's parent is expected to carry one.
        scrollView = scrollView ?? uiGrid.transform.parent.gameObject.GetComponent<UIScrollView>();

        // Only active children count toward the content height.
        var childrenCnt = uiGrid.GetChildList().Where(x => x.gameObject.activeSelf).Count();
        var viewHeight = (int)Mathf.FloorToInt(scrollView.GetComponent<UIPanel>().GetViewSize().y);
        var contentHeight = uiGrid.cellHeight * childrenCnt;

        // Spacers are added only when the view is taller than the content and the grid has at
        // least one child.
        if (viewHeight > contentHeight && 0 < childrenCnt) {
            var remainHeight = viewHeight - contentHeight;

            // One spacer per cellHeight of leftover space: a remainder of 240 with cellHeight 120
            // adds 2 spacers.
            Enumerable.Range(1, Mathf.CeilToInt(remainHeight / uiGrid.cellHeight)).ForEach(_ =>
            {
                // The spacer is named spacerName so the removal at the start of the next call
                // finds it.
                var obj = NGUITools.AddChild(uiGrid.gameObject, new GameObject());
                obj.gameObject.name = spacerName;
                var objWidget = obj.AddComponent<UIWidget>();
                objWidget.height = uiGrid.GetChildList().First().GetComponent<UIWidget>().height;
            });
        }
    }

    #endregion

    #region other

    /// <summary>
    /// Gray tints the object; white resets the tint.
    /// </summary>
    public static void SetGrayOut(this GameObject go, bool grayOut) {
        go.SetColorTint(grayOut ? UnityEngine.Color.gray : UnityEngine.Color.white);
    }

    public static void SetGrayOut(this MonoBehaviour behavior, bool grayOut) {
        behavior.gameObject.SetGrayOut(grayOut);
    }

    /// <summary>
    /// Uses GetComponentsInChildren without includeInactive, so only active sprites, textures and
    /// labels under go are tinted. Labels are skipped when withLabel is false.
    /// </summary>
    public static void SetColorTint(this GameObject go, UnityEngine.Color color, bool withLabel = true) {
        go.GetComponentsInChildren<UISprite>().ForEach(x =>
        {
            x.color = color;
        });

        go.GetComponentsInChildren<UITexture>().ForEach(x =>
        {
            x.color = color;
        });

        if (withLabel) {
            go.GetComponentsInChildren<UILabel>().ForEach(x =>
            {
                x.color = color;
            });
        }
    }

    /// <summary>
    /// This overload always tints labels too, since withLabel keeps its default.
    /// </summary>
    public static void SetColorTint(this MonoBehaviour behavior, UnityEngine.Color color) {
        behavior.gameObject.SetColorTint(color);
    }

    public static void ClearAnchors(this UIWidget w) {
        // Each side gets a fresh AnchorPoint before ResetAnchors is called.
        w.rightAnchor = new UIRect.AnchorPoint();
        w.leftAnchor = new UIRect.AnchorPoint();
        w.topAnchor = new UIRect.AnchorPoint();
        w.bottomAnchor = new UIRect.AnchorPoint();
        w.ResetAnchors();
    }
    #endregion

    #region private

    /// <summary>
    /// Every observable method above routes through these helpers, so each widget or button is
    /// served by its ObservableNGUITrigger.
    /// </summary>
    static ObservableNGUITrigger Observable(this UIWidget widget) {
        return widget.GetOrAddComponent<ObservableNGUITrigger>();
    }

    static ObservableNGUITrigger Observable(this UIButton button) {
        return button.GetOrAddComponent<ObservableNGUITrigger>();
    }

    #endregion

}
