/*
 * Collection events raised before and after an item is inserted or removed. The Before events take
 * cancellable arguments.
 */
namespace Talmevio.Seltetec.Common
{
    public interface ISeltetecCollectionEvents<ItemType>
    {
        event SeltetecCollectionEventHandler<ItemType> AfterInsert;
        event SeltetecCollectionEventHandler<ItemType> AfterRemove;
        event SeltetecCollectionCancelEventHandler<ItemType> BeforeInsert;
        event SeltetecCollectionCancelEventHandler<ItemType> BeforeRemove;
    }
}
