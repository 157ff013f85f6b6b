namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class ChangePaymentToPostpaidModel
    {
        public string AcctId { get; set; }
        public string AcctCode { get; set; }
        public string AcctStatus { get; set; }
        public string AcctName { get; set; }
        public AccountTitle Title { get; set; }
        public PersonName Name { get; set; }
        public string Email { get; set; }
        public string ServiceNum { get; set; }
        public decimal InitialBalance { get; set; }
        public decimal CreditLimit { get; set; }
        public string AcctPayMethod { get; set; }

        public enum AccountTitle
        {
            Mr = 1,
            Mrs = 2,
            Ms = 3
        }

        public class PersonName
        {
            public string FirstName { get; set; }
            public string MiddleName { get; set; }
            public string LastName { get; set; }
        }
    }
}
