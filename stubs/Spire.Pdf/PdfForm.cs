// Stand-in for Spire.Pdf's PdfForm (Spire.Pdf is not served): the interactive form of a loaded document.
namespace Spire.Pdf
{
    public class PdfForm
    {
    }
}
