using System.Windows.Forms;

namespace CyvoNo
{
    public class Komentarze : System.Windows.Forms.Form
    {
        public Komentarze(BillItem fArticle) { }
    }
}
