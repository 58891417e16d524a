/*
 * Shows warning or information message boxes with a fixed caption and a single OK button.
 */
using System.Windows.Forms;

namespace CyvoNo {
  class Mess {

    static public void DoWarning(string txt) {
      MessageBox.Show(txt, "SOGA mobile", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
    }

    static public void DoInformation(string txt) {
      MessageBox.Show(txt, "SOGA mobile", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
    }

  }

}
