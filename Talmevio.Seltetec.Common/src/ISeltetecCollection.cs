/*
 * A parameterless flush callback, and an interface to register that callback and to release it.
 */
namespace Talmevio.Seltetec.Common
{
    public delegate void FlushCacheDelegate();

    public interface ICacheFlush
    {
        bool Setup(FlushCacheDelegate flushCacheDelegate);
        void Cleanup();
    }
}
