/*
 * Extension methods for sequences: paging, random picks, shuffling, nearest-value searches, index
 * lookup, string joining, conditional adds and a recursive sort. Both single-pick methods draw
 * from the one shared Rnd, and the multi-pick Random calls the single-pick Random once per
 * requested item through the ForEach defined here. Every nearest-value method filters first, then
 * takes the minimum distance, then returns the first element at that distance, so ties go to the
 * earliest element. Many methods enumerate source more than once, so a lazily computed sequence is
 * evaluated again on each pass.
 */
using System;
using System.Linq;
using System.Collections.Generic;

public static class ALBELOREnumerableEx {
    /// <summary>
    /// Upper bound on the element count Paginate accepts; a count of exactly 1000 is still allowed.
    /// </summary>
    const int PaginateMaxElementCount = 1000;
    /// <summary>
    /// One Random shared by Random and WeightedRandom across all calls.
    /// </summary>
    private static readonly Random Rnd = new Random();

    /// <summary>
    /// シーケンスをページング処理する。
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="source"></param>
    /// <param name="startIndex">取得範囲の開始位置</param>
    /// <param name="elementCount">取得する要素数</param>
    /// <param name="canPaginateNext">trueの場合、Skip(startIndex+elementCount)で次ページが取得できる</param>
    /// <param name="canPaginatePrevious">trueの場合、Skip(startIndex)で前ページが取得できる</param>
    /// <returns>ページング処理されたシーケンス</returns>
    public static IEnumerable<T> Paginate<T>(this IEnumerable<T> source,int startIndex,int elementCount,out bool canPaginateNext,out bool canPaginatePrevious) {

        if (source == null) {
            throw new ArgumentNullException("source");
        }

        // An array is reused as is; anything else is copied once, so the Count and Skip calls
        // below do not enumerate source again.
        var sequece = (source as T[]) ?? source.ToArray();

        if (sequece.Count() > PaginateMaxElementCount) {
            throw new ArgumentException("sourceがPaginateMaxElementCountを超えています。");
        }

        // With 25 elements, startIndex 20 and elementCount 10: 25 > 30 is false, so
        // canPaginateNext is false, and Take returns the 5 remaining elements.
        canPaginateNext = sequece.Count() > (startIndex + elementCount);
        // Any positive start counts as having a previous page, even when startIndex lies past the
        // end.
        canPaginatePrevious = startIndex > 0;

        return sequece.Skip<T>(startIndex).Take(elementCount);
    }

    /// <summary>
    /// 1件ランダムに取得する。
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="source"></param>
    /// <returns></returns>
    public static T Random<T>(this IEnumerable<T> source) {

        // An empty sequence throws here. For a non-collection source, Count runs twice and
        // ElementAt walks the sequence again.
        if (source.Count() == 0) {
            throw new ArgumentNullException("シーケンスが空ですよ");
        }

        // Rnd.Next(n) returns 0 through n-1, so every index can be picked and none lies out of
        // range.
        return source.ElementAt(Rnd.Next(source.Count()));
    }

    /// <summary>
    /// ランダム(重複あり)に指定された件数を取得する。
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="source"></param>
    /// <param name="num">取得する件数</param>
    /// <returns></returns>
    public static IEnumerable<T> Random<T>(this IEnumerable<T> source, int num) {
        // The empty check comes first, so an empty source throws even when num is 0.
        if (source.Count() == 0) {
            throw new ArgumentNullException("シーケンスが空ですよ");
        }

        var randomArray = new List<T>();

        // Each pass is an independent single pick, so the same element can appear more than once.
        // A num of 0 gives an empty list, and a negative num makes Enumerable.Range throw.
        Enumerable.Range(0, num).ForEach(x =>
        {
            randomArray.Add(source.Random());
        });

        return randomArray;
    }

