/*
 * A contract for password changes and resets and for administrator accounts and their claims; the
 * id of the acting user travels as a modifiedBy or addedBy argument.
 */
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models.Auth;
using TorroRex.Entities.API.Models.UserModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Repositories.Base.Contracts;
using TorroRex.Entities.Enums;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IUserService
    {
        Task ChangePassword(ChangePasswordDTO changePasswordDto, int userId);
        Task<bool> GetResetTokenStatus(ResetTokenModel resetTokenModel);
        Task RequestPasswordReset(string email);
        Task ResetPassword(ResetPasswordModel resetPasswordModel);
        Task<AdministratorDetailView> GetAdministratorDetails(int id);
        Task<AdministratorDetailView> EditAdministratorDetails(int id, AdministratorDetailView details, int modifiedBy);
        Task<AdministratorDetailView> AddAdministrator(AdministratorDetailView details, int addedBy);
        /// <summary>
        /// An optional unit of work, null by default, can be passed in by a caller that already
        /// holds one.
        /// </summary>
        Task<IEnumerable<UserClaim>> UpdateUserClaims(EditClaimModel model, int modifiedBy, IUnitOfWork? uow = null);
        Task<UserProfileDetailsView> RegisterAdmin(RegisterModel model, int addedBy);
        Task AddUserClaims(EditClaimModel model, int modifiedBy);
    }
}
