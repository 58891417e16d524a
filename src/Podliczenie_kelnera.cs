using System.Windows.Forms;

namespace CyvoNo
{
    public class Podliczenie_kelnera : System.Windows.Forms.Form
    {

    }
}
