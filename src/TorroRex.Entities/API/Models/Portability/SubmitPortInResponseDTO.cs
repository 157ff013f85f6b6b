namespace TorroRex.Entities.API.Models.Portability
{
    public class SubmitPortInResponseDTO
    {
        public int OrderId { get; set; }
        public bool ActivationSuccessfull { get; set; }
        public string Operator { get; set; }
    }
}
