/*
 * Lists recharge tiers and pay results, each tagged with a numeric string through StringValue.
 */
using System;

namespace Soduko.Enum
{
    public enum ReChargeType
    {
        [StringValue("1")]
        INVEST_TYPE_600, 
        [StringValue("2")]
        INVEST_TYPE_3000, 
        [StringValue("3")]
        INVEST_TYPE_6800, 
        [StringValue("4")]
        INVEST_TYPE_12800
    }

    public enum ResultType
    {
        /// <summary>
        /// String code "1" differs from the enum value 0.
        /// </summary>
        [StringValue("1")]
        SUCCESS,
        [StringValue("0")]
        FAIL
    }
}
