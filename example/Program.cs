// Example host: does the host platform's part for one module, and hands its arguments to the acquisition server stand-in.
using System;
using System.Windows;
using NovelAcqServerStandIn;
using NovelBusNodeCS;
using NovelModuleBaseNS;
using NovelPPMInitControl;

namespace NovelPPMInitControlExample
{
    /// <summary>
    /// The host's workspace: shows the view of the module that adds it.
    /// </summary>
    class HostWindow : Window, INovelWorkspace
    {
        public void AddView(NovelModuleBase module)
        {
            Content = module.CreateView();
            Title = module.ModelDisplayText;
        }
    }

    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application app = new Application();
            HostWindow window = new HostWindow();
            NovelPPMInitControlModule module = new NovelPPMInitControlModule { workspace = window };
            if (module.StartOnLoad)
            {
                NovelBusNode busNode = new NovelBusNode(module.ModelName, module.OnRegistResult, module.OnReceiveMessage);
                busNode.RegistToSystemBus();
                window.Closed += (sender, e) => busNode.UnregistFromSystemBus();
            }
            window.Show();
            new AcqServerStandIn().Run(args);
            app.Run();
        }
    }
}
