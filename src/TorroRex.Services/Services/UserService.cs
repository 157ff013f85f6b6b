/*
 * Manages administrator accounts: password changes, the password-reset token flow, creating and
 * editing administrators, and syncing their permission claims. Password reset works in three
 * steps: RequestPasswordReset stores a one-hour token on the user row, GetResetTokenStatus checks
 * that token, and ResetPassword uses it and then clears it. Editing and adding administrators run
 * inside a TransactionSession unit of work at ReadCommitted isolation. Claim changes go through
 * UpdateUserClaims, which uses either the transaction's repository or the default one, as
 * GetUserClaimRepository picks. AddAdministrator commits first and then requests a password reset
 * for the new address.
 */
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.Auth;
using TorroRex.Entities.API.Models.UserModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorroRex.Common.Extensions;
using TorroRex.Common.Helpers;

namespace TorroRex.Services.Services
{
    public class UserService : BaseService, IUserService
    {
        private readonly IUserRepository _userRepository;
        private readonly ISessionTokenService _sessionTokenService;
        private readonly IPasswordService _passwordService;
        private readonly IUserClaimRepository _userClaimRepository;
        /// <summary>
        /// Maps each write claim to the view claim it requires. For example, a permission set of
        /// {ClientWrite} is rejected, while {ClientWrite, ClientView} is accepted.
        /// </summary>
        private readonly Dictionary<AdminClaimType, AdminClaimType> ClaimPairs = new Dictionary<AdminClaimType, AdminClaimType>
        {
        { AdminClaimType.AdminWrite, AdminClaimType.AdminView },
        { AdminClaimType.ClientWrite, AdminClaimType.ClientView },
        { AdminClaimType.ConsumptionWrite, AdminClaimType.ConsumptionView },
        };

        /// <summary>
        /// Each repository and service is resolved once here. The same provider is kept by the base
        /// class as _services, which later builds each TransactionSession.
        /// </summary>
        public UserService(IServiceProvider services) : base(services)
        {
            _userRepository = services.GetUserRepository();
            _sessionTokenService = services.GetSessionTokenService();
            _passwordService = services.GetPasswordService();
            _userClaimRepository = services.GetUserClaimRepository();
        }

        /// <summary>
        /// The cheap input checks run before any database read, in this order: old differs from
        /// new, new equals repeat, then the strength rule. Only after those does it load the user
        /// and verify the old password.
        /// </summary>
        public async Task ChangePassword(ChangePasswordDTO changePasswordDto, int userId)
        {
            if (changePasswordDto.OldPassword == changePasswordDto.NewPassword)
            {
                throw new KSAException(KSAExceptionCode.General.PasswordsCannotMatch_10112);
            }

            if (changePasswordDto.NewPassword != changePasswordDto.RepeatPassword)
            {
                throw new KSAException(KSAExceptionCode.General.PasswordsDontMatch_10110);
            }

            if (!changePasswordDto.NewPassword.PasswordMeetsRequirements())
            {
                throw new KSAException(KSAExceptionCode.General.InvalidPassword_10111);
            }

            var user = await _userRepository.Get(userId);
            // The stored hash is salted with user.Guid, so the old password must be checked with
            // the same Guid.
            if (!_passwordService.ValidatePassword(changePasswordDto.OldPassword, user.Guid, user.Password))
            {
                throw new KSAException(KSAExceptionCode.General.InvalidPassword_10102);
            }

            // The new password is hashed with the user's existing Guid, so later ValidatePassword
            // calls keep working with that salt.
            user.Password = _passwordService.HashPassword(changePasswordDto.NewPassword, user.Guid);

            await _userRepository.Update(user);
        }

        /// <summary>
        /// Returns true only when the token is non-blank, matches a user and has not passed its
        /// expiration. Every failure gives false rather than an exception.
        /// </summary>
        public async Task<bool> GetResetTokenStatus(ResetTokenModel resetTokenModel)
        {
            if(string.IsNullOrWhiteSpace(resetTokenModel.ResetToken))
            {
                return false;
            }

            var user = await _userRepository.Get(resetTokenModel.ResetToken);
            if(user == null)
            {
                return false;
            }

            if (user.PasswordResetTokenExpiration < DateTime.UtcNow)
            {
                    return false;
            }

        return true;


        }

