/*
 * Holds the connection details and XML configuration of one external service, as filled in from
 * the database by ExternalServiceManager, and can be duplicated through Clone.
 */
using System;
using System.Xml;
using System.Data.SqlClient;
using Talmevio.Seltetec.Common.Exceptions;
using Talmevio.Seltetec.Common.Services;

namespace Talmevio.Seltetec.Common
{
    public class ExternalService : IExternalService, ICloneable
    {
        public string Name { get; set; } = string.Empty;

        public string EndPoint { get; set; } = string.Empty;
        public string UserId { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;

        public ExternalService() { }

        /// <summary>
        /// Copies every property, but Configuration is an XmlDocument reference, so the copy and
        /// the source share one document and an edit to it shows in both.
        /// </summary>
        public ExternalService(ExternalService toCopy) : this()
        {
            ExternalServiceId = toCopy.ExternalServiceId;
            Name = toCopy.Name;
            EndPoint = toCopy.EndPoint;
            UserId = toCopy.UserId;
            Password = toCopy.Password;
            this.Configuration = toCopy.Configuration;
        }

		public int ExternalServiceId { get; set; }
        public XmlDocument Configuration { get; set; }

        public object Clone()
        {
            return new ExternalService(this);
        }
	}
}
