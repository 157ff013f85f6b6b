// Stand-in for Spire.Pdf's PdfFormFieldWidgetCollection (Spire.Pdf is not served): the fields of a form.
using System.Collections;

namespace Spire.Pdf.Widget
{
    public class PdfFormFieldWidgetCollection
    {
        public ArrayList List { get; } = new ArrayList();
    }
}
