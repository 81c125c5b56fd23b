/*
 * Orders DataRows by an integer position column, with rows whose position is null after all rows
 * that have one; two null positions compare as equal.
 */
using System.Collections.Generic;
using System.Data;

namespace Talmevio.Seltetec.Common
{
    public class DependencyComparer : IComparer<DataRow>
    {
        private string positionColumn;

        public DependencyComparer(string positionColumn)
        {
            this.positionColumn = positionColumn;
        }

        #region IComparer<DataRow> Members

        public int Compare(DataRow x, DataRow y)
        {
            if(x.IsNull(positionColumn) && !y.IsNull(positionColumn)) return 1;
            if (!x.IsNull(positionColumn) && y.IsNull(positionColumn)) return -1;
            if (x.IsNull(positionColumn) && y.IsNull(positionColumn)) return 0;
            
            // The difference of the two positions sets the order: positions 3 and 7 give -4, so
            // the row at 3 sorts first. Both values must be boxed ints for the casts to work.
            return (int)x[positionColumn] - (int)y[positionColumn];
        }

        #endregion

        public bool Equals(DataRow x, DataRow y)
        {
            return x == y;  
        }

        public int GetHashCode(DataRow obj)
        {
            return obj.GetHashCode();
        }
    }
}
