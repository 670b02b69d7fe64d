// Unity's AssetBundle Manager sample (namespace AssetBundles), the part vendored with the game; moved here
// from src/AssetBundles beside the stand-in AssetBundleManager, which uses it.
using System.Collections;

namespace AssetBundles
{
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public object Current
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Returns true until IsDone, so a coroutine yielding this waits frame by frame.
        /// </summary>
        public bool MoveNext()
        {
            return !IsDone();
        }

        public void Reset()
        {
        }

        public abstract bool Update();

        public abstract bool IsDone();
    }
}
