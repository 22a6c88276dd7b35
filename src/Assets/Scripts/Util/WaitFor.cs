/*
 * Coroutine yielding null once per frame for frameCount frames; zero or less ends at once.
 */
using System.Collections;

namespace App.Util
{
    public static class WaitFor
    {
        public static IEnumerator Frames (int frameCount)
        {
            while (frameCount > 0){
                frameCount--;
                yield return null;
            }
        }
    }
}
