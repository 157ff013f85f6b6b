/*
 * Semati login request: the base API key plus the employee id, operator TCN, user name and
 * password.
 */
namespace TorroRex.Entities.Database.Models.Semati.LoginService
{
    public class LoginServiceRequest : BaseSematiRequest
    {
        public string EmployeeId { get; set; }
        public string OperatorTCN { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
