using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using TorroRex.Services.Services.Contracts;

namespace TorroRex.Services.Services
{
    public class RandomGeneratorService : IRandomGeneratorService
    {
        private const string UPPER = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private const string LOWER = "abcdefghijklmnopqrstuvwxyz";
        private const string DIGITS = "0123456789";

        public Task<int> Range(int minInclusive, int maxExclusive)
        {
            return Task.FromResult(RandomNumberGenerator.GetInt32(minInclusive, maxExclusive));
        }

        public Task<double> Range(double minInclusive, double maxExclusive)
        {
            double fraction = RandomNumberGenerator.GetInt32(int.MaxValue) / (double)int.MaxValue;
            return Task.FromResult(minInclusive + fraction * (maxExclusive - minInclusive));
        }

        public Task<List<int>> RandomIntegers(int length, int maxValue, int minValue = 0)
        {
            return Task.FromResult(Enumerable.Range(0, length).Select(_ => RandomNumberGenerator.GetInt32(minValue, maxValue)).ToList());
        }

        public Task<string> RandomString(int length, bool upperCase = true, bool lowerCase = true, bool numberCase = true)
        {
            string alphabet = (upperCase ? UPPER : "") + (lowerCase ? LOWER : "") + (numberCase ? DIGITS : "");
            return Task.FromResult(new string(Enumerable.Range(0, length).Select(_ => alphabet[RandomNumberGenerator.GetInt32(alphabet.Length)]).ToArray()));
        }

        public Task<string> RandomId()
        {
            return Task.FromResult(DateTime.UtcNow.ToString("yyyyMMddHHmmssfff") + RandomNumberGenerator.GetInt32(100000, 1000000));
        }
    }
}
