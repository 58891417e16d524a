using System.Windows.Forms;

namespace CyvoNo
{
    public class Zmiana_skladnika_zestawu : System.Windows.Forms.Form
    {
        public Zmiana_skladnika_zestawu(BillItem fArticle, int fNo) { }
    }
}
