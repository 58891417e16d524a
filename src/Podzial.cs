using System.Windows.Forms;

namespace CyvoNo
{
    public class Podzial : System.Windows.Forms.Form
    {
        public Podzial(int fIdR) { }
    }
}
