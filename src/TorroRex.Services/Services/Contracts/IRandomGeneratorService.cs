using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    /// <summary>
    /// Declares an awaited contract for random ints, doubles, integer lists, strings and ids.
    /// </summary>
    public interface IRandomGeneratorService
    {
        Task<int> Range(int minInclusive, int maxExclusive);
        Task<double> Range(double minInclusive, double maxExclusive);
        /// <summary>
        /// Note the order: maxValue comes before minValue, and minValue defaults to 0.
        /// </summary>
        Task<List<int>> RandomIntegers(int length, int maxValue, int minValue = 0);
        Task<string> RandomString(int length, bool upperCase = true, bool lowerCase = true, bool numberCase = true);
        Task<string> RandomId();
    }
}
