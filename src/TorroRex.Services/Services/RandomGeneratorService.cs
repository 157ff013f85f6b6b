/*
 * Random values from the cryptographic RandomNumberGenerator, each wrapped in an already completed
 * Task since none of the work is asynchronous.
 */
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
        private const string UpperCaseChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private const string LowerCaseChars = "abcdefghijklmnopqrstuvwxyz";
        private const string NumberChars = "0123456789";

        public Task<int> Range(int minInclusive, int maxExclusive)
        {
            return Task.FromResult(RandomNumberGenerator.GetInt32(minInclusive, maxExclusive));
        }

        public Task<double> Range(double minInclusive, double maxExclusive)
        {
            // GetInt32(int.MaxValue) yields 0 to int.MaxValue - 1, so the fraction lies in [0, 1)
            // and the result in [min, max); e.g. a fraction of 0.5 over 2 to 4 gives 3.
            var fraction = RandomNumberGenerator.GetInt32(int.MaxValue) / (double)int.MaxValue;
            return Task.FromResult(minInclusive + fraction * (maxExclusive - minInclusive));
        }

        // As many different integers as asked, from minValue to maxValue, both included: its caller picks winners by index.
        public Task<List<int>> RandomIntegers(int length, int maxValue, int minValue = 0)
        {
            // The whole range is built and shuffled, so memory grows with its size; asking for
            // more values than the range holds returns only that many, e.g. length 5 over 0 to 2
            // gives three values.
            var values = Enumerable.Range(minValue, maxValue - minValue + 1).ToArray();
            RandomNumberGenerator.Shuffle<int>(values);
            return Task.FromResult(values.Take(length).ToList());
        }

        public Task<string> RandomString(int length, bool upperCase = true, bool lowerCase = true, bool numberCase = true)
        {
            var chars = (upperCase ? UpperCaseChars : "") + (lowerCase ? LowerCaseChars : "") + (numberCase ? NumberChars : "");
            return Task.FromResult(RandomNumberGenerator.GetString(chars, length));
        }

        public Task<string> RandomId()
        {
            return Task.FromResult(Guid.NewGuid().ToString("N"));
        }
    }
}
