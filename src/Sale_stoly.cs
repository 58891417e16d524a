using System.Windows.Forms;

namespace CyvoNo
{
    public class Sale_stoly : System.Windows.Forms.Form
    {
        public int GetActiveTableNo() { return 0; }
    }
}
