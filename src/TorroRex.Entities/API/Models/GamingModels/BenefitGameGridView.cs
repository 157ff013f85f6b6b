/*
 * One row of a game list: its Id, name, date added and a count of benefits.
 */
using System;

namespace TorroRex.Entities.API.Models.GamingModels
{
    public class BenefitGameGridView
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public DateTime AddedDate { get; set; }
        public int BenefitsCount { get; set; }
    }
}
