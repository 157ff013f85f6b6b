/*
 * eSIM installation text in English and Arabic for one DeviceType, with added and modified audit
 * fields.
 */
using System;
using TorroRex.Entities.Enums;
using TorroRex.Entities.API.Models.ESimInstallationInstructionModels;

namespace TorroRex.Entities.Database.Models
{
    public class ESimInstallationInstruction
    {
        public int Id { get; set; }
        public string TextEN { get; set; }
        public string TextAR { get; set; }
        public DeviceType DeviceType { get; set; }
        public int? AddedBy { get; set; }
        public DateTime AddedDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }

        public ESimInstallationInstruction()
        {
        }

        /// <summary>
        /// Copies both texts and the device type from the request and stamps AddedDate with the UTC
        /// time. AddedBy may be null, ModifiedBy and ModifiedDate stay null, and Id stays 0.
        /// </summary>
        public ESimInstallationInstruction(CreateESimInstallationInstructionRequestDTO request, int? userId)
        {
            TextEN = request.TextEN;
            TextAR = request.TextAR;
            DeviceType = request.DeviceType;
            AddedBy = userId;
            AddedDate = DateTime.UtcNow;
        }
    }
}
