/*
 * Wraps a key string in a System.ComponentModel License, so LicenseKey returns exactly the string
 * passed to the constructor; Dispose releases nothing.
 */
using System.ComponentModel;

namespace IBOrderAPI
{
    public class APILicense : License
    {
        private string _apiKey = @"";



        public APILicense(string apiKey)
        {
            _apiKey = apiKey;
        }

        public override string LicenseKey
        {
            get
            {
                return _apiKey;
            }
        }

        public override void Dispose()
        {
        }
    }
}
