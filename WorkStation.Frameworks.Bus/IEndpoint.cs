/*
 * Declares a named message destination that supplies channels and transactions, with flags for
 * transactions and synchronous use and a message-count alert threshold.
 */
namespace WorkStation.Frameworks.Bus
{
    public interface IEndpoint
    {
        string Name { get; set; }

        bool IsNeedTransaction { get; set; }

        bool IsSupportTransaction { get; }

        int MaxMessageAlert { get; set; }

        bool IsSynchronization { get; set; }

        IChannel GetChannel();

        Transaction GetTransaction();

        bool IsAlertForMaxMessageCount();
    }
}
