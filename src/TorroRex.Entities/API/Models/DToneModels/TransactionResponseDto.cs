/*
 * Flattens a transaction response: the parameterless constructor leaves everything unset, and the
 * other copies the ids and takes product, retail price and mobile number from nested parts, using
 * 0 or null where a part is missing; the response itself must not be null.
 */
using System;

namespace TorroRex.Entities.API.Models.DToneModels
{
    public class TransactionResponseDto
    {
        public TransactionResponseDto()
        {
        }

        public TransactionResponseDto(TransactionResponse response)
        {
            TransactionId = response.id;
            ExternalId = response.external_id;
            // Parses only the text before the first '-', ignoring case; a null message, or text
            // naming no value, leaves Status at its default of 0.
            Enum.TryParse(response.status?.message?.Split('-')[0], true, out TransactionStatus status);
            Status = status;
            ProductId = response.product?.id ?? 0;
            ProductName = response.product?.name;
            Price = response.prices?.retail?.amount ?? 0;
            Currency = response.prices?.retail?.unit;
            MobileNumber = response.credit_party_identifier?.mobile_number;
        }

        public long TransactionId { get; set; }
        public string ExternalId { get; set; }
        public TransactionStatus Status { get; set; }
        public long ProductId { get; set; }
        public string ProductName { get; set; }
        public decimal Price { get; set; }
        public string Currency { get; set; }
        public string MobileNumber { get; set; }
    }
}
