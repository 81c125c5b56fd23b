/*
 * Orders DataRows so that each row whose dependent column holds another row's key comes directly
 * after that row. Sort first orders a copy of the input by the position column through
 * DependencyComparer, then lifts out the dependent rows and reinserts each one behind the row it
 * points to. Add and Clear manage the input list, which Sort leaves unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Collections;

namespace Talmevio.Seltetec.Common
{
    public class DependencySorter
    {
        public DependencySorter(string keyColumn, string dependentColumn, string positionColumn)
        {
            this.keyColumn = keyColumn;
            this.dependentColumn = dependentColumn;
            this.positionColumn = positionColumn;
        }

        /// <summary>
        /// Adds a dependency to the list to be sorted
        /// </summary>
        /// <param name="dependency">the dependency to be added.  Cannot be null.</param>
        public void Add(DataRow dependency)
        {
            if (dependency == null)
            {
                throw new ArgumentNullException("dependency");
            }

            initialList.Add(dependency);
        }

        /// <summary>
        /// Clears the list of dependencies.
        /// </summary>
        public void Clear()
        {
            initialList.Clear();
        }

        /// <summary>
        /// Sorts the list of dependency objects.
        /// </summary>
        /// <returns>a sorted list.</returns>
        public List<DataRow> Sort()
        {
          
            List<DataRow> sorted = new List<DataRow>(initialList);
            
            DependencyComparer comp = new DependencyComparer(positionColumn);
            sorted.Sort(comp);

            Hashtable leaf = new Hashtable();

            // Walking backwards keeps RemoveAt from shifting rows not yet visited. A row counts as
            // dependent when its dependent column is an int above zero or a non-empty Guid. It is
            // stored under that value, so two rows with the same dependent value make
            // Hashtable.Add throw.
            for (int i = sorted.Count-1; i>=0; i-- )
            {
                DataRow d = sorted[i];
                if(!d.IsNull(dependentColumn) && ( (d.Table.Columns[dependentColumn].DataType == typeof(int) && (int)d[dependentColumn] > 0) 
                    || 
                    ( d.Table.Columns[dependentColumn].DataType == typeof(Guid) && (Guid)d[dependentColumn] != Guid.Empty)))
                {
                    leaf.Add(d[dependentColumn], d);
                    sorted.RemoveAt(i);
                }
            }

            // Inserting at i + 1 makes the next pass visit the inserted row, so chains resolve: A
            // (key 1), B (key 2, dependent 1) and C (key 3, dependent 2) end up as A, B, C. The
            // Hashtable matches boxed values with Equals, so the key and dependent columns must
            // share a type.
            for (int i = 0; i < sorted.Count; i++)
            {
                DataRow d = (DataRow)leaf[sorted[i][keyColumn]];
                if (d!= null)
                {
                    sorted.Insert(i + 1, d);
                    leaf.Remove(sorted[i][keyColumn]);
                }
            }

            // Entries left over point at keys that no remaining row reaches, such as two rows that
            // depend on each other.
            if (leaf.Count > 0)
                throw new Exception("Error ordering items: " + leaf.Count.ToString() + " were not ordered");

            return sorted;
        }

        private List<DataRow> initialList = new List<DataRow>();
        private String keyColumn;
        private String dependentColumn;
        private String positionColumn;
    }
}
