/*
 * Captures an exception for the system audit log at the moment the request is built: its message
 * and stack trace, the message and trace of each nested inner exception, the current call stack
 * and the local time. The constructor copies these into strings, so later changes to the exception
 * do not reach the log. LogXml turns them, together with the non-empty context properties from
 * LogRequest, into an ExceptionEvent XML document on each read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;

namespace Talmevio.Seltetec.Audit.Common.MessageBody
{
    [Serializable]
    public class ExceptionEventRequest : LogRequest
    {
        //exception message of ex
        private string exceptionMessage;
        //stack trace of ex
        private string exceptionStackTrace;
        //inner exceptions of ex, including a list of ex.message strings
        private List<string> innerExceptions;
        //inner exception stack traces and ex.StackTrace strings
        private List<string> innerStackTraces;
        //full stack trace that lead to this exception. This should include the class that threw the exception and the function containing the Logging.Log(ex) call
        private string fullStackTrace;

        private DateTime timeStamp;

        /// <summary>
        /// ex must be non-null, since its Message is read right away.
        /// </summary>
        public ExceptionEventRequest(Guid id, Exception ex, int seltetecDomainId, int seltetecUserId, Dictionary<string, string> contextProperties)
            : base(id, seltetecDomainId, seltetecUserId, contextProperties)
        {
            this.exceptionMessage = ex.Message;
            this.exceptionStackTrace = ex.StackTrace;

            //collect inner exception objects
            this.innerExceptions = new List<string>();
            this.innerStackTraces = new List<string>();
            // Walks the InnerException chain from the outermost inner exception inward and adds to
            // both lists on each step, so index i in each list refers to the same exception. A
            // chain of two inner exceptions gives two entries in each list.
            if (ex.InnerException != null)
            {
                Exception inner = ex.InnerException;
                while (inner != null)
                {
                    this.innerExceptions.Add(inner.Message);
                    this.innerStackTraces.Add(inner.StackTrace);
                    inner = inner.InnerException;
                }
            }

            // Skips the first three frames of the current stack, counting this constructor as the
            // first, so the trace starts further up the call chain.
            StackTrace st = new StackTrace(3);
            this.fullStackTrace = st.ToString();

            // This local time is kept apart from the base TimeStamp, which is not set here.
            this.timeStamp = DateTime.Now;

        }

        /// <summary>
        /// Gets/Sets Exception Message
        /// </summary>
        public string ExceptionMesage
        {
            get { return exceptionMessage; }
            set { this.exceptionMessage = value; }
        }

        /// <summary>
        /// Gets/Sets Exception Details
        /// </summary>
        public string ExceptionStackTrace
        {
            get { return exceptionStackTrace; }
            set { this.exceptionStackTrace = value; }
        }

        public override AuditLogTypeEnum AuditLogType
        {
            get
            {
                return AuditLogTypeEnum.System;
            }
        }

        public override string Action
        {
            get
            {
                return "ExceptionEvent";
            }
        }

        public override string Category
        {
            get
            {
                return "SystemEventAudit";
            }
        }

        public override string LogXml
        {
            get
            {
                return this.FormatXml();
            }
        }

        /// <summary>
        /// The layout is Log &gt; ExceptionEvent &gt; TimeStamp, Exception (Message, StackTrace,
        /// Context), then one InnerException for each nested exception, then FullStackTrace. Empty
        /// messages and traces get placeholder text, which the writer escapes as "&amp;lt;Empty
        /// Message&amp;gt;".
        /// </summary>
        private string FormatXml()
        {
            System.IO.StringWriter writer = new System.IO.StringWriter();
            System.Xml.XmlTextWriter xmlWriter = new System.Xml.XmlTextWriter(writer);

            xmlWriter.WriteStartElement("Log");

            xmlWriter.WriteStartElement("ExceptionEvent");

            xmlWriter.WriteElementString("TimeStamp", this.timeStamp.ToString());

            xmlWriter.WriteStartElement("Exception");

            //exception message
            xmlWriter.WriteElementString("Message", (String.IsNullOrEmpty(this.exceptionMessage) ? "<Empty Message>" : this.exceptionMessage));
            //exception trace
            xmlWriter.WriteElementString("StackTrace", (String.IsNullOrEmpty(this.exceptionStackTrace) ? "<Empty StackTrace>" : this.exceptionStackTrace));

            //context
            if (this.ContextProperties != null)
            {
                xmlWriter.WriteStartElement("Context");

                // Entries whose value is null or empty are skipped, so a dictionary whose values
                // are all empty still yields an empty Context element.
                foreach (string key in this.ContextProperties.Keys)
                {
                    //Keys with an empty value are not logged
                    string value;
                    this.ContextProperties.TryGetValue(key, out value);

                    if (!String.IsNullOrEmpty(value))
                    {
                        xmlWriter.WriteStartElement("Key");
                        xmlWriter.WriteStartAttribute("Name");
                        xmlWriter.WriteValue(key);
                        xmlWriter.WriteEndAttribute();

                        xmlWriter.WriteStartAttribute("Value");
                        xmlWriter.WriteValue(value); 
                        xmlWriter.WriteEndAttribute();

                        xmlWriter.WriteEndElement();
                    }
                }

                xmlWriter.WriteEndElement();
            }

            xmlWriter.WriteEndElement();

            //iterate over inner exceptions and inners traces if they exist
            for (int i = 0; i < innerExceptions.Count; i++)  //count of both lists should always equal
            {
                // The two lists are filled together only in the constructor, so
                // innerStackTraces[i] exists for each innerExceptions[i].
                string innerException = innerExceptions[i];
                string innerTrace = innerStackTraces[i];

                xmlWriter.WriteStartElement("InnerException");
                //inner exception message
                xmlWriter.WriteElementString("Message", (String.IsNullOrEmpty(innerException) ? "<Empty Message>" : innerException));
                //inner stacktrace
                xmlWriter.WriteElementString("StackTrace", (String.IsNullOrEmpty(innerTrace) ? "<Empty StackTrace>" : innerTrace));
                xmlWriter.WriteEndElement();
            }

            //lastly, full stack trace.
            xmlWriter.WriteElementString("FullStackTrace", this.fullStackTrace);

            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();

            // Close flushes the XML writer into the StringWriter, and ToString still returns the
            // buffered text after the StringWriter is disposed.
            xmlWriter.Close();
            writer.Dispose();

            return writer.ToString();
        }
    }
}
