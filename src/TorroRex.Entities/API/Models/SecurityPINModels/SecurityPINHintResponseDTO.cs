/*
 * Wraps a PIN hint text that is supplied through the constructor.
 */
namespace TorroRex.Entities.API.Models.SecurityPINModels
{
    public class SecurityPINHintResponseDTO
    {
        public string PINCodeHint { get; set; }

        public SecurityPINHintResponseDTO(string pinCodeHint)
        {
            PINCodeHint = pinCodeHint;
        }
    }
}
