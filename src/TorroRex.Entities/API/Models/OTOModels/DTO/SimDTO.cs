/*
 * Describes one SIM attached to a client or order and can be built from four sources: a
 * purchased-SIM row, an extra-SIM order, an extra-SIM info record or a SIM info response. Each
 * constructor fills a different subset of fields and leaves the rest at their defaults.
 */
using TorroRex.Entities.API.Models.EsimInformation;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.OTOModels.DTO
{
    public class SimDTO
    {
        public int Id { get; set; }
        public bool IsPrimarySim { get; set; }
        public int? OrderId { get; set; }
        public int? ClientId { get; set; }
        public string MSISDN { get; set; }
        public string ICCID { get; set; }
        public SimType? SimType { get; set; }
        public bool IsPrimary { get; set; }
        public bool PrimarySimExist { get; set; }
        public bool IsActive { get; set; }

        public SimDTO()
        {
        }

        /// <summary>
        /// isPrimary picks between the row's main fields and its ExtraSim fields; a primary SIM is
        /// always active, an extra one only when ExtraSimActivationStatus is Activated, and Id and
        /// IsPrimarySim stay unset.
        /// </summary>
        public SimDTO(PurchasedSim order, bool isPrimary = false, bool primarySimExist = false)
        {
            OrderId = order.OrderId;
            IsPrimary = isPrimary;
            PrimarySimExist = primarySimExist;
            MSISDN = isPrimary ? order.MSISDN : order.ExtraSimMSISDN;
            ICCID = isPrimary ? order.ICCID : order.ExtraSimICCID;
            SimType = isPrimary ? order.SimType : order.ExtraSimType;
            IsActive = isPrimary || order.ExtraSimActivationStatus == SimActivationStatus.Activated;
        }

        /// <summary>
        /// Sets IsPrimarySim and IsPrimary to the same flag, while activity depends only on
        /// ActivationStatus, even for a primary SIM.
        /// </summary>
        public SimDTO(ExtraSimOtoOrder sim, bool isPrimarySim)
        {
            Id = sim.Id;
            OrderId = sim.OtoOrderId;
            MSISDN = sim.Msisdn;
            ICCID = sim.ICCID;
            SimType = sim.SimType;
            IsPrimarySim = isPrimarySim;
            IsPrimary = isPrimarySim;
            IsActive = sim.ActivationStatus == SimActivationStatus.Activated;
        }

        public SimDTO(ExtraSIMInfo sim, int clientId, bool isPrimary)
        {
            ClientId = clientId;
            MSISDN = sim.MSISDN;
            ICCID = sim.ICCID;
            // An IsESIM value of exactly 1 means Esim; any other value, such as 0 or 2, becomes
            // Psim.
            SimType = sim.IsESIM == 1 ? Enums.SimType.Esim : Enums.SimType.Psim;
            IsPrimary = isPrimary;
        }

        /// <summary>
        /// The MSISDN comes from the caller rather than from the response, and the eSIM flag is
        /// mapped the same way as above.
        /// </summary>
        public SimDTO(SimInfoResponse sim, int clientId, string msisdn, bool isPrimary)
        {
            ClientId = clientId;
            MSISDN = msisdn;
            ICCID = sim.ICCID;
            SimType = sim.IsESIM == 1 ? Enums.SimType.Esim : Enums.SimType.Psim;
            IsPrimary = isPrimary;
        }
    }
}
