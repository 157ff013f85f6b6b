/*
 * Guid-based password hashing, and checking a password against a stored hash.
 */
using System;

namespace TorroRex.Services.Services.Contracts
{
    public interface IPasswordService
    {
        string HashPassword(string password, Guid guid);
        bool ValidatePassword(string password, Guid guid, string correctHash);
    }
}