        /// <summary>
        /// An invalid email format throws, but an unknown address returns silently, so the caller
        /// cannot tell whether the account exists.
        /// </summary>
        public async Task RequestPasswordReset(string email)
        {
            email = email.Trim();
            var validate = email.IsValidEmail();
            if (!validate)
            {
                throw new KSAException(KSAExceptionCode.User.InvalidEmailFormat_21001);
            }

            var user = await _userRepository.Get(email, true);
            if (user == null)
            {
                return;
            }

            bool tokenExists = !string.IsNullOrWhiteSpace(user.PasswordResetToken);
            bool tokenExpired = user.PasswordResetTokenExpiration.HasValue
                && user.PasswordResetTokenExpiration.Value < DateTime.UtcNow;

            // An existing unexpired token is kept. For example, a token issued at 10:00 expires at
            // 11:00. A request at 10:30 leaves it unchanged, while a request at 11:15 replaces it
            // with a new token expiring at 12:15.
            if (!tokenExists || tokenExpired)
            {
                var token = Guid.NewGuid().ToString();
                user.PasswordResetToken = token;
                user.PasswordResetTokenExpiration = DateTime.UtcNow.AddHours(1);

                await _userRepository.Update(user);
            }
        }

        /// <summary>
        /// A blank, unknown or expired token all raise the same UserNotFound code, so these cases
        /// look identical to the caller.
        /// </summary>
        public async Task ResetPassword(ResetPasswordModel resetPasswordModel)
        {
            if (string.IsNullOrWhiteSpace(resetPasswordModel.ResetToken))
            {
                throw new KSAException(KSAExceptionCode.User.UserNotFound_21000);
            }

            var user = await _userRepository.Get(resetPasswordModel.ResetToken);

            if(user == null)
            {
                throw new KSAException(KSAExceptionCode.User.UserNotFound_21000);
            }

            if (user.PasswordResetTokenExpiration < DateTime.UtcNow)
            {
                throw new KSAException(KSAExceptionCode.User.UserNotFound_21000);
            }

            if (resetPasswordModel.Password != resetPasswordModel.RepeatPassword)
            {
                throw new KSAException(KSAExceptionCode.General.PasswordsDontMatch_10110);
            }

            var validPassword = resetPasswordModel.Password.PasswordMeetsRequirements();
            if (!validPassword)
            {
                throw new KSAException(KSAExceptionCode.General.InvalidPassword_10111);
            }

            // Clearing the token and its expiration together with the new hash makes the token
            // single-use.
            user.PasswordResetToken = null;
            user.PasswordResetTokenExpiration = null;
            user.Password = _passwordService.HashPassword(resetPasswordModel.Password, user.Guid);
            await _userRepository.Update(user);
        }

        /// <summary>
        /// Both queries start before either is awaited, so they run concurrently. Reading .Result
        /// after WhenAll does not block, because both tasks have completed.
        /// </summary>
        public async Task<AdministratorDetailView> GetAdministratorDetails(int id) 
        {
            var userTask = _userRepository.Get(id);
            var claimsTask = _userClaimRepository.Get(id, true);

            await Task.WhenAll(new Task[] { userTask, claimsTask });

            return AdministratorDetailView.FromUserAndClaims(userTask.Result, claimsTask.Result);
        }

