/*
 * Maps DataTable rows, by column name, into AppUser and TemplateSearchResult models. The user
 * conversion is a lazy iterator that reads one row per step. The search-result conversion reads
 * every row into a list at once.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.Models;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.Facade
{
    internal static class DataTableExtensions
    {
        /// <summary>
        /// Because this method uses yield, the null check runs only when enumeration starts, not
        /// when ToAppUsers is called. Each row is read only as the caller advances the sequence.
        /// </summary>
        public static IEnumerable<AppUser> ToAppUsers(this DataTable table)
        {
            if (table == null)
            {
                throw new ArgumentNullException(nameof(table));
            }

            foreach (DataRow row in table.Rows)
            {
                // Field<int> throws if SeltetecUserId is DBNull, so every row must carry an id.
                yield return new AppUser()
                {
                    SeltetecUserId = row.Field<int>("SeltetecUserId"),
                    DisplayName = row.Field<string>("DisplayName"),
                };
            }
        }        
        
        /// <summary>
        /// Builds the whole list before returning, so a null table throws at the call and a bad row
        /// throws before any result is seen. UserName is not set here and stays null.
        /// </summary>
        public static IEnumerable<TemplateSearchResult> ToTemplateSearchResults(this DataTable table)
        {
            if (table == null)
            {
                throw new ArgumentNullException(nameof(table));
            }

            var results = new List<TemplateSearchResult>();
            foreach (DataRow row in table.Rows)
            {
                // Each Field<T> call throws on DBNull for the value types Guid, int and DateTime,
                // so only Name may be missing in a row.
                results.Add
                    (
                        new TemplateSearchResult
                        {
                            TemplateId = row.Field<Guid>("TemplateID"),
                            UserId = row.Field<int>("UserID"),
                            Name = row.Field<string>("Name"),
                            CreationDate = row.Field<DateTime>("CreateDate")
                        }
                    );
            }
            return results;
        }
    }
}
