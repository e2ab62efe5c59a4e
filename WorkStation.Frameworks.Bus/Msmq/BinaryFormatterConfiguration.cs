/*
 * Supplies System.Messaging's BinaryMessageFormatter for queue messages, so message types must be
 * serializable.
 */
using System.Messaging;

namespace WorkStation.Frameworks.Bus.Msmq
{
    public class BinaryFormatterConfiguration : FormatterConfiguration
    {
        public override IMessageFormatter GetMessageFormatter()
        {
            return new BinaryMessageFormatter();
        }
    }
}
