/*
 * A balance transfer from one client and number to another, with the amount and fees as decimals.
 */
namespace TorroRex.Entities.Database.Models
{
    public class BalanceTransfer
    {
        public int Id { get; set; }
        public int TransferorClientId { get; set; }
        public string TransferorMsisdn { get; set; }
        /// <summary>
        /// The receiving client id is nullable, so a transfer can name a number that has no client
        /// row.
        /// </summary>
        public int? TransfereeClientId { get; set; }
        public string TransfereeMsisdn { get; set; }
        public decimal Amount { get; set; }
        public decimal Fees { get; set; }

        public BalanceTransfer()
        {
        }

        /// <summary>
        /// Copies its arguments as given; Id is left at zero.
        /// </summary>
        public BalanceTransfer(int transferorClientId, string transferorMsisdn, int? transfereeClientId, string transfereeMsisdn, decimal amount, decimal fees)
        {
            TransferorClientId = transferorClientId;
            TransferorMsisdn = transferorMsisdn;
            TransfereeClientId = transfereeClientId;
            TransfereeMsisdn = transfereeMsisdn;
            Amount = amount;
            Fees = fees;
        }
    }
}
