using WorkStation.Frameworks.PlugIn;

namespace TestPlugIn
{
    public class SamplePlugIn : BasePlugIn
    {
    }

    /// <summary>
    /// Answers requests with its Reply; the plug-in's container file registers it.
    /// </summary>
    public class ReplyHandle : IPlugInDataRequestHandle
    {
        public string PlugInName { get; set; }

        public string RequestType { get; set; }

        public string Reply { get; set; }

        public PlugInDataResponse Handle(PlugInDataRequest request)
        {
            var response = new PlugInDataResponse();
            response.Result["reply"] = this.Reply + " " + request.Args["text"];
            return response;
        }
    }
}
