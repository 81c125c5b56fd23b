namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor
{
    /// <summary>
    /// Legacy options from old $LETTER1
    /// </summary>
    public class TemplateLegacyOptions
    {
        /// <summary>
        /// How many hours to retain the spool file
        /// </summary>
        public int SpoolRetainHours { get; set; }

        /// <summary>
        /// Is this a system domain item
        /// </summary>
        public bool System { get; set; }

        /// <summary>
        /// Return requests are expected
        /// </summary>
        public bool ReturnExpected { get; set; }

        /// <summary>
        /// How many days to wait to request a return
        /// </summary>
        public int ReturnDays { get; set; }

        /// <summary>
        /// Requires and external document
        /// </summary>
        public bool ExternalDocument { get; set; }
    }
}
