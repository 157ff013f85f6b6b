/*
 * Person details returned by the individual service: four name parts, a second set of four with
 * the Tr prefix, and the gender. The birthdate is kept as a string, so it must be parsed before
 * any date arithmetic.
 */
namespace TorroRex.Entities.Database.Models.Semati.IndividualService
{
    public class PersonResponseModel
    {
        public string First { get; set; }
        public string Father { get; set; }
        public string Grandfather { get; set; }
        public string Family { get; set; }
        public string TrFirst { get; set; }
        public string TrFather { get; set; }
        public string TrGrandfather { get; set; }
        public string TrFamily { get; set; }
        public string Gender { get; set; }
        public string Birthdate { get; set; }
    }
}
