using System;
using System.Data.SqlClient;
using Talmevio.Seltetec.Common.Id;

namespace Talmevio.Seltetec.Common
{
    /// <summary>
    /// The delegate is marked serialisable so that it can be passed with serialised objects.
    /// </summary>
    [Serializable()]  //See Section 24.7 of C# in a Nutshell
    public delegate void ObjectLoadCallback<IdType>(SqlDataReader Reader, SeltetecId<IdType> inId,
                                                    SqlConnection sqlConnection);

}
