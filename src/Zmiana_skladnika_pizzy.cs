using System.Windows.Forms;

namespace CyvoNo
{
    public class Zmiana_skladnika_pizzy : System.Windows.Forms.Form
    {
        public Zmiana_skladnika_pizzy(BillItem fArticle, int fNo) { }
    }
}
