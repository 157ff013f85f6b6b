/*
 * Setting keys numbered from 0 in declaration order; several name similar rates, such as VAT and
 * VatRate, yet each is a separate key.
 */
namespace TorroRex.Entities.Enums
{
    public enum SettingsType
    {
        VatRate,
        HuaweiCurrencyRatio,
        Huawei_Sar_To_Huawei_Point_Conversion_Factor,
        VatPercentage,
        ValueToDevideBy,
        VAT_Value,
        HuaweiRate,
        HuaweiModelToPriceFactor,
        VAT,
        OTOHuaweiConversionRateToSar,
        DecimalFactor,
        SimOrderReportEmail,
        ConversionRate
    }
}
