/*
 * Transfer kinds: single wallet (1) or multi wallet (2).
 */
namespace TorroRex.Entities.API.Models.HuaweiModels.Common
{
    public enum TransferType
    {
        SingleWallet = 1,
        MultiWallet = 2
    }
}
