/*
 * Holds an application for one vacancy: the applicant's name, email address and phone number,
 * their comments, and the CV, which arrives as an uploaded form file.
 */
using Microsoft.AspNetCore.Http;

namespace TorroRex.Entities.API.Models.CareerVacancyModels.Requests
{
    public class SubmitApplicationRequest
    {
        public int CareerVacancyId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailAddress { get; set; }
        public string PhoneNumber { get; set; }
        public string Comments { get; set; }
        public IFormFile CvFile { get; set; }
    }
}
