/*
 * Declares the single install step that receives an InstallContext.
 */
using WorkStation.Frameworks.PlugIn.SetupHandle;
using WorkStation.Frameworks.Configuration;

namespace WorkStation.Frameworks.PlugIn
{
    public interface IInstall
    {
        void Install(InstallContext context);

    }
}
