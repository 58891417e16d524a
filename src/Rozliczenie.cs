using System.Windows.Forms;

namespace CyvoNo
{
    public class Rozliczenie : System.Windows.Forms.Form
    {
        public Rozliczenie(Bill fBill) { }
    }
}
