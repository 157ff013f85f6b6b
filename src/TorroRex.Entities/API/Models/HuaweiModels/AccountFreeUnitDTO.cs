/*
 * Turns one free unit from the BSS balance response into a display row: type Id, name, initial and
 * unused amounts scaled by the view's division, and sort position. The four-argument constructor
 * fills in the unit's totals. The detail constructor runs it first, then overwrites the amounts
 * with that one detail's amounts. It also adds the offering Id, purchase sequence and expiry, and
 * sorts the origin into Primary, Secondary or Addon.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TorroRex.Entities.API.Models.AccountModels;
using TorroRex.Entities.API.Models.PlanModels.PrimaryPlans;
using TorroRex.Entities.Database.Models.AccountServices;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class AccountFreeUnitDTO
    {
        public string TypeId { get; set; }
        public string Name { get; set; }
        public decimal InitialAmount { get; set; }
        public decimal UnusedAmount { get; set; }
        public string OfferingId { get; set; }
        public long? PurchaseSeq { get; set; }
        public DateTime? ExpireDate { get; set; }
        public OriginType OriginType { get; set; }
        public bool IsCancelled { get; set; }
        public bool IsGigaCoin { get; set; }
        public int OrderPosition { get; set; }

        public AccountFreeUnitDTO()
        {
        }

        // One detail (one offering's share) of a free unit; amounts divided by the unit's division.
        public AccountFreeUnitDTO(QueryBalanceAndFreeUnitRspMsgFreeUnit freeUnit, QueryBalanceAndFreeUnitRspMsgFreeUnitDetail detail, ServiceLanguage language, FreeUnitView type, PrimaryPlanGridView primaryPlan, IEnumerable<string> secondaryOfferingIds, bool isGigaCoin = false)
            : this(freeUnit, language, primaryPlan, type)
        {
            OfferingId = detail?.Origin?.OfferingId?.OfferingId;
            PurchaseSeq = detail?.Origin?.OfferingId?.PurchaseSeq;
            IsGigaCoin = isGigaCoin;
            // For a gigacoin detail, the amounts stay the unit totals set by the chained
            // constructor.
            if (!isGigaCoin)
            {
                InitialAmount = (detail?.InitialAmount ?? 0) / Division(type);
                UnusedAmount = (detail?.CurrentAmount ?? 0) / Division(type);
            }
            ExpireDate = ParseDate(detail?.ExpireTime);
            // Checked in order: an offering equal to the primary plan's is Primary, one listed in
            // secondaryOfferingIds is Secondary, and anything else is Addon. A null OfferingId
            // with no primary plan compares equal to it and counts as Primary.
            OriginType = OfferingId == primaryPlan?.OfferingId ? OriginType.Primary
                : secondaryOfferingIds != null && secondaryOfferingIds.Contains(OfferingId) ? OriginType.Secondary
                : OriginType.Addon;
        }

        public AccountFreeUnitDTO(QueryBalanceAndFreeUnitRspMsgFreeUnit freeUnit, ServiceLanguage language, PrimaryPlanGridView primaryPlan, FreeUnitView type)
        {
            TypeId = freeUnit.TypeId;
            Name = freeUnit.TypeName;
            InitialAmount = freeUnit.TotalInitialAmount / Division(type);
            UnusedAmount = freeUnit.TotalUnusedAmount / Division(type);
            // The totals-only row is marked Primary, and the detail constructor may change it
            // afterwards.
            OriginType = OriginType.Primary;
            OrderPosition = type?.OrderPosition ?? 0;
        }

        private static decimal Division(FreeUnitView type)
        {
            // A missing view or a division of 0 counts as 1, so amounts pass through unscaled
            // instead of dividing by zero. Example: a division of 1024 turns 2048 into 2.
            return type == null || type.Division == 0 ? 1 : type.Division;
        }

        private static DateTime? ParseDate(string date)
        {
            // Expects exactly fourteen digits in the yyyyMMddHHmmss pattern. Null, empty or any
            // other shape gives null rather than throwing.
            return DateTime.TryParseExact(date, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsed) ? parsed : null;
        }
    }
}