    /// <summary>
    /// 重み付きで1件ランダムに取得する。
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="source"></param>
    /// <param name="selector"></param>
    /// <returns></returns>
    public static T WeightedRandom<T>(this IEnumerable<T> source, Func<T, int> selector) {

        // With weights 1 and 3 the total is 4, so baseWeight falls in 0..3. The first element wins
        // only when baseWeight is 0 (1 in 4), and the second wins for 1..3 (3 in 4).
        var totalWeight = source.Sum(x => selector(x));
        // A total of 0 yields 0, and a negative total makes Rnd.Next throw
        // ArgumentOutOfRangeException.
        var baseWeight = Rnd.Next(0, totalWeight);

        // The lambda captures and increments this running sum. FirstOrDefault stops at the first
        // element whose running sum exceeds baseWeight, so selector runs once per element in the
        // Sum and again during this scan.
        var currentWeight = 0;
        //Sumの結果の最小は要素数になる可能性のあるため0の場合があってOK
        return source.FirstOrDefault(x => ((currentWeight += selector(x)) > baseWeight));
    }

    /// <summary>
    /// シーケンスをランダムに並び替える(指定件数分取得)
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="source"></param>
    /// <param name="num">指定者しなかった時は全て並び替える。</param>
    /// <returns></returns>
    public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> source, int num = -1) {
        // Each element gets a fresh Guid key. Because OrderBy is deferred, every enumeration of
        // the result draws new Guids and gives a new order.
        var shuffeld = source.OrderBy(x => Guid.NewGuid());

        // Only -1 means "all". Any other value goes to Take, so 0 or a negative num gives an empty
        // sequence.
        return
            num == -1
            ? shuffeld
            : shuffeld.Take(num);
    }

    /// <summary>
    /// シーケンス集合に処理を行う。
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="source"></param>
    /// <param name="action"></param>
    public static void ForEach<T>(this IEnumerable<T> source, Action<T> action) {
        // Runs immediately, unlike a deferred LINQ query.
        foreach (var item in source) {
            action(item);
        }
    }

    /// <summary>
    /// シーケンス集合にindexを紐付けて処理を行う。
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="source"></param>
    /// <param name="action"></param>
    public static void ForEachWithIndex<T>(this IEnumerable<T> source, Action<T, int> action) {

        // The indexed Select overload pairs each item with its zero-based position.
        var result =
              source.Select((item, index) => new
              {
                  item = item,
                  index = index
              });

        foreach (var item in result) {
            action(item.item, item.index);
        }
    }

    /// <summary>
    /// 件数をリスト化する場合などNearestを使う。
    /// target - xの値が一番少ない要素を返す
    /// 前者の要素が数値の場合と、後者を指定した場合で違う型を返すため、ジェネリックでは対応していない
    /// </summary>
    public static int Nearest(this IEnumerable<int> source, int target) {
        // For {3, 8, 12} and target 10, the distances are 7, 2 and 2, so min is 2 and First
        // returns 8, the earlier of the tied values. An empty source makes Min throw
        // InvalidOperationException.
        var min = source.Min(c => Math.Abs(c - target));
        return source.First(c => Math.Abs(c - target) == min);
    }

    /// <summary>
    /// Returns the selected int of the closest element. FindNearest below returns the element
    /// itself.
    /// </summary>
    public static int Nearest<T>(this IEnumerable<T> source, int target, Func<T, int> selector) {
        var min = source.Min(c => Math.Abs(selector(c) - target));
        return selector(source.First(c => Math.Abs(selector(c) - target) == min));
    }

    public static T FindNearest<T>(this IEnumerable<T> source, int target, Func<T, int> selector) {
        var min = source.Min(c => Math.Abs(selector(c) - target));
        return source.First(c => Math.Abs(selector(c) - target) == min);
    }

    /// <summary>
    /// 指定値より大きいなかで、指定値から一番近い要素を取得する
    /// </summary>
    /// <returns></returns>
    public static int NearestMoreThan(this IEnumerable<int> sequnece, int target) {

        // Only values strictly greater than target remain, so the smallest of them wins. If none
        // remain, Min throws InvalidOperationException.
        var filterd = sequnece.Where(c => target < c).ToArray();

        var min = filterd.Min(c => Math.Abs(c - target));
        return filterd.First(c => Math.Abs(c - target) == min);
    }

    public static int NearestMoreThan<T>(this IEnumerable<T> source, int target, Func<T, int> selector) {
        var filterd = source.Where(c => target < selector(c)).ToArray();

        var min = filterd.Min(c => Math.Abs(selector(c) - target));
        return selector(filterd.First(c => Math.Abs(selector(c) - target) == min));
    }

    public static T FindNearestMoreThan<T>(this IEnumerable<T> sequecne, int target, Func<T, int> selector) {
        var filterd = sequecne.Where(c => target < selector(c)).ToArray();

        var min = filterd.Min(c => Math.Abs(selector(c) - target));
        return filterd.First(c => Math.Abs(selector(c) - target) == min);
    }

    /// <summary>
    /// 指定値以上の中で、指定値から一番近い要素を取得する
    /// </summary>
    /// <returns></returns>
    public static int NearestOrMore(this IEnumerable<int> source, int target) {

        // target itself qualifies, at distance 0.
        var filterd = source.Where(c => target <= c).ToArray();

        var min = filterd.Min(c => Math.Abs(c - target));
        return filterd.First(c => Math.Abs(c - target) == min);
    }

    public static int NearestOrMore<T>(this IEnumerable<T> source, int target, Func<T, int> selector) {
        var filterd = source.Where(c => target <= selector(c)).ToArray();

        var min = filterd.Min(c => Math.Abs(selector(c) - target));
        return selector(filterd.First(c => Math.Abs(selector(c) - target) == min));
    }

    public static T FindNearestOrMore<T>(this IEnumerable<T> source, int target, Func<T, int> selector) {
        var filterd = source.Where(c => target <= selector(c)).ToArray();

        var min = filterd.Min(c => Math.Abs(selector(c) - target));
        return filterd.First(c => Math.Abs(selector(c) - target) == min);
    }

    /// <summary>
    /// 指定値以下の中で、指定値から一番近い要素を取得する
    /// </summary>
    /// <returns></returns>
    public static int NearestOrLess(this IEnumerable<int> source, int target) {


        // Keeps values at or below target, so the largest of them wins. For {3, 8, 12} and target
        // 10 the result is 8.
        var filterd = source.Where(c => c <= target).ToArray();

        var min = filterd.Min(c => Math.Abs(c - target));
        return filterd.First(c => Math.Abs(c - target) == min);
    }

    public static int NearestOrLess<T>(this IEnumerable<T> source, int target, Func<T, int> selector) {
        var filterd = source.Where(c => selector(c) <= target).ToArray();

        var min = filterd.Min(c => Math.Abs(selector(c) - target));
        return selector(filterd.First(c => Math.Abs(selector(c) - target) == min));
    }

    public static T FindNearestOrLess<T>(this IEnumerable<T> source, int target, Func<T, int> selector) {
        var filterd = source.Where(c => selector(c) <= target).ToArray();

        var min = filterd.Min(c => Math.Abs(selector(c) - target));
        return filterd.First(c => Math.Abs(selector(c) - target) == min);
    }

    /// <summary>
    /// 指定値未満の中で、指定値から一番近い要素を取得する
    /// </summary>
    /// <returns></returns>
    public static int NearestMoreLess(this IEnumerable<int> source, int target) {

        // Strictly below target; an exact match is excluded.
        var filterd = source.Where(c => c < target).ToArray();

        var min = filterd.Min(c => Math.Abs(c - target));
        return filterd.First(c => Math.Abs(c - target) == min);
    }

    public static int NearestMoreLess<T>(this IEnumerable<T> source, int target, Func<T, int> selector) {
        var filterd = source.Where(c => selector(c) < target).ToArray();

        var min = filterd.Min(c => Math.Abs(selector(c) - target));
        return selector(filterd.First(c => Math.Abs(selector(c) - target) == min));
    }

    public static T FindNearestMoreLess<T>(this IEnumerable<T> source, int target, Func<T, int> selector) {
        var filterd = source.Where(c => selector(c) < target).ToArray();

        var min = filterd.Min(c => Math.Abs(selector(c) - target));
        return filterd.First(c => Math.Abs(selector(c) - target) == min);
    }

    /// <summary>
    /// 数値の位置をかえす
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="source"></param>
    /// <param name="predicate"></param>
    /// <returns></returns>
    public static int IndexWhere<T>(this IEnumerable<T> source, Func<T, bool> predicate) {

        // Walks the enumerator by hand and returns the zero-based position of the first match, or
        // -1 when none matches.
        var len = source.GetEnumerator();
        var idx = 0;

        while (len.MoveNext()) {
            var current = len.Current;
            if (predicate(current)) {
                return idx;
            }
            idx++;
        }

        return -1;
    }

    /// <summary>
    /// Same walk, but the predicate also receives the current position.
    /// </summary>
    public static int IndexWhere<T>(this IEnumerable<T> source, Func<T, int, bool> predicate) {

        var len = source.GetEnumerator();
        var idx = 0;

        while (len.MoveNext()) {
            var current = len.Current;

            if (predicate(current, idx)) {
                return idx;
            }

            idx++;
        }

        return -1;
    }

    /// <summary>
    /// 要素分結合を行う
    /// </summary>
    /// <param name="source"></param>
    /// <param name="separator"></param>
    /// <returns></returns>
    public static string StringJoin(this IEnumerable<string> source, string separator) {
        // The sequence is materialised into an array before joining.
        return String.Join(separator, source.ToArray<string>());
    }

    public static string StringJoin(this IEnumerable<string> source, string separator, int startIndex, int count) {
        // startIndex and count index into that array; a range outside it makes String.Join throw
        // ArgumentOutOfRangeException.
        return String.Join(separator, source.ToArray<string>(), startIndex, count);
    }

    public static bool IsEmpty<T>(this IEnumerable<T> source) {
        // Count() walks the whole sequence unless it is a collection.
        return source.Count() == 0;
    }

    public static void AddIfNotNull<T>(this List<T> source, T value) {
        // For a non-nullable value type this test is always true, so the value is always added.
        if (value != null) {
            source.Add(value);
        }
    }

    /// <summary>
    /// Dictionary.Add still throws when the key is already present.
    /// </summary>
    public static void AffIfNotNull<T, U>(this Dictionary<T, U> source, T key, U value) where U : class {
        if (value != null) {
            source.Add(key, value);
        }
    }

    /// <summary>
    /// Sorts by grouping around the first element: ToLookup splits the elements into less (-1),
    /// equal (0) and greater (1), and the less and greater groups are sorted recursively. For {5,
    /// 2, 8, 5}: pivot 5, groups {2}, {5, 5}, {8}, result 2, 5, 5, 8.
    /// </summary>
    public static IEnumerable<T> QuickSort<T>(this IEnumerable<T> source) where T:IComparable<T>{

        // An empty sequence ends the recursion. A missing lookup key yields an empty group, which
        // lands here.
        if (!source.Any()) {
            return source;
        }
        var pivot = source.First();
        // Math.Sign folds any negative or positive CompareTo result into the keys -1 and 1.
        var lookup = source.ToLookup(x => Math.Sign(x.CompareTo(pivot)));

        return lookup[-1].QuickSort<T>().Concat(lookup[0]).Concat(lookup[1].QuickSort<T>());
    }

    /// <summary>
    /// Projects each element and materialises the results into an array in one call.
    /// </summary>
    public static TResult[] ToArray<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector) {
        return source.Select(selector).ToArray();
    }
}
