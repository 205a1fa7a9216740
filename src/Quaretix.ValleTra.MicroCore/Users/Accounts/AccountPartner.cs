/*
 * Plain value types for partner accounts: margin and accounting-period settings, a wrapper holding
 * them, and a per-period record of commission and currency code.
 */
namespace Quaretix.ValleTra.MicroCore.Users.Accounts
{
    using System;

    public struct AccountPartner
    {
        public int IDAccountPartner;
        public double Margin;
        public double FollowingMargin;
        /// <summary>
        /// Goes with FollowingMargin; when left unset, this struct field defaults to
        /// DateTime.MinValue.
        /// </summary>
        public DateTime FollowingMarginExpiry;
        public short AccountingPeriodType;
        public short AccountingMonthStartingDay;
        public int AccountingMonthNumberOfDays;
        public double CustomerDiscount;
        public int PartnerID;
        public int IDAccount;
    }

    public struct AccountPartnerData
    {
        public AccountPartner AccountPartner;
    }
    public struct AccountingPeriod
    {
        public DateTime Start;
        public DateTime End;
        public double Commission;
        public string CurrencyCode;
        /// <summary>
        /// Has the same name and type as AccountPartner.IDAccountPartner.
        /// </summary>
        public int IDAccountPartner;
    }

}
