/*
 * Generic event handler delegates for changes to a collection, one plain and one taking
 * cancellable arguments.
 */
namespace Talmevio.Seltetec.Common
{
    public delegate void SeltetecCollectionEventHandler<ContainedType>(object sender, SeltetecCollectionEventArgs<ContainedType> e);
    public delegate void SeltetecCollectionCancelEventHandler<ContainedType>(object sender, SeltetecCollectionCancelEventArgs<ContainedType> e);
}
