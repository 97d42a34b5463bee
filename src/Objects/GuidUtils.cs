/*
 * Creates time-ordered COMB GUIDs using RT.Comb's provider laid out for SQL Server sorting.
 */
using Zalrivel.Sitefinity.Utils.Objects.Interfaces;
using System;

namespace Zalrivel.Sitefinity.Utils.Objects
{
    public class GuidUtils: IGuidUtils
    {

        public Guid GetSequential()
        {
            return RT.Comb.Provider.Sql.Create();
        }
    }
}
