/*
 * Small capability interfaces for objects that have a name, a position with its column name, or a
 * parent that is either typed or untyped.
 */
namespace Talmevio.Seltetec.Common
{
    public interface INamedObject
    {
        string Name { get; set; }
    }

    public interface IPositionalObject
    {
        int Position { get; set; }
        string PositionColumnName { get; }
    }

    public interface IOwnable
    {
        object Parent { get; set; }
    }

    public interface IOwnable<ParentType>
    {
        ParentType Parent { get; set; }
    }
}
