/*
 * Flattens a SimOrderReportView into one spreadsheet row, with XlsFormat attributes giving each
 * column's header, position and, for the two dates, a date-time format. Enum fields become their
 * ToString names so the sheet holds readable text.
 */
using System;
using TorroRex.Entities.Attributes;

namespace TorroRex.Entities.API.Models.OrderModels
{
    public class OrderReportXlsModel
    {
        /// <summary>
        /// Order values run from 1 to 11 and give the column sequence.
        /// </summary>
        [XlsFormat(Header = "Order ID", Order = 1)]
        public string OrderId { get; set; }
        [XlsFormat(Header = "MSISDN", Order = 2)]
        public string MSISDN { get; set; }
        [XlsFormat(Header = "ICCID", Order = 3)]
        public string ICCID { get; set; }
        [XlsFormat(Header = "Customer", Order = 4)]
        public string CustomerName { get; set; }
        [XlsFormat(Header = "Contact number", Order = 5)]
        public string PhoneNumber { get; set; }
        [XlsFormat(Header = "E-mail", Order = 6)]
        public string Email { get; set; }
        [XlsFormat(Header = "SIM type", Order = 7)]
        public string SimType { get; set; }
        [XlsFormat(Header = "Delivery", Order = 8)]
        public string DeliveryType { get; set; }
        [XlsFormat(Header = "Payment", Order = 9)]
        public string PaymentStatus { get; set; }
        [XlsFormat(Header = "Ordered", Format = "yyyy-mm-dd hh:mm", Order = 10)]
        public DateTime OrderDate { get; set; }
        [XlsFormat(Header = "Activated", Format = "yyyy-mm-dd hh:mm", Order = 11)]
        public DateTime? ActivationDate { get; set; }

        public OrderReportXlsModel(SimOrderReportView view)
        {
            OrderId = view.OtoOrderId;
            MSISDN = view.MSISDN;
            ICCID = view.ICCID;
            // Joining then trimming drops a stray space when one name is missing: FirstName "X"
            // with a null LastName gives "X", and both null give an empty string.
            CustomerName = $"{view.FirstName} {view.LastName}".Trim();
            PhoneNumber = view.PhoneNumber;
            Email = view.Email;
            SimType = view.SimType.ToString();
            DeliveryType = view.DeliveryType.ToString();
            // PaymentStatus is nullable, so the null-conditional leaves this cell null rather than
            // throwing when no payment status is recorded.
            PaymentStatus = view.PaymentStatus?.ToString();
            OrderDate = view.AddedDate;
            ActivationDate = view.ActivationDateTime;
        }
    }
}
