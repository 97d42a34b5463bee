/*
 * Fills a PDF's AcroForm fields from a name-to-value map with iTextSharp and returns a flattened
 * copy in a new memory stream.
 */
using System.Collections.Generic;
using System.IO;
using System.Web;
using Zalrivel.Sitefinity.Utils.Pdf.Interfaces;
using iTextSharp.text.pdf;

namespace Zalrivel.Sitefinity.Utils.Pdf
{
	public class FormFiller : IFormFiller
	{
		public MemoryStream FillForm(Stream pdfStream, IDictionary<string, string> fieldData)
		{
			PdfReader reader = new PdfReader(pdfStream);
			MemoryStream outputStream = new MemoryStream();

			PdfStamper stamper = new PdfStamper(reader, outputStream);

			AcroFields fields = stamper.AcroFields;

			LoadFields(fields, fieldData);

			// Flattening turns the filled fields into static page content, so the result can no
			// longer be edited as a form.
			stamper.FormFlattening = true;
			stamper.Writer.CloseStream = false; // needed to keep stream open after closing
			stamper.Close();

			// The stream is returned positioned after the written bytes, so callers reset Position
			// before reading.
			return outputStream;
		}

		private void LoadFields(AcroFields fields, IDictionary<string, string> fieldData)
		{
			foreach (var field in fieldData)
			{
				// Names the form does not contain are skipped without error.
				if (fields.Fields.ContainsKey(field.Key))
				{
					fields.SetField(field.Key, field.Value);
				}
			}
		}
	}
}
