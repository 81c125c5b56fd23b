/*
 * Carries the outcome of handling a request: either a DataSet result or a SeltetecError, plus a
 * tree of child responses. The Result and ResultError setters each clear the other, so a response
 * set through them holds at most one. Custom serialization writes the result wrapped in a
 * DataSetMarshaller, the error as a Base64 string of its own BinaryFormatter bytes, and the
 * children as they are; the deserialization constructor reads those same three keys back. ToList
 * flattens the tree depth first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace Talmevio.Seltetec.Common
{
	/// <summary>
	/// Summary description for Response.
	/// </summary>
	[Serializable]
	public class SeltetecResponse : ICloneable, ISerializable
    {
        #region serialization
        #region ISerializable implementation
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // A null result is written as null, which the deserialization constructor maps back to
            // null.
            info.AddValue("result", result != null ? new DataSetMarshaller(result) : null);

            if (this.resultError != null)
            {
                BinaryFormatter bf = new BinaryFormatter();

                MemoryStream ms = null;
                try
                {
                    ms = new MemoryStream();

                    // The error is tried as it is first; if any part of it cannot be serialized,
                    // the catch discards the partly written stream and writes the
                    // SafeSeltetecError chain built by CleanException instead.
                    try
                    {
                        bf.Serialize(ms, this.resultError);
                    }
                    catch
                    {
                        ms.Close();
                        ms = new MemoryStream();

                        Exception safeEx = CleanException(resultError);

                        bf.Serialize(ms, safeEx);
                    }

                    // The bytes travel as a Base64 string, so this key always holds a string and
                    // the constructor decodes it itself.
                    string serError = Convert.ToBase64String(ms.GetBuffer());

                    info.AddValue("resultError", serError);
                }
                finally
                {
                    if (ms != null)
                    {
                        ms.Close();
                    }
                }
            }
            else
            {
                // An empty string marks that there is no error; the deserialization constructor
                // tests for exactly this value.
                info.AddValue("resultError", "");
            }
            info.AddValue("childResponses", this.childResponses);
        }

        /// <summary>
        /// Strips exceptions of their internals so that they 
        /// can be serialized, as exceptions are pretty much only
        /// serializable through reflection.
        /// </summary>
        /// <param name="ex">Exception to be made serializeable</param>
        /// <returns>Clone of exception with only its public memebers copied to the new ex.</returns>
        private Exception CleanException(Exception ex)
        {
            if (ex != null)
            {
                // Recurses down the InnerException chain so each level becomes a
                // SafeSeltetecError; for example an InvalidOperationException with message "bad
                // state" becomes "'InvalidOperationException': bad state", with its stack trace
                // kept as text.
                return new SafeSeltetecError("'" + ex.GetType().Name + "': " + ex.Message, CleanException(ex.InnerException), ex.StackTrace);
            }

            return null;
        }

        #endregion // ISerializable implementation
        #endregion // serialization

        #region Class members
        #region private data members
        private DataSet result;
        private SeltetecError resultError;
        private SeltetecResponseCollection childResponses = new SeltetecResponseCollection();

        #endregion private data members

        #region constructors
        /// <summary>
        /// Deserialization constructor.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public SeltetecResponse(SerializationInfo info, StreamingContext context)
        {
            // Work around bug in CLR where derived types are serialized
            // as base type. The result is read as an object and then
            // checked for each supported type.

            object result = info.GetValue("result", typeof(object));
            // The result may arrive as a plain DataSet or wrapped in a DataSetMarshaller; any
            // other non-null type throws InvalidCastException.
            if (result is DataSet)
            {
                this.result = (DataSet)result;
            }
            else if (result is DataSetMarshaller)
            {
                this.result = ((DataSetMarshaller)result).DataSet;
            }
            else if (result == null)
            {
                this.result = null;
            }
            else
            {
                throw new InvalidCastException(string.Format("Could not cast result to '{0}' or '{1}'.",
                    typeof(DataSet).FullName,
                    typeof(DataSetMarshaller).FullName));
            }

            // Workaround to work around bug in CLR which sometimes muddles internal error.
            string resultString = (string)info.GetValue("resultError", typeof(string));
            if (resultString != "")
            {
                using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(resultString)))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    try
                    {
                        // A SeltetecError is kept as is; a SafeSeltetecError, which GetObjectData
                        // writes when the real error would not serialize, becomes a SeltetecError
                        // with Business category and code -999, keeping its message and inner
                        // exception. Any other type leaves resultError null.
                        object rawResult = bf.Deserialize(ms);
                        this.resultError = rawResult as SeltetecError;
                        if(this.resultError == null)
                        {
                            SafeSeltetecError safeError = rawResult as SafeSeltetecError;
                            if (safeError != null)
                            {
                                this.resultError = new SeltetecError(safeError.Message, safeError.InnerException, SeltetecErrorCategory.Business, -999);
                            }
                        }
                    }
                    catch (SerializationException ex)
                    {
                        // Only SerializationException is caught here; a malformed Base64 string
                        // throws FormatException from the decode above, which sits outside this
                        // try.
                        this.resultError = new SeltetecError("Failure to deserialize response error.", ex, SeltetecErrorCategory.System, -999);
                    }
                }
            }
            else
            {
                this.resultError = null;
            }


            this.childResponses = (SeltetecResponseCollection)info.GetValue("childResponses", typeof(SeltetecResponseCollection));
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public SeltetecResponse()
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="toCopy">The response being copied.</param>
        public SeltetecResponse(SeltetecResponse toCopy)
        {
            if (toCopy.Result != null)
            {
                // DataSet.Copy copies structure and data, so the new response can change its
                // DataSet without touching the source.
                this.result = toCopy.Result.Copy();
            }
            else
            {
                this.result = null;
            }
            // The error object is shared, not copied.
            this.resultError = toCopy.resultError;
            // The collection copy constructor clones each child response, so the whole child tree
            // is copied recursively.
            this.childResponses = toCopy.childResponses == null ? null : new SeltetecResponseCollection(toCopy.childResponses);
        }
        #endregion
        //---------------------------------------------------------------------
        #region public properties
        public DataSet Result
        {
            get
            {
                return result;
            }
            set
            {
                result = value;
                // Clears the error so that, after this setter runs, Result and ResultError do not
                // both hold values.
                resultError = null;
            }
        }

        public SeltetecError ResultError
        {
            get
            {
                return resultError;
            }
            set
            {
                resultError = value;
                // The same exclusion the other way: recording an error drops the result.
                result = null;
            }
        }

        public SeltetecResponseCollection ChildResponses
        {
            get
            {
                return this.childResponses;
            }
            set
            {
                this.childResponses = value;
            }
        }

        #endregion
        //---------------------------------------------------------------------
        #region ICloneable Members

        public object Clone()
        {
            return new SeltetecResponse(this);
        }

        #endregion
        #endregion
        //---------------------------------------------------------------------
        public List<SeltetecResponse> ToList()
        {
            List<SeltetecResponse> result = new List<SeltetecResponse>();

            result.Add(this);
            // Pre-order depth-first walk: for A with children B and C, where B has child D, the
            // list is A, B, D, C. A null ChildResponses, which the setter and copy constructor
            // allow, makes this loop throw NullReferenceException.
            foreach (SeltetecResponse resp in this.ChildResponses)
            {
                result.AddRange(resp.ToList());
            }

            return result;
        }
	}
}
