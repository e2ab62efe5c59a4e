using System;
using System.Collections.Generic;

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

    public interface IChannel : IDisposable
    {
        IEndpoint Endpoint { get; set; }

        void WriterMessage(object msg);

        object ReadMessage();
    }

    public interface ITransaction
    {
        void Commit();
    }

    public interface ISender
    {
        void SendMessage(List<IEndpoint> endpoints, BusActionContext context);
    }

    public interface IReader
    {
        object ReadMessage(IEndpoint endpoint);
    }

    public interface IEndpointAddressTranslator
    {
        IEndpoint TranslateToEndpoint(string setting);

        string TranslateToSetting(IEndpoint endpoint);
    }
}
