/*
 * Wraps available numbers as a list; the constructor enumerates the given sequence once through
 * ToList, so a deferred query runs here.
 */
using System.Collections.Generic;
using System.Linq;

namespace TorroRex.Entities.API.Models.MappingModels
{
    public class QueryAvailableNumbersDTO
    {
        public List<long> AvailableNumbers { get; set; }

        public QueryAvailableNumbersDTO(IEnumerable<long> availableNumbers)
        {
            AvailableNumbers = availableNumbers.ToList();
        }
    }
}
