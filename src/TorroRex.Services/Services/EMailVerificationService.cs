/*
 * Checks that an email verification request carries an address, then passes that address and the
 * chosen language to the OTP code service, which sends the verification code.
 */
using System;
using System.Threading.Tasks;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using TorroRex.Entities.API.Models.Auth.Mobile;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;

namespace TorroRex.Services.Services
{
    public class EMailVerificationService : BaseService, IEmailVerficationService
    {
        private readonly IOTPCodeService _otpCodeService;
        private readonly IClientRepository _clientRepository;

        public EMailVerificationService(IServiceProvider services) : base(services)
        {
            _otpCodeService = services.GetOTPCodeService();
            _clientRepository = services.GetClientRepository();
        }

        /// <summary>
        /// Throws KSAException with InvalidRequest for a null request and InvalidEmail for a null
        /// or empty address. Only emptiness is tested, so a string of spaces reaches the OTP
        /// service unchanged.
        /// </summary>
        public async Task SendConfirmationOTP(EmailVerify emailVerify, ServiceLanguage language)
        {
            if (emailVerify == null)
            {
                throw new KSAException(KSAExceptionCode.General.InvalidRequest);
            }

            if (string.IsNullOrEmpty(emailVerify.Email))
                throw new KSAException(KSAExceptionCode.Client.InvalidEmail);

            await _otpCodeService.SendEmailVerificationCode(language, emailVerify.Email);

        }
    }
}