        /// <summary>
        /// Details are cleaned and validated before any database work. The user is loaded outside
        /// the transaction, and every write after that goes through one unit of work, so the user
        /// update and claim changes commit together.
        /// </summary>
        public async Task<AdministratorDetailView> EditAdministratorDetails(int id, AdministratorDetailView details, int modifiedBy)
        {
            details.CleanDetails();
            ValidateAdministratorDetails(details);
            var user = await _userRepository.Get(id);
            using (TransactionSession transactionSession = new TransactionSession(_services))
            {
                var uow = transactionSession.UnitOfWork;
                uow.Begin(System.Data.IsolationLevel.ReadCommitted);
                try
                {
                // Logout from app if deactivating admin
                if (user.Status == ActiveStatus.Active && details.Status == ActiveStatus.Inactive)
                {
                    // Deactivation ends the admin's CMS sessions inside the same transaction as
                    // the status change.
                    await _sessionTokenService.LogoutUser(details.Id, SessionTokenType.CMSAdminApp, uow);
                }

                user.ExtractAdministratorDetails(details);

                await uow.UserRepository.Update(user, modifiedBy);

                EditClaimModel claimModel = new EditClaimModel
                {
                    UserId = id,
                    Claims = details.Permissions
                };

                var newClaims = await UpdateUserClaims(claimModel, modifiedBy, uow);

                    uow.Commit();

                    // The user is re-read through the unit of work, so the returned view reflects
                    // what was just written.
                    return AdministratorDetailView.FromUserAndClaims(await uow.UserRepository.Get(id), newClaims);
                }
                catch (Exception)
                {
                    // The unit of work is disposed before the exception propagates, so Commit is
                    // never reached for a failed edit.
                    uow.Dispose();
                    throw;
                }
            }
        }


        /// <summary>
        /// Checks run as phone, email, then permission combination. The first failure throws and
        /// stops the rest.
        /// </summary>
        private void ValidateAdministratorDetails(AdministratorDetailView details)
        {
            var phoneNumberValidated = details.PhoneNumber.IsValidPhoneNumber();
            if (!phoneNumberValidated)
            {
                throw new KSAException(KSAExceptionCode.User.InvalidPhoneNumberFormat_21003);
            }

            var emailValidated = details.Email.IsValidEmail();
            if (!emailValidated)
            {
                throw new KSAException(KSAExceptionCode.User.InvalidEmailFormat_21001);
            }

            CheckAdministratorPermissionTypes(details.Permissions);
        }

        /// <summary>
        /// Only write claims listed in ClaimPairs need a partner. View claims and unpaired types
        /// pass unchecked.
        /// </summary>
        private void CheckAdministratorPermissionTypes(IEnumerable<AdminClaimType> Permissions)
        {
            foreach (var permission in Permissions)
            {
                var claimPair = ClaimPairs
                    .Where(writeClaim => writeClaim.Key == permission);
                if (claimPair.Any() && !Permissions.Any(viewClaim => viewClaim == claimPair.First().Value))
                {
                    throw new KSAException(KSAExceptionCode.User.InvalidPermissionCombination_21004);
                }
            }
        }

        public async Task<AdministratorDetailView> AddAdministrator(AdministratorDetailView details, int addedBy)
        {
            details.CleanDetails();
            // Status is forced to Active before validation, so new administrators always start
            // active.
            details.Status = ActiveStatus.Active;
            ValidateAdministratorDetails(details);

            // The duplicate-email check runs before the transaction opens.
            var emailExists = await _userRepository.Get(details.Email, true) != null;
            if (emailExists)
            {
                throw new KSAException(KSAExceptionCode.User.EmailAlreadyExists_21002);
            }

            using (TransactionSession transactionSession = new TransactionSession(_services))
            {
                var uow = transactionSession.UnitOfWork;

                uow.Begin(System.Data.IsolationLevel.ReadCommitted);

                try
                {

                var newUser = User.FromAdministratorDetails(details);

                    // The Id returned by Add is needed to link each claim row to the new user.
                    User newlyAddedUser = await uow.UserRepository.Add(newUser, addedBy);
                    
                    List<Task> addClaimTasks = new List<Task>();

                    List<UserClaim> newClaims = new List<UserClaim>();
                    foreach(var claim in details.Permissions)
                    {
                        // Every requested permission is stored as an active claim with the value
                        // "True".
                        var UserClaim = new UserClaim(newlyAddedUser.Id, claim, bool.TrueString);
                        addClaimTasks.Add(
                            uow.UserClaimRepository.Add(UserClaim)
                        );
                        newClaims.Add(UserClaim);
                    }

                    await Task.WhenAll(addClaimTasks);

                    uow.Commit();

                    // This runs after Commit, through the default repository rather than the unit
                    // of work, so the lookup by email finds the committed row.
                    await RequestPasswordReset(newlyAddedUser.Email);

                    return AdministratorDetailView.FromUserAndClaims(newlyAddedUser, newClaims);
                }
                catch (Exception e)
                {
                    uow.Dispose();
                    throw;
                }

            }

        }

