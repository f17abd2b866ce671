/*
 * Async contract to encrypt a string and to decrypt one.
 */
namespace PeltaVex.Infrastructure.Interfaces
{
    public interface ICryptoService
    {
        Task<string> Encrypt(string plainValue);
        Task<string> Decrypt(string encryptedValue);
    }
}
