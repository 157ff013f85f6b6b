// Stand-in for Spire.Pdf's PdfDocument (Spire.Pdf is not served): loads a PDF form, exposes its text fields and
// saves it, handing the work to PdfSharpCore.
using System;
using System.IO;
using PdfSharpCore.Pdf.IO;
using Spire.Pdf.Widget;

namespace Spire.Pdf
{
    public class PdfDocument : IDisposable
    {
        private PdfSharpCore.Pdf.PdfDocument _document;

        public PdfForm Form { get; private set; }

        public void LoadFromFile(string fileName)
        {
            _document = PdfReader.Open(fileName, PdfDocumentOpenMode.Modify);
            Form = new PdfFormWidget(_document.AcroForm);
        }

        public void SaveToFile(string fileName)
        {
            var directory = Path.GetDirectoryName(Path.GetFullPath(fileName));
            Directory.CreateDirectory(directory);
            _document.Save(fileName);
        }

        public void Dispose()
        {
            _document?.Dispose();
        }
    }
}
