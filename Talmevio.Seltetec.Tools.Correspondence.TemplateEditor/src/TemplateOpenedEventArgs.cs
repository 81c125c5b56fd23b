using System;

using Microsoft.Office.Interop.Word;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor
{
	/// <summary>
	/// Carries the opened template together with its Word document; the setters are internal, so
	/// only this assembly can change them after construction.
	/// </summary>
	public class TemplateOpenedEventArgs : EventArgs
	{
		/// <summary>
		/// The template that was opened.
		/// </summary>
		public ITemplateRecord Template { get; internal set; }

		/// <summary>
		/// The instance of the document in Word.
		/// </summary>
		public Microsoft.Office.Interop.Word.Document Document { get; internal set; }

		/// <summary>
		/// Initializes a new instance of <see cref="TemplateOpenedEventArgs"/>.
		/// </summary>
		/// <param name="template">The template that was opened.</param>
		/// <param name="document">The instance of the document in Word.</param>
		public TemplateOpenedEventArgs(ITemplateRecord template, Microsoft.Office.Interop.Word.Document document)
		{
			this.Template = template;
			this.Document = document;
		}
	}
}