        /// <summary>
        /// Compares the user's currently true claims with the requested set. For example, stored
        /// true {AdminView, ClientView} with requested {ClientView, ClientWrite} leaves ClientView
        /// untouched, sets AdminView to "False" and activates ClientWrite. Rows are never deleted,
        /// only toggled or added.
        /// </summary>
        public async Task<IEnumerable<UserClaim>> UpdateUserClaims(EditClaimModel model, int modifiedBy, IUnitOfWork? uow = null)
        {
            var claims = await GetUserClaimRepository(uow).Get(model.UserId, includeDeleted: false);
            var positiveClaimTypes = claims
                .Where(x => x.Value.InterpretBool())
                .Select(oc => oc.ClaimType);
            var remainingClaims = positiveClaimTypes.Intersect(model.Claims);
            var claimsToBeDisabled = positiveClaimTypes.Except(remainingClaims);
            var claimsToBeActived = model.Claims.Except(remainingClaims);

            List<Task> tasks = new List<Task>();
            foreach (var item in claimsToBeDisabled)
            {
                // If several rows share a claim type, only the first is toggled.
                var userClaim = claims.FirstOrDefault(x => x.ClaimType == item);
                userClaim.Value = bool.FalseString;
                tasks.Add(GetUserClaimRepository(uow).Update(userClaim, modifiedBy));
            }

            foreach (var item in claimsToBeActived)
            {
                var userClaim = claims.FirstOrDefault(x => x.ClaimType == item);

                // A requested type with no row yet gets a new active claim. One that exists but is
                // currently false is flipped back to "True".
                if (userClaim == null)
                {
                    userClaim = UserClaim.NewActiveClaim(model.UserId, item);
                    tasks.Add(GetUserClaimRepository(uow).Add(userClaim, modifiedBy));
                }
                else
                {
                    userClaim.Value = bool.TrueString;
                    tasks.Add(GetUserClaimRepository(uow).Update(userClaim, modifiedBy));
                }
            }
            await Task.WhenAll(tasks);

            // The result is re-read after all writes finish, and includes rows flagged as deleted.
            var newClaims = await GetUserClaimRepository(uow).Get(model.UserId, true);

            return newClaims;
        }


        /// <summary>
        /// Each registration gets a fresh Guid, which salts its password hash. The user is saved
        /// through the default repository, outside any transaction, with no claims.
        /// </summary>
        public async Task<UserProfileDetailsView> RegisterAdmin(RegisterModel model, int addedBy)
        {
            var user = User.FromRegisterModel(model);

            user.Guid = Guid.NewGuid();
            user.Password = _passwordService.HashPassword(model.Password, user.Guid);
            user.IsApiUser = false;
            user.Status = ActiveStatus.Active;
            user.AddedBy = addedBy;
            user.AddedDate = DateTime.UtcNow;

            var savedUser = await _userRepository.Add(user);

            return new UserProfileDetailsView(savedUser);
        }

        public async Task AddUserClaims(EditClaimModel model, int modifiedBy)
        {
            if (!await UserExists(model.UserId))
            {
                throw new KSAException(KSAExceptionCode.User.UserNotFound_21000);
            }

            // Rejects any value not defined in AdminClaimType, such as an integer cast to the enum
            // that matches no member.
            var hasInvalidClaimTypes = model.Claims
                .Any(c => !Enum.IsDefined(typeof(AdminClaimType), c));

            if (hasInvalidClaimTypes)
            {
                throw new KSAException(KSAExceptionCode.AdminClaim.Cannot_Verify_450001);
            }

            // No unit of work is passed here, so the claim changes go through the default
            // repository.
            await UpdateUserClaims(model, modifiedBy);
        }

        private async Task<bool> UserExists(int id)
        {
            var user = await _userRepository.Find(id);

            return user != null;
        }

        /// <summary>
        /// A null unit of work falls back to the service's own repository. Otherwise the
        /// transaction-bound repository is used, so its writes share that transaction.
        /// </summary>
        private IUserClaimRepository GetUserClaimRepository(IUnitOfWork uow)
        {
            return uow == null ? _userClaimRepository : uow.UserClaimRepository;
        }
    }
}
