/*
 * Fills the named fields of a PDF stream from a dictionary and returns the result as a
 * MemoryStream.
 */
using System.Collections.Generic;
using System.IO;

namespace Zalrivel.Sitefinity.Utils.Pdf.Interfaces
{
    public interface IFormFiller
    {
        MemoryStream FillForm(Stream pdfStream, IDictionary<string, string> fields);
    }
}
