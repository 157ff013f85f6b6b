/*
 * E-contract PDF output built from the same contract, plan, client, address, order, citizenship
 * and nationality inputs. One method returns a FileStream, and the other returns nothing.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using System.IO;

namespace TorroRex.Services.Services.Contracts
{
    public interface IPdfService
    {
        FileStream GetEContractPdfData(ServiceLanguage language, EContract contract, PrimaryPlan plan, Client client,
            ClientAddress address, OtoOrder order, bool isCitizen, Nationality nationality);

        void GenerateEContractPdf(ServiceLanguage language, EContract contract, PrimaryPlan plan, Client client,
            ClientAddress address, OtoOrder order, bool isCitizen, Nationality nationality);
    }
}
