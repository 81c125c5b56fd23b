// Stands in for the back end's database behind the Facade service: typed tables in a DataSet, seeded
// from the data file and saved to the store folder (Store.xml) after every message that changed them.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace FacadeServer
{
    public class FacadeStore
    {
        /// <summary>
        /// "Table|Column[:Type],..." with String as the default type. Tables of the data file that are not
        /// listed here are read with text columns and serve as sample merge data.
        /// </summary>
        private static readonly string[] Schema =
        {
            "User|UserName,Password,SeltetecUserId:Int32,DisplayName,EmailAddress,DomainUserName,Groups",
            "Permission|GroupName,Resource,Allow,Deny",
            "ServiceName|ServiceKey,Service",
            "CodeValues|CodeGroupName,CodeKey:Int32,CodeValue",
            "EDMDocumentInfo|EDMDocumentInfoKey:Int32,DocumentName,FormNumber,AssociatedEDMDocumentTypeCd:Int32",
            "Printer|PrinterList",
            "Fund|FundKey:Int32,FundName",
            "Employer|EmployerKey:Int32,EmployerName,EmployerID,EmployerFEIN,FundKey:Int32",
            "AccountParty|AccountPartyKey:Int32,AccountKey:Int32,FundKey:Int32,FirstName,LastName,Name,SSN,TIN,BirthDate:DateTime,ParticipationTypeCd:Int32,PartyStatusCd:Int32",
            "Vendor|VendorPartyKey:Int32,VendorAssocKey:Int32,VendorKind,Name,FirstName,LastName,FundKey:Int32,VendorTypeCd:Int32,VendorCategoryCd:Int32",
            "BapContract|ContractName,ContractType:Int32,Category,Sources",
            "ContractInputs|ContractName,Name,Optional:Boolean",
            "Benefit|AccountPartyKey:Int32,BenefitType,MonthlyAmount:Decimal,EffectiveDate:DateTime",
            "LetterParagraph|ParagraphKey:Int32,LetterType:Int32,Title,Text",
            "DynamicParameters|ContractName,Id,DependentId,Name,DisplayName,DataType,Category,SubCategory,DisplayField,KeyField,FilterField,Position:Int32",
            "Template|TemplateID:Guid,Name,Description,TemplateData,DataContract,SystemFlag:Boolean,RetainHours:Int32,UserID:Int32,CreateDate:DateTime,AssemblyClassID",
            "Documents|DocumentKey:Guid,TemplateID:Guid,OriginalEntryDate:DateTime,DocumentHistoryOptionCd:Int32,ExternalFlag:Boolean,ReturnExpectedFlag:Boolean,ReturnDays:Int32",
            "TemplateCategory|TemplateCategoryName,Description,TemplateCategoryKey:Guid,ParentTemplateCategoryKey:Guid",
            "TemplateCategoryLink|TemplateCategoryLinkKey:Guid,TemplateCategoryKey:Guid,TemplateID:Guid",
            "EDMIndexTemplateLink|EDMIndexTemplateLinkKey:Int32,TemplateID:Guid,EDMDocumentTypeCd:Int32,EDMDocumentInfoKey:Int32",
            "EventAssociation|LinkType:Int32,LinkKey:Guid,EventName",
            "TemplatePackageLink|TemplateID:Guid,PackageName",
            "Distribution|DistributionKey:Guid,ContractName,DistributionMethod,ReviewStatusCd,TemplateID,ReceivedDate:DateTime,SeltetecUser:Int32,Folder"
        };

        private readonly string storeFile;

        public FacadeStore(string folder, string dataFile)
        {
            Folder = folder;
            storeFile = Path.Combine(folder, "Store.xml");
            foreach (string definition in Schema)
            {
                string[] parts = definition.Split('|');
                DataTable table = Data.Tables.Add(parts[0]);
                foreach (string[] column in parts[1].Split(',').Select(column => column.Split(':')))
                {
                    table.Columns.Add(column[0], column.Length > 1 ? Type.GetType("System." + column[1]) : typeof(string));
                }
            }

            // A saved store carries its own schema, sample tables included; the data file is read only
            // until the first save.
            Data.ReadXml(File.Exists(storeFile) ? storeFile : dataFile, File.Exists(storeFile) ? XmlReadMode.ReadSchema : XmlReadMode.InferSchema);
            Data.AcceptChanges();
        }

        public DataSet Data { get; } = new DataSet("FacadeData");

        public string Folder { get; }

        public DataTable this[string tableName] => Data.Tables[tableName];

        /// <summary>
        /// Rows not deleted by the message being processed.
        /// </summary>
        public IEnumerable<DataRow> Live(string tableName)
        {
            return Data.Tables[tableName].Rows.Cast<DataRow>().Where(row => row.RowState != DataRowState.Deleted);
        }

        public DataRow FindUser(string userName)
        {
            return Live("User").FirstOrDefault(row => string.Equals((string)row["UserName"], userName, StringComparison.OrdinalIgnoreCase));
        }

        public bool CheckPassword(string userName, string password)
        {
            lock (Data)
            {
                DataRow user = FindUser(userName);
                return user != null && (string)user["Password"] == password;
            }
        }

        public void Save()
        {
            Directory.CreateDirectory(Folder);
            string temporaryFile = storeFile + ".tmp";
            Data.WriteXml(temporaryFile, XmlWriteMode.WriteSchema);
            File.Copy(temporaryFile, storeFile, true);
            File.Delete(temporaryFile);
        }
    }
}
