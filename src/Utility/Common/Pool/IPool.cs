/*
 * Declares a pool that hands out and takes back Poolable objects, plus enter, exit and release
 * callbacks for pooled items.
 */
namespace Utility.Common.Pool
{
    public interface IPool
    {
        Poolable GetFromPool();
        void SetInPool(Poolable aPoolableObj);
        void Release();
    }

    public interface IPoolable
    {
        void OnEnterPool();
        void OnExitPool();
        void OnReleasePool();
    }
}
