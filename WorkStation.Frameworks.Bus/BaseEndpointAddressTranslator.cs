/*
 * Parses setting strings made of a prefix followed by semicolon-separated key=value pairs into
 * endpoints, and turns endpoints back into such strings. TranslateToEndpoint first checks the
 * prefix through CanTranslateToEndpoint. It then strips the prefix, splits the rest into a
 * dictionary and hands that dictionary to the subclass's TranslateToEndpointCore.
 * TranslateToSetting asks CanTranslateToSetting before calling TranslateToSettingCore. Subclasses
 * supply the prefix and both core steps, and share the key names held in the protected fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WorkStation.Frameworks.Bus
{
    public abstract class BaseEndpointAddressTranslator : IEndpointAddressTranslator
    {
        /// <summary>
        /// Marker that every accepted setting must start with; it is also removed from the string
        /// before the pairs are split.
        /// </summary>
        public abstract string SettingPrefix { get; }
        protected readonly string _isSynchronizationKey = "IsSynchronization";
        protected readonly string _addressKey = "Address";
        protected readonly string _isNeedTransactionKey = "IsNeedTransaction";
        protected readonly string _maxMessageAlertKey = "MaxMessageAlert";

        protected abstract IEndpoint TranslateToEndpointCore(Dictionary<string, string> parameters);

        protected abstract string TranslateToSettingCore(IEndpoint endpoint);

        protected abstract bool CanTranslateToSetting(IEndpoint endpoint);

        public IEndpoint TranslateToEndpoint(string setting)
        {
            if (string.IsNullOrEmpty(setting.Trim()))
            {
                throw new ArgumentNullException("setting");
            }

            IEndpoint endpoint = null;

            // A setting with a different prefix yields null rather than an exception.
            if (CanTranslateToEndpoint(setting))
            {
                Dictionary<string, string> backValues = null;
                try
                {

                    // Each pair splits at its first '=' only, so "A=b=c" gives key A and value
                    // "b=c". A segment without '=' (including the empty one left by a trailing
                    // ';') or a repeated key throws, and the catch below reports it as a format
                    // error quoting the whole setting.
                    string[] setValues = setting.Replace(SettingPrefix, "").Split(';');

                    backValues = (from v in setValues
                                              let key = v.Split('=')[0]
                                              select new KeyValuePair<string, string>(key, v.Split(new char[] { '=' }, 2)[1]))
                                              .ToDictionary(key => key.Key, value => value.Value);

                }
                catch (Exception)
                {

                    throw new Exception(string.Format("设置格式异常，设置字符串【{0}】", setting));
                }

                endpoint = TranslateToEndpointCore(backValues);
            }

            return endpoint;
        }

        public string TranslateToSetting(IEndpoint endpoint)
        {
            if (endpoint == null)
            {
                throw new ArgumentNullException("endpoint");
            }

            // An endpoint this translator does not handle yields an empty string, not null.
            string setting = string.Empty;

            if (CanTranslateToSetting(endpoint))
            {
                setting = TranslateToSettingCore(endpoint);
            }

            return setting;
        }

        protected virtual bool CanTranslateToEndpoint(string setting)
        {
            return setting.StartsWith(SettingPrefix);
        }

    }
}
