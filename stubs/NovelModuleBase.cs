// Stand-in for the host platform's module base: the members that a module overrides and uses.
using System.Windows.Controls;
using NovelBase;
using NovelBusInterface;

namespace NovelModuleBaseNS
{
    /// <summary>
    /// The host's workspace, which shows the views of its modules.
    /// </summary>
    public interface INovelWorkspace
    {
        void AddView(NovelModuleBase module);
    }

    public abstract class NovelModuleBase
    {
        public abstract string ModelName { get; }
        public abstract string ModelDisplayText { get; }
        public abstract string ModuleIconFile { get; }
        public abstract bool StartOnLoad { get; }
        public abstract UserControl CreateConfigurationPanel();
        public abstract UserControl CreateView();
        public abstract bool DestroyView(string workflowUID);

        public Control ModuleControlPanel { get; set; }
        public INovelBusNode BusNode { get; private set; }
        /// <summary>
        /// Handed in by the host before it registers the module's bus node.
        /// </summary>
        public INovelWorkspace workspace { get; set; }

        public virtual void OnRegistResult(INovelBusNode busNode, bool bSuccess, string strErrorInfo)
        {
            BusNode = busNode;
        }

        public virtual void OnReceiveMessage(INovelBusNode busNode, BusMessage busMessage)
        {
        }
    }
}
