using System.Windows.Forms;

namespace CyvoNo
{
    public class Ekrany : System.Windows.Forms.Form
    {
        public Ekrany(Bill fBill) { }
    }
}
