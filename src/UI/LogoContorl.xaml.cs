/*
 * Code-behind for the logo view: after loading its XAML, it sets the title text from the platform
 * configuration's display-name entry.
 */
using System.Windows.Controls;

namespace NovelPPMInitControl.UI
{
    /// <summary>
    /// LogoContorl.xaml 的交互逻辑
    /// </summary>
    public partial class LogoContorl : UserControl
    {
        public LogoContorl()
        {
            InitializeComponent();
            
            ppm_loginTitle_tblk.Text = NovelMedicalPlatformConfigNS.NovelMedicalPlatformConfig.Instance().GetAttributeValue("SystemConfig\\IAC_DiaplayName", "Value");
        }
    }
}
