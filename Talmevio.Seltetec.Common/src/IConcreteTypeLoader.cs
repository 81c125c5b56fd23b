/*
 * Maps a type id within a domain to a CLR Type, and creates objects typed as ConcreteType.
 */
using System;

namespace Talmevio.Seltetec.Common
{
    public interface IConcreteTypeLoader 
    {
        Type GetConcreteType(Id.SeltetecId<int> seltetecDomainId, Id.SeltetecId<Guid> typeId);
        ConcreteType CreateConcreteObject<ConcreteType>(Id.SeltetecId<int> seltetecDomainId, Id.SeltetecId<Guid> typeId);
    }
}
