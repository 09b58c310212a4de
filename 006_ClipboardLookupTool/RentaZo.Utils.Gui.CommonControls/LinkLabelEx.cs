using System.Windows.Forms;

namespace RentaZo.Utils.Gui.CommonControls
{
    /// <summary>
    /// The program's link label; the settings control uses it as a plain LinkLabel.
    /// </summary>
    public class LinkLabelEx : LinkLabel
    {
    }
}
