using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace RentaZo.Common.ResFx
{
    /// <summary>
    /// Sets a control's texts from the resources its assembly holds for it: a resource named after
    /// the control's type, with keys "&lt;child name&gt;.Text". Without such a resource the designer's texts stay.
    /// </summary>
    public class ControlLocalizer
    {
        public static ControlLocalizer Instance { get; } = new ControlLocalizer();

        public void SetAllTexts(Assembly assembly, Control control)
        {
            string baseName = control.GetType().FullName;
            if (assembly.GetManifestResourceInfo(baseName + ".resources") == null)
                return;
            setTexts(new ResourceManager(baseName, assembly), control);
        }

        private void setTexts(ResourceManager resources, Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                string text = resources.GetString(child.Name + ".Text");
                if (text != null)
                    child.Text = text;
                setTexts(resources, child);
            }
        }
    }
}
