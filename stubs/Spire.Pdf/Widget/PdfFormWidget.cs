// Stand-in for Spire.Pdf's PdfFormWidget (Spire.Pdf is not served): the form of a loaded document and its fields,
// read from the document's AcroForm through PdfSharpCore; viewers are asked to draw the filled values.
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.AcroForms;

namespace Spire.Pdf.Widget
{
    public class PdfFormWidget : PdfForm
    {
        public PdfFormWidget(PdfAcroForm acroForm)
        {
            FieldsWidget = new PdfFormFieldWidgetCollection();
            if (acroForm == null)
            {
                return;
            }
            acroForm.Elements.SetBoolean("/NeedAppearances", true);
            for (int i = 0; i < acroForm.Fields.Elements.Count; i++)
            {
                if (acroForm.Fields[i] is PdfTextField field)
                {
                    FieldsWidget.List.Add(new PdfTextBoxFieldWidget(field));
                }
            }
        }

        public PdfFormFieldWidgetCollection FieldsWidget { get; }
    }
}
