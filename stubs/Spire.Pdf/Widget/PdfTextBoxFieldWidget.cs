// Stand-in for Spire.Pdf's PdfTextBoxFieldWidget (Spire.Pdf is not served): a text field of a form, its value
// written as a Unicode PDF string through PdfSharpCore.
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.AcroForms;

namespace Spire.Pdf.Widget
{
    public class PdfTextBoxFieldWidget
    {
        private readonly PdfTextField _field;

        public PdfTextBoxFieldWidget(PdfTextField field)
        {
            _field = field;
        }

        public string Name => _field.Name;

        public string Text
        {
            get => _field.Elements.GetString(PdfAcroField.Keys.V);
            set => _field.Elements.SetValue(PdfAcroField.Keys.V, new PdfString(value ?? string.Empty, PdfStringEncoding.Unicode));
        }
    }
}
