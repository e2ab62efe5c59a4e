/*
 * Builds the MSMQ formatter a queue uses. The XML variant passes MessageTypes as the formatter's
 * target types, which it needs in order to deserialize bodies, so every expected body type must be
 * listed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Messaging;

namespace WorkStation.Frameworks.Bus.Msmq
{
    public abstract class FormatterConfiguration
    {
        public abstract IMessageFormatter GetMessageFormatter();
    }

    public class XmlFormatterConfiguration : FormatterConfiguration
    {
        public XmlFormatterConfiguration()
        {
            MessageTypes = new List<Type>();
        }

        public List<Type> MessageTypes { get; set; }

        public override IMessageFormatter GetMessageFormatter()
        {
            return new XmlMessageFormatter(MessageTypes.ToArray());
        }
    }
}
