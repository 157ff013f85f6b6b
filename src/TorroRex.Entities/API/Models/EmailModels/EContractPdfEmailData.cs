/*
 * Email data pairing a client with a file stream for an e-contract PDF.
 */
namespace TorroRex.Entities.API.Models.EmailModels
{
    public class EContractPdfEmailData
    {
        public System.IO.FileStream EContractPdf { get; set; }
        public TorroRex.Entities.Database.Models.Client Client { get; set; }
    }
}
