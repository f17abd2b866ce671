/*
 * Contract for encrypting and decrypting string values asynchronously.
 */
using System.Threading.Tasks;

namespace PeltaVex.Core.Services
{
    public interface ICryptoService
    {
        Task<string> Encrypt(string plainValue);

        Task<string> Decrypt(string encryptedValue);
    }
}
