using System;
using System.IO;
using System.Threading;
using System.Runtime.Serialization;
using Talmevio.Seltetec.Audit.Agent;
using Talmevio.Seltetec.Common.Id;


namespace Talmevio.Seltetec.Common.Caching
{
	/// <summary>
	/// Stores each contract as one serialized .bin file and uses the file's last-write time as its
	/// version. The lock only covers this instance, not other processes sharing the folder.
	/// </summary>
	public class SeltetecContractFileCache<ContractType, IdType> : ISeltetecContractCacheFileSystem<ContractType, IdType>, IDisposable
		where ContractType : class, ICloneable
	{
		#region Constructor

		public SeltetecContractFileCache(string cacheFolder, IAuditLogger auditLogger)
		{
			if (!Directory.Exists(cacheFolder))
			{
				try
				{
					Directory.CreateDirectory(cacheFolder);
				}
				catch (Exception ex)
				{
					// Only the message text is kept; the original exception is not passed on as
					// the inner exception.
					throw new ArgumentException("Error creating file cache directory '" + cacheFolder + "'.  " + ex.Message);
				}
			}
			
			this.cacheFolder = cacheFolder;
			this.auditLogger = auditLogger;
		}

		#endregion


		#region ISeltetecContractCacheFileSystem Members

		public bool ContractExists(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId, DateTime timestamp)
		{
			// Guarantees that the file won't change once we grab the flag
			this.cacheLock.AcquireReaderLock(Timeout.Infinite);
			try
			{
				string fileName = GetFileName(seltetecDomainId, contractId);
				// The timestamp must match exactly, so any loss of precision in the stored write
				// time turns every lookup into a miss.
				if (File.Exists(fileName) && File.GetLastWriteTime(fileName) == timestamp)
					return true;
			}
			finally
			{
				this.cacheLock.ReleaseReaderLock();
			}
			return false;
		}

		public ContractType GetContract(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId, DateTime timestamp)
		{
			// Guarantees that the file won't change once we grab the flag
			this.cacheLock.AcquireReaderLock(Timeout.Infinite);
			try
			{
				string fileName = GetFileName(seltetecDomainId, contractId);
				if (File.Exists(fileName) && File.GetLastWriteTime(fileName) == timestamp)
				{
					DataContractSerializer serializer = new DataContractSerializer(typeof(ContractType));
					using (FileStream inputStream = 
						new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
					{
						return (ContractType)serializer.ReadObject(inputStream);
					}
				}
			}
			catch (Exception ex)
			{	// If anything went wrong, log it and treat it as a cache miss

				try
				{
					// Log the error
					// Use locks to prevent the error logging frequency from being too high
					lock (this.errorLogLock)
					{
						if (this.lastErrorLogTime + this.errorLogInterval < DateTime.Now)
						{
							this.lastErrorLogTime = DateTime.Now;
							auditLogger.LogWarning(Guid.Empty, ex);
						}
					}
					// Assume you can't log the error; don't want to rethrow the exception, 
					// since this is non-essential work
				}
				catch { }
			}
			finally
			{
				this.cacheLock.ReleaseReaderLock();
			}
			return null;
		}

		public void StoreContract(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId, DateTime timestamp,
			ContractType contract)
		{
			// Guarantees that the file won't change once we grab the lock flag
			this.cacheLock.AcquireWriterLock(Timeout.Infinite);
			try
			{
				string fileName = GetFileName(seltetecDomainId, contractId);
				using (FileStream outputStream =
					new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
				{
					DataContractSerializer serializer = new DataContractSerializer(typeof(ContractType));
					serializer.WriteObject(outputStream, contract);
				}

				// Update the file's last written time
				File.SetLastWriteTime(fileName, timestamp);
			}
			catch (Exception ex)
			{	// If there was any problem with the output stream, just silently ignore
				// it; this is non-essential work.

				try
				{
					// Log the error
					// Use locks to prevent the error logging frequency from being too high
					lock (this.errorLogLock)
					{
						if (this.lastErrorLogTime + this.errorLogInterval < DateTime.Now)
						{
							this.lastErrorLogTime = DateTime.Now;
							auditLogger.LogWarning(Guid.Empty, ex);
						}
					}
					// Assume you can't log the error; don't want to rethrow the exception, 
					// since this is non-essential work
				}
				catch { }
			}
			finally
			{
				this.cacheLock.ReleaseWriterLock();
			}
		}

		#endregion


		#region Dispose functions

		public void Dispose()
		{
			this.Flush();
		}

		/// <summary>
		/// Deletes only *.bin files in the folder, which can include files written by other caches
		/// that share the same path.
		/// </summary>
		public void Flush()
		{
			this.cacheLock.AcquireWriterLock(Timeout.Infinite);
			try
			{
				foreach (string fileName in Directory.GetFiles(this.cacheFolder, "*.bin"))
				{
					File.Delete(fileName);
				}
			}
			finally
			{
				this.cacheLock.ReleaseWriterLock();
			}
		}

		#endregion


		#region Private functions

		/// <summary>
		/// The name combines server, catalog, domain and contract, so caches for different domains
		/// or databases can share one folder without clashing.
		/// </summary>
		private string GetFileName(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId)
		{
			SeltetecDomain domain = SeltetecDomainManager.Instance[seltetecDomainId];
			return Path.Combine(this.cacheFolder,
				domain.ServerName + "_" + domain.CatalogDatabaseName + "_" + seltetecDomainId + "_" + contractId + ".bin");
		}
		#endregion

		#region Private data

		private readonly string cacheFolder;
		private readonly IAuditLogger auditLogger;
		private DateTime lastErrorLogTime = DateTime.MinValue;
		private readonly TimeSpan errorLogInterval = new TimeSpan(0, 5, 0);
		private readonly object errorLogLock = new object();
		private readonly ReaderWriterLock cacheLock = new ReaderWriterLock();

		#endregion
	}
}
