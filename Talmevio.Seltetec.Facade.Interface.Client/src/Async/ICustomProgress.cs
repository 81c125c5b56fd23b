/*
 * Combines IProgress reporting with an event that listeners can subscribe to.
 */
using System;


namespace Talmevio.Seltetec.Facade.Interface.Client.Async
{
    public interface ICustomProgress<T> : IProgress<T>
    {
        event EventHandler<T> ProgressChanged;
    }
}
