/*
 * Converts between MsmqEndpoint objects and settings beginning with "msmq:". Parsing requires
 * Address and IsNeedTransaction, applies MaxMessageAlert and IsSynchronization when present, and
 * always gives the endpoint a BinaryFormatterConfiguration. Writing emits the two required keys
 * and adds the optional ones only when they differ from zero and false.
 */
using WorkStation.Frameworks.Bus;
using WorkStation.Frameworks.Bus.Msmq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WorkStation.Frameworks.Bus.Msmq
{
    public class MsmqAddressTranslator : BaseEndpointAddressTranslator
    {
        
        public override string SettingPrefix
        {
            get { return "msmq:"; }
        }

        protected override IEndpoint TranslateToEndpointCore(Dictionary<string, string> parameters)
        {
            if (!parameters.ContainsKey(_addressKey))
            {
                throw new Exception(string.Format("没有包含Key【{0}】的设置", _addressKey));
            }

            if (!parameters.ContainsKey(_isNeedTransactionKey))
            {
                throw new Exception(string.Format("没有包含Key【{0}】的设置", _isNeedTransactionKey));
            }

            // Convert.ToBoolean accepts "true" or "false" in any letter case and throws
            // FormatException for other text, such as "1".
            MsmqEndpoint endpoint = new MsmqEndpoint(parameters[_addressKey], Convert.ToBoolean(parameters[_isNeedTransactionKey])) { FormatterConfig = new BinaryFormatterConfiguration()  };

            if(parameters.ContainsKey(_maxMessageAlertKey))
            {
                endpoint.MaxMessageAlert = Convert.ToInt32(parameters[_maxMessageAlertKey]);
            }

            if (parameters.ContainsKey(_isSynchronizationKey))
            {
                endpoint.IsSynchronization = Convert.ToBoolean(parameters[_isSynchronizationKey]);
            }

            return endpoint;
        }

        /// <summary>
        /// When reached through TranslateToSetting, CanTranslateToSetting has already confirmed an
        /// MsmqEndpoint, so the as-cast is not null. Example: address q, no transaction and alert
        /// 100 give msmq:Address=q;IsNeedTransaction=false;MaxMessageAlert=100.
        /// </summary>
        protected override string TranslateToSettingCore(IEndpoint endpoint)
        {
            MsmqEndpoint msmqEndpoint = endpoint as MsmqEndpoint;
            StringBuilder setting = new StringBuilder(SettingPrefix);

            setting.Append(string.Format("{0}=", _addressKey));
            setting.Append(msmqEndpoint.Address);

            setting.Append(";");
            setting.Append(string.Format("{0}=",_isNeedTransactionKey));
            setting.Append(msmqEndpoint.IsNeedTransaction ? "true" : "false");

            // Zero or negative alert values are left out of the setting entirely.
            if (msmqEndpoint.MaxMessageAlert > 0)
            {
                setting.Append(";");
                setting.Append(string.Format("{0}=", _maxMessageAlertKey));
                setting.Append(msmqEndpoint.MaxMessageAlert.ToString());
            }

            if (msmqEndpoint.IsSynchronization)
            {
                setting.Append(";");
                setting.Append(string.Format("{0}=", _isSynchronizationKey));
                setting.Append("true");
            }

            return setting.ToString();
        }

        protected override bool CanTranslateToSetting(IEndpoint endpoint)
        {
            return endpoint is MsmqEndpoint;
        }
    }
}
