/*
 * Describes system resources and the references between them, and writes those references into
 * sc_resource_ref. SeltetecSystemResource is a plain id, name and property bag.
 * SeltetecSystemResourcePredicate supplies match methods driven by static criteria, and the
 * type-name constants identify kinds of resource. References are collected in
 * SeltetecSystemResourceReferenceSet, which drops duplicates by ReferenceKey. Each reference then
 * writes itself through Insert on a command the caller supplies.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using Talmevio.Seltetec.Common.Id;

namespace Talmevio.Seltetec.Common
{
    public class SeltetecSystemResource
    {
        public object ResourceId { get; set; }
        public string ResourceName { get; set; }
        public Dictionary<string, string> Properties { get; set; }
        public SeltetecSystemResource()
        {
            Properties = new Dictionary<string, string>();
        }
        /// <summary>
        /// Unlike the parameterless constructor, this one leaves Properties null.
        /// </summary>
        public SeltetecSystemResource(object resourceId, string resourceName)
        {
            this.ResourceId = resourceId;
            this.ResourceName = resourceName;
        }
    }

    /// <summary>
    /// The criteria live in static properties shared by every caller. Set ResourceId or
    /// ResourceName before passing FindbyResourceId or FindbyResourceName as a Predicate to a
    /// search such as List.Find. Searches running at the same time share the same criteria.
    /// </summary>
    public static class SeltetecSystemResourcePredicate
    {
        public static object ResourceId { get; set; }
        public static string ResourceName { get; set; }

        public static bool FindbyResourceId(SeltetecSystemResource resource)
        {
            // Uses the resource's own Equals, so a null ResourceId on the resource throws, and a
            // boxed int 5 does not equal a boxed long 5.
            return resource.ResourceId.Equals(ResourceId);
        }

        public static bool FindbyResourceName(SeltetecSystemResource resource)
        {
            // Matches ignoring case and surrounding spaces, so " job1 " matches "JOB1"; a null
            // name on either side throws.
            if (resource.ResourceName.Trim().ToUpper().Equals(ResourceName.Trim().ToUpper()))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    public class SeltetecSystemResourceTypeNames
    {
        public const string BapBusinessProcess = "Talmevio.Seltetec.Bap.BusinessProcess";
        public const string BapCalculation = "Talmevio.Seltetec.Bap.Calculation";
        public const string BapCodeGroup = "Talmevio.Seltetec.Bap.CodeGroup";
        public const string BapCodeValue = "Talmevio.Seltetec.Bap.CodeValue";
        public const string BapCoordinator = "Talmevio.Seltetec.Bap.Coordinator";
        public const string BapContract = "Talmevio.Seltetec.Bap.Contract";
        public const string BapDataValidation = "Talmevio.Seltetec.Bap.DataValidation";
        public const string BapErrorCode = "Talmevio.Seltetec.Bap.ErrorCode";
        public const string BapFactRetrieval = "Talmevio.Seltetec.Bap.FactRetrieval";
        public const string BapFormulaDefinition = "Talmevio.Seltetec.Bap.FormulaDefinition";
        public const string BapPolicyMatch = "Talmevio.Seltetec.Bap.PolicyMatch";
        public const string BapRegEx = "Talmevio.Seltetec.Bap.Regex";
        public const string BapInput = "Talmevio.Seltetec.Bap.Input";
        public const string BapOutput = "Talmevio.Seltetec.Bap.Output";
        public const string BapVariable = "Talmevio.Seltetec.Bap.Variable";
        public const string FileExport = "Talmevio.Seltetec.File.Export";
        public const string Job = "Talmevio.Seltetec.Job.Job";
        public const string NotificationEvent = "Talmevio.Seltetec.Notification.Event";
        public const string NotificationTemplate = "Talmevio.Seltetec.Notification.Template";
        public const string PalBusinessEntity = "Talmevio.Seltetec.Pal.BizEntity";
        public const string PalBusinessObject = "Talmevio.Seltetec.Pal.BizObject";
        public const string PalCommand = "Talmevio.Seltetec.Pal.PalCommand";
    }

    public class SeltetecSystemResourceReference
    {
        //Reference Record may relate to a new or old Key Value, but NOT both (i.e. old records will not be duplicated)
        public object OwnerId {get;set;}
        public string OwnerTypeName {get;set;}
        public object ReferenceId {get;set;}
        public string ReferenceName {get;set;}
        public string ReferenceTypeName {get;set;}
        public string UtilizationTypeName {get;set;}
        public bool IsValid {get;set;}

        /// <summary>
        /// IsValid starts false, and Insert writes nothing until a caller sets it to true.
        /// </summary>
        public SeltetecSystemResourceReference()
        {
            this.OwnerTypeName = string.Empty;
            this.ReferenceName = string.Empty;
            this.ReferenceTypeName = string.Empty;
            this.UtilizationTypeName = string.Empty;
            this.IsValid = false;
        }

        /// <summary>
        /// Deduplication key: "type:name" when a name is set, otherwise "type:id", for example
        /// "Talmevio.Seltetec.Job.Job:42"; a null id gives "type:".
        /// </summary>
        public string ReferenceKey
        {
            get
            {
                if (this.ReferenceName.Trim().Equals(string.Empty))
                {
                    return this.ReferenceTypeName + ":" + this.ReferenceId?.ToString();
                }
                else
                {
                    return this.ReferenceTypeName + ":" + this.ReferenceName;
                }
            }
        }

        public void Insert(IDbCommand command)
        {
            if (!this.IsValid)
                return;

            // The statement itself supplies the row key, the creation time and uid -1; only the
            // owner, the value, the type names and the search data are parameters.
            string sql = @"INSERT INTO sc_resource_ref
                                    (
                                    resourcerefid,
                                    ownerid_old,
                                    ownerid_new,
                                    ownertypename,
                                    valueid_old,
                                    valueid_new,
                                    valuetypename,
                                    utilizationtypename,
                                    searchdata,
                                    crdate,
                                    uid
                                    )
                                    VALUES
                                    (
                                    newid(),
                                    @ownerid_old,
                                    @ownerid_new,
                                    @ownertypename,
                                    @valueid_old,   
                                    @valueid_new,
                                    @valuetypename,
                                    @utilizationtypename,
                                    @searchdata,
                                    GETDATE(),
                                    -1
                                    )";

            // Clearing the parameters and replacing the text lets one command be reused for many
            // references, keeping the connection and any transaction the caller set on it.
            command.Parameters.Clear();
            command.CommandText = sql;

            // A Guid id goes to the _new column and any other id to the _old column as Int32, with
            // DBNull in the other. For example, OwnerId 42 gives ownerid_old 42 and ownerid_new
            // NULL. ReferenceId is split the same way below.
            if (OwnerId is Guid)
            {
                command.Parameters.Add(CreateParameter(command, "@ownerid_old", DbType.Int32, DBNull.Value));
                command.Parameters.Add(CreateParameter(command, "@ownerid_new", DbType.Guid, OwnerId));
            }
            else
            {
                command.Parameters.Add(CreateParameter(command, "@ownerid_old", DbType.Int32, OwnerId));
                command.Parameters.Add(CreateParameter(command, "@ownerid_new", DbType.Guid, DBNull.Value));
            }

            command.Parameters.Add(CreateParameter(command, "@ownertypename", DbType.String, OwnerTypeName));

            if (ReferenceId is Guid)
            {
                command.Parameters.Add(CreateParameter(command, "@valueid_old", DbType.Int32, DBNull.Value));
                command.Parameters.Add(CreateParameter(command, "@valueid_new", DbType.Guid, ReferenceId));
            }
            else
            {
                // A null reference id is written as NULL, as happens for references added by type
                // and name only.
                command.Parameters.Add(CreateParameter(command, "@valueid_old", DbType.Int32, (ReferenceId == null) ? DBNull.Value : ReferenceId));
                command.Parameters.Add(CreateParameter(command, "@valueid_new", DbType.Guid, DBNull.Value));
            }

            if (string.IsNullOrEmpty(UtilizationTypeName))
            {
                command.Parameters.Add(CreateParameter(command, "@utilizationtypename", DbType.String, DBNull.Value));
            }
            else
            {
                command.Parameters.Add(CreateParameter(command, "@utilizationtypename", DbType.String, UtilizationTypeName));
            }

            command.Parameters.Add(CreateParameter(command, "@valuetypename", DbType.String, ReferenceTypeName));
            // searchdata receives the reference name, which stays empty for references added only
            // by id.
            command.Parameters.Add(CreateParameter(command, "@searchdata", DbType.String, ReferenceName));

            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Asks the command for the parameter so that it is of the command's own provider type.
        /// </summary>
        private IDataParameter CreateParameter(IDbCommand command, string parmName, DbType parmType, object parmValue)
        {
            IDbDataParameter parameter = command.CreateParameter();
            parameter.ParameterName = parmName;
            parameter.DbType = parmType;
            parameter.Value = parmValue;
            return parameter;
        }
    }

    /// <summary>
    /// Holds at most one reference per ReferenceKey; enumeration yields the
    /// SeltetecSystemResourceReference objects as plain objects in no guaranteed order.
    /// </summary>
    public class SeltetecSystemResourceReferenceSet : IEnumerable
    {
        private Dictionary<string, SeltetecSystemResourceReference> references;

        public SeltetecSystemResourceReferenceSet()
        {
            this.references = new Dictionary<string, SeltetecSystemResourceReference>();
        }

        public void Add(SeltetecSystemResourceReference reference)
        {
            // The first reference with a given key wins, and a later one with the same key is
            // dropped silently even if its utilization differs. Adding
            // ("Talmevio.Seltetec.Job.Job", "Nightly") twice keeps one entry, keyed
            // "Talmevio.Seltetec.Job.Job:Nightly".
            if (!this.references.ContainsKey(reference.ReferenceKey))
            {
                this.references.Add(reference.ReferenceKey, reference);
            }
        }

        // Convenience, Do Not Use
        public void Add(string referenceTypeName, string referenceName, string utilizationtypeName)
        {
            SeltetecSystemResourceReference reference = new SeltetecSystemResourceReference();
            reference.ReferenceTypeName = referenceTypeName;
            reference.ReferenceName = referenceName;
            // A null or empty utilization keeps the constructor's empty string, which Insert
            // stores as NULL.
            if (!string.IsNullOrEmpty(utilizationtypeName))
            {
                reference.UtilizationTypeName = utilizationtypeName;
            }
            Add(reference);
        }

        /// <summary>
        /// With no name set, the key is built from the id, so two ids of the same type stay as
        /// separate entries.
        /// </summary>
        public void Add(string referenceTypeName, object referenceId)
        {
            SeltetecSystemResourceReference reference = new SeltetecSystemResourceReference();
            reference.ReferenceTypeName = referenceTypeName;
            reference.ReferenceId = referenceId;
            Add(reference);
        }

        public void Add(string referenceTypeName, string referenceName)
        {
            Add(referenceTypeName, referenceName, null);
        }

        public void Clear()
        {
            this.references.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return this.references.Values.GetEnumerator();
        }
    }
}
