/*
 * Mail whose subject is the data's Title and whose body is its Direction, both used unchanged and
 * unencoded in every language. Sending falls to the base Send overloads.
 */
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.Enums;
using System;

namespace TorroRex.Services.Strategies.Email
{
    public class CheckHealthReportEmailStrategy : BaseEmailStrategy<CheckHealthReportEmailData>
    {
        public CheckHealthReportEmailStrategy(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public override string GetContent(ServiceLanguage language, CheckHealthReportEmailData emailData)
        {
            return emailData.Direction;
        }

        public override string Subject(ServiceLanguage language, CheckHealthReportEmailData emailData)
        {
            return emailData.Title;
        }
    }
}
