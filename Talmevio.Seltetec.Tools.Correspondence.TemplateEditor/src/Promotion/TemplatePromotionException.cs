/*
 * An exception that carries a list of PromotionErrorDetail entries with its message; GetObjectData
 * writes the list under the key "errors" and the serialization constructor reads it back.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion
{
    public class TemplatePromotionException : Exception
    {
        public IEnumerable<PromotionErrorDetail> ErrorDetails
        {
            // AsReadOnly wraps the list so callers cannot change it; constructors given no details
            // leave it empty rather than null.
            get { return errorDetails.AsReadOnly(); }
        }

        private List<PromotionErrorDetail> errorDetails = new List<PromotionErrorDetail>();

        public TemplatePromotionException(string message, IEnumerable<PromotionErrorDetail> details)
            : base(message)
        {
            // AddRange copies the details, so later changes to the caller's sequence do not reach
            // this exception; a null sequence throws.
            this.errorDetails.AddRange(details);
        }

        public TemplatePromotionException(string message)
            : base(message)
        {
        }

        public TemplatePromotionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public TemplatePromotionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The key must match the one written in GetObjectData for the details to survive
            // serialization.
            errorDetails = info.GetValue("errors", typeof(List<PromotionErrorDetail>)) as List<PromotionErrorDetail>;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("errors", this.errorDetails);
        }
    }
}
