/*
 * Extension methods for Unity materials, delayed actions, hierarchy lookup and components.
 * Hierarchy helpers are layered: GameObject and MonoBehaviour overloads forward to their
 * transform, and each Enum overload converts the value with StringValue and calls its string
 * overload, so one path lookup underlies FindChild, FindChildGO, GetChildComponent and
 * GetOrAddChildComponent. GetChilds builds the child list that DestroyAllChildren walks, and the
 * tint helpers read and write one shader color property, with the alpha pair built on the color
 * pair.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;

/// <summary>
/// Unityクラス拡張メソッド
/// </summary>
public static class ALBELORUnityEx
{
    /// <summary>
    /// Tintのカラーを取得
    /// </summary>
    public static Color GetTintColor(this Material m)
    {
        // The material's shader must expose a _TintColor property for these tint helpers to have
        // any effect.
        return m.GetColor("_TintColor");
    }

    /// <summary>
    /// Tintのカラーを設定
    /// </summary>
    public static void SetTintColor(this Material m, Color color)
    {
        m.SetColor("_TintColor", color);
    }

    /// <summary>
    /// Tintのアルファを取得
    /// </summary>
    public static float GetTintAlpha(this Material m)
    {
        return m.GetTintColor().a;
    }

    /// <summary>
    /// Tintのアルファを設定
    /// </summary>
    public static void SetTintAlpha(this Material m, float alpha)
    {
        // Color is a struct, so alpha is changed on a local copy and the whole color is written
        // back to the material.
        var tintColor = m.GetTintColor();
        tintColor.a = alpha;
        m.SetTintColor(tintColor);
    }

    /// <summary>
    /// 指定秒数後にActionを実行
    /// </summary>
    public static void RunAfterDelay(this MonoBehaviour m, Action action, float delaySec)
    {
        // The coroutine runs on m, so if m is destroyed or its GameObject deactivated before the
        // delay ends, the action never runs.
        m.StartCoroutine(CreateDelayAction(action, delaySec));
    }

    private static IEnumerator CreateDelayAction(Action action, float sec)
    {
        // WaitForSeconds uses scaled time, so Time.timeScale stretches or pauses the delay.
        yield return new WaitForSeconds(sec);
        action();
    }

    /// <summary>
    /// GameObjectの子供を名前で取得(Child/ChildのようにSlahesを使って階層を指定できる)
    /// </summary>
    public static GameObject GetChildGameObject(this GameObject m, string name)
    {
        // Transform.FindChild accepts slash-separated paths; when nothing matches, the null
        // Transform makes the gameObject access throw.
        return m.transform.FindChild(name).gameObject;
    }

    /// <summary>
    /// 子供を含めてレイヤーを指定する
    /// </summary>
    public static void SetLayerRecursive(this GameObject go, int layer)
    {
        // The parent is set first, then each child recursively, so the whole subtree ends on the
        // same layer.
        go.layer = layer;
        foreach (Transform child in go.transform)
        {
            child.gameObject.SetLayerRecursive(layer);
        }
    }

    /// <summary>
    /// GameObjectの子供を全部削除
    /// </summary>
    public static void DestroyAllChildren(this GameObject go)
    {
        // GetChilds returns a list built up front, so destroying entries does not disturb
        // iteration; Destroy takes effect at the end of the frame, so the children still exist
        // until then, and their descendants go with them.
        go.GetChilds().ForEach(x => GameObject.Destroy(x));
    }

    /// <summary>
    /// 一旦非アクティブにしてアクティブにし直すことで、自身のStart()/Awake()を再度読み込む
    /// </summary>
    public static void RefreshSelf(this GameObject go)
    {
        // Deactivating then reactivating runs OnDisable and then OnEnable on the object's enabled
        // components; with an inactive parent the object stays inactive in the hierarchy.
        go.SetActive(false);
        go.SetActive(true);
    }

    /// <summary>
    /// Componentがなければ追加してから返す
    /// </summary>
    public static T GetOrAddComponent<T>(this Component component) where T : Component
    {
        T t = component.GetComponent<T>();
        // Unity's overloaded null check also treats a destroyed component as missing, so a new one
        // is added in that case too.
        if (t == null)
        {
            t = component.gameObject.AddComponent<T>();
        }
        return t;
    }

    /// <summary>
    /// Componentがなければ追加してから返す
    /// </summary>
    public static T GetOrAddComponent<T>(this GameObject go) where T : Component
    {
        T t = go.GetComponent<T>();
        if (t == null)
        {
            t = go.gameObject.AddComponent<T>();
        }
        return t;
    }

    /// <summary>
    /// 子のTransformを再帰的に検索してTransformを返す
    /// </summary>
    public static Transform GetChildTransformRecursive(this GameObject go, string name, bool perfectMatch = true)
    {
        // Forwards to the Transform overload, so the GameObject itself is also tested as a match.
        return go.transform.GetChildTransformRecursive(name, perfectMatch);
    }

    /// <summary>
    /// 子のTransformを再帰的に検索してTransformを返す（見つからなければ直下の子を Find で探す）
    /// </summary>
    public static Transform GetChildTransformRecursive(this Transform transform, string name, bool perfectMatch = true)
    {
        // The recursive name search runs first; with perfectMatch the Find fallback can resolve a
        // slash path such as Child/Grandchild, which no single transform name equals. With partial
        // matching there is no fallback, so null means nothing matched.
        return SearchChildTransform(transform, name, perfectMatch) ?? (perfectMatch ? transform.Find(name) : null);
    }

    static Transform SearchChildTransform(Transform transform, string name, bool perfectMatch)
    {
        // The starting transform is tested too, so a root whose own name matches is returned
        // instead of any child.
        if (perfectMatch && transform.name == name)
        {
            return transform;
        }
        // Partial matching uses case-sensitive string.Contains, so "Btn" matches "BtnOk" but not
        // "btnOk".
        if (!perfectMatch && transform.name.Contains(name))
        {
            return transform;
        }
        Transform tr = null;
        // Depth-first in child order: the loop stops as soon as a subtree returns a match, so the
        // first match found wins.
        for (int i = 0; tr == null && i < transform.childCount; ++i)
        {
            tr = SearchChildTransform(transform.GetChild(i), name, perfectMatch);
        }
        return tr;
    }

    /// <summary>
    /// 指定したTransformの子供のGameObjectを返却する.
    /// </summary>
    /// <returns>指定したTransformの子供のGameObject.</returns>
    /// <param name="transform">指定するTransform.</param>
    /// <param name="isRecursive">指定したTransformの子供のGameObject配下に子供が居る場合、再帰的にすべて取得するならばtrue.</param>
    public static System.Collections.Generic.IEnumerable<GameObject> GetChilds(this Transform transform, bool isRecursive = false)
    {
        var ret = new System.Collections.Generic.List<GameObject>();
        // When recursive, each child is added before its own descendants: for children B (holding
        // C) and D the result is B, C, D, and without recursion just B, D.
        System.Linq.Enumerable.Range(0, transform.childCount).ForEach(x =>
        {
            var go = transform.GetChild(x).gameObject;
            ret.Add(go);
            if (isRecursive)
            {
                ret.AddRange(go.GetChilds(true));
            }
        });
        return ret;
    }

    /// <summary>
    /// 指定したGameObjectの子供のGameObjectを返却する.
    /// </summary>
    /// <returns>指定したGameObjectの子供のGameObject.</returns>
    /// <param name="go">指定するGameObject.</param>
    /// <param name="isRecursive">指定したGameObject配下に子供が居る場合、再帰的にすべて取得するならばtrue.</param>
    public static System.Collections.Generic.IEnumerable<GameObject> GetChilds(this GameObject go, bool isRecursive = false)
    {
        return go.transform.GetChilds(isRecursive);
    }

    /// <summary>
    /// 指定したMonoBehaviourの子供のGameObjectを返却する.
    /// </summary>
    /// <returns>指定したMonoBehaviourの子供のGameObject.</returns>
    /// <param name="behavior">指定するMonoBehaviour.</param>
    /// <param name="isRecursive">指定したMonoBehaviour配下に子供が居る場合、再帰的にすべて取得するならばtrue.</param>
    public static System.Collections.Generic.IEnumerable<GameObject> GetChilds(this MonoBehaviour behavior, bool isRecursive = false)
    {
        return behavior.transform.GetChilds(isRecursive);
    }

    #region Transform FindChild 拡張メソッド

    /// <summary>
    /// Transformのパスからヒエラルキーから子を検索する
    /// </summary>
    public static Transform FindChild(this MonoBehaviour m, string path)
    {
        return m.transform.FindChild(path);
    }

    /// <summary>
    /// Transformのパスからヒエラルキーから子を検索する
    /// </summary>
    public static Transform FindChild(this MonoBehaviour m, Enum control)
    {
        return m.FindChild(control.StringValue());
    }

    /// <summary>
    /// Transformのパスからヒエラルキーから子を検索する
    /// </summary>
    public static GameObject FindChildGO(this MonoBehaviour m, string path)
    {
        Transform t = m.FindChild(path);
        return t != null ? t.gameObject : null;
    }

    /// <summary>
    /// Transformのパスからヒエラルキーから子を検索する
    /// </summary>
    public static GameObject FindChildGO(this MonoBehaviour m, Enum control)
    {
        Transform t = m.FindChild(control.StringValue());
        return t != null ? t.gameObject : null;
    }

    /// <summary>
    /// パスに沿った子オブジェクトのコンポーネントを取得
    /// </summary>
    public static T GetChildComponent<T>(this MonoBehaviour m, string path)
    {
        Transform t = m.FindChild(path);
        // T has no Component constraint, so an interface type can be requested; a missing path
        // returns default(T) rather than throwing.
        return t == null ? default(T) : t.GetComponent<T>();
    }

    /// <summary>
    /// パスに沿った子オブジェクトのコンポーネントを取得
    /// </summary>
    public static T GetChildComponent<T>(this MonoBehaviour m, Enum control)
    {
        Transform t = m.FindChild(control.StringValue());
        return t == null ? default(T) : t.GetComponent<T>();
    }

    /// <summary>
    /// 子供オブジェクトからコンポーネントを取る、もしなかったら追加してから返却
    /// </summary>
    public static T GetOrAddChildComponent<T>(this MonoBehaviour m, string path) where T : Component
    {
        // There is no null check: the path must exist, because a missing child leaves go null and
        // the GetComponent call on it throws.
        GameObject go = m.FindChildGO(path);
        T t = go.GetComponent<T>();
        if (t == null)
        {
            t = go.AddComponent<T>();
        }
        return t;
    }

    /// <summary>
    /// 子供オブジェクトからコンポーネントを取る、もしなかったら追加してから返却
    /// </summary>
    public static T GetOrAddChildComponent<T>(this MonoBehaviour m, Enum control) where T : Component
    {
        return m.GetOrAddChildComponent<T>(control.StringValue());
    }

    /// <summary>
    /// Transformのパスからヒエラルキーから子を検索する
    /// </summary>
    public static Transform FindChild(this GameObject m, string path)
    {
        return m.transform.FindChild(path);
    }

    /// <summary>
    /// Transformのパスからヒエラルキーから子を検索する
    /// </summary>
    public static Transform FindChild(this GameObject m, Enum control)
    {
        return m.FindChild(control.StringValue());
    }

    /// <summary>
    /// Transformのパスからヒエラルキーから子を検索する
    /// </summary>
    public static GameObject FindChildGO(this GameObject m, string path)
    {
        Transform t = m.FindChild(path);
        return t != null ? t.gameObject : null;
    }

    /// <summary>
    /// Transformのパスからヒエラルキーから子を検索する
    /// </summary>
    public static GameObject FindChildGO(this GameObject m, Enum control)
    {
        Transform t = m.FindChild(control.StringValue());
        return t != null ? t.gameObject : null;
    }

    /// <summary>
    /// パスに沿った子オブジェクトのコンポーネントを取得
    /// </summary>
    public static T GetChildComponent<T>(this GameObject m, string path)
    {
        Transform t = m.FindChild(path);
        return t == null ? default(T) : t.GetComponent<T>();
    }

    /// <summary>
    /// パスに沿った子オブジェクトのコンポーネントを取得
    /// </summary>
    public static T GetChildComponent<T>(this GameObject m, Enum control)
    {
        Transform t = m.FindChild(control.StringValue());
        return t == null ? default(T) : t.GetComponent<T>();
    }

    /// <summary>
    /// 子供オブジェクトからコンポーネントを取る、もしなかったら追加してから返却
    /// </summary>
    public static T GetOrAddChildComponent<T>(this GameObject m, string path) where T : Component
    {
        GameObject go = m.FindChildGO(path);
        T t = go.GetComponent<T>();
        if (t == null)
        {
            t = go.AddComponent<T>();
        }
        return t;
    }

    /// <summary>
    /// 子供オブジェクトからコンポーネントを取る、もしなかったら追加してから返却
    /// </summary>
    public static T GetOrAddChildComponent<T>(this GameObject m, Enum control) where T : Component
    {
        return m.GetOrAddChildComponent<T>(control.StringValue());
    }

    /// <summary>
    /// 自分、もしくは子供のコンポーネントを深さ優先探索して返す
    /// </summary>
    public static T GetSelfOrChildComponent<T>(this GameObject m) where T : Component
    {
        // Checking the object itself first returns its component even when the GameObject is
        // inactive, which GetComponentInChildren skips by default.
        T t = m.GetComponent<T>();
        if (t != null)
        {
            return t;
        }
        return m.GetComponentInChildren<T>();
    }

    #endregion

    public static Vector3 GetAverage(this Vector3[] l)
    {
        // Enumerable.Average makes three passes and throws InvalidOperationException on an empty
        // array; for (0,0,0) and (2,4,6) the result is (1,2,3).
        return new Vector3(
            l.Average(v => v.x),
            l.Average(v => v.y),
            l.Average(v => v.z)
        );
    }

}
