/*
 * Turns one XML-configured subscription into a SubscribeMessage and sends it to a named remote
 * system queue. Configure reads the endpoint array stored under "Endpoints" in DataContext.Current
 * and looks up the receive queue and the source system queue by name. A missing endpoint throws
 * BusConfigurationException. The receive queue and the bus's own system queue are converted to
 * address strings by the shared endpoint translators. The message is then sent through the shared
 * message sender. The collection class maps repeated subscribe elements onto the base collection's
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Serialization;
using WorkStation.Frameworks.Bus.Configuration;
using WorkStation.Frameworks.Bus.Pipeline;
using WorkStation.Frameworks.Configuration.Elements;
using WorkStation.Frameworks.Core.Contexts;

namespace WorkStation.Frameworks.Bus.Configuration
{
    public class SubscribeConfiguration : BaseConfiguration, IBusBuilder
    {
        [XmlAttribute("sourceQueue")]
        public string SourceQueue { get; set; }

        [XmlAttribute("sourceSystemQueue")]
        public string SourceSystemQueue { get; set; }

        [XmlAttribute("receiveQueue")]
        public string ReceiveQueue { get; set; }

        [XmlAttribute("messageType")]
        public string MessageType { get; set; }

        [XmlAttribute("filter")]
        public string Filter { get; set; }

        public IBus Configure(IBus bus)
        {
            var endpoints = DataContext.Current.GetValue<IEndpoint[]>("Endpoints", null);
            // Names are compared with ordinal string Equals, so the lookup is case-sensitive and
            // takes the first endpoint with that name.
            var receiveQueue = endpoints.FirstOrDefault(v => v.Name.Equals(ReceiveQueue));
            if (receiveQueue == null)
            {
                throw new BusConfigurationException(string.Format("没有找到名称为【{0}】的终结点配置", ReceiveQueue));
            }

            // Select is lazy, so translators are tried in order and the first non-null setting
            // wins; the address is null if no translator handles the endpoint.
            var receiveQueueAddress = BusComponmentManager.EndpointAddressTranslators.Select(v => v.TranslateToSetting(receiveQueue))
                .Where(v => v != null).FirstOrDefault();
            // Ip is the first IPv4 address resolved for the local host name. SystemQueue stays
            // null when the bus has none; otherwise it is translated the same way as the receive
            // queue.
            var subscribeMessage = new SubscribeMessage
                                       {
                                           SubscribeQueueName = SourceQueue,
                                           BusName = bus.Name,
                                           Filter = Filter,
                                           MessageType = MessageType, 
                                           ReceiveQueue=receiveQueueAddress,
                                           Ip=Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(v=>v.AddressFamily==AddressFamily.InterNetwork).ToString(),
                                           SystemQueue=bus.SystemQueue==null?null:BusComponmentManager.EndpointAddressTranslators.Select(v=>v.TranslateToSetting(bus.SystemQueue)).Where(v=>v!=null).FirstOrDefault()
                                       };

            // This lookup runs after the message is built but before sending, so nothing is sent
            // unless both endpoints exist.
            var sourceSystemQueue = endpoints.FirstOrDefault(v => v.Name.Equals(SourceSystemQueue));
            if (sourceSystemQueue == null)
            {
                throw new BusConfigurationException(string.Format("没有找到名称为【{0}】的终结点配置", SourceSystemQueue));
            }

            var sender = BusComponmentManager.MessageSender;
            // The subscription travels as the context's Input, with the bus attached, and goes to
            // a one-element endpoint list.
            var context = new BusActionContext() {Bus = bus};
            context.Input = subscribeMessage;
            sender.SendMessage(new List<IEndpoint> {sourceSystemQueue}, context);

            // The bus itself is returned unchanged; the only effect is the sent message.
            return bus;
        }
    }

    public class SubscribeConfigurationCollection : BaseConfigurationCollection<SubscribeConfiguration>
    {
        /// <summary>
        /// Each subscribe child element becomes one item of the base class's _list.
        /// </summary>
        [XmlElement("subscribe")]
        public List<SubscribeConfiguration> SubscribeConfigs
        {
            get
            {
                return _list;
            }
            set
            {
                _list = value;
            }
        }
    }
}
