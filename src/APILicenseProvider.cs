/*
 * Supplies licenses to the System.ComponentModel licensing system: GetLicense wraps the shared
 * static key in an APILicense when that key is non-empty, and otherwise throws or returns null
 * depending on allowExceptions.
 */
using System;
using System.ComponentModel;

namespace IBOrderAPI
{
    public class APILicenseProvider : LicenseProvider
    {
        private static bool isChecked = false;
        private static string apiKey = @"-";

        public APILicenseProvider()
        {
        }

        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            // The static flag is set once, on the first request made in runtime mode; design-time
            // requests leave it unset.
            if (isChecked == false && context.UsageMode == LicenseUsageMode.Runtime)
            {
                isChecked = true;
            }

            if (apiKey != "")
            {
                return new APILicense(apiKey);
            }
            else
            {
                if (allowExceptions)
                {
                    throw new Exception(@"無法簽署組件，強式名稱產生錯誤。");
                }
                // When exceptions are not allowed, null signals that no license is granted.
                return null;
            }
        }
    }
}
