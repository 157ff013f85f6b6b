/*
 * Presents a port-in request with the name of its current operator in the caller's language, along
 * with the id, MSISDN, status, MNP status and request time.
 */
using System;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.Portability
{
    public class PortInApplicationDTO
    {
        public int Id { get; set; }
        public string MSISDN { get; set; }
        public int CurrentOperatorId { get; set; }
        public string CurrentOperator { get; set; }
        public NumberPortingStatus Status { get; set; }
        public MNPStatus? MNPStatus { get; set; }
        public DateTime RequestedAt { get; set; }

        /// <summary>
        /// request is read with no null check, so a null request throws.
        /// </summary>
        public PortInApplicationDTO(PortInRequest request, Operator currentOperator, ServiceLanguage language)
        {
            Id = request.Id;
            MSISDN = request.MSISDN;
            CurrentOperatorId = request.CurrentOperatorId;
            // Arabic picks NameAR and any other language NameEN; a null operator leaves the name
            // null, while CurrentOperatorId still comes from the request.
            CurrentOperator = language == ServiceLanguage.Arabic ? currentOperator?.NameAR : currentOperator?.NameEN;
            Status = request.Status;
            MNPStatus = request.MNPStatus;
            RequestedAt = request.RequestedAt;
        }
    }
}
