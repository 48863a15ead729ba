/*
 * Builds the about dialog in code from a label and an OK button. The label holds the program name
 * and the version of the assembly that contains AboutForm. The button's DialogResult closes the
 * dialog when it is shown modally, and AcceptButton lets Enter do the same. The tests find the
 * button by its name btnOk and read the label as the first control.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Zalritec.Officesigner.Gui
{
    /// <summary>
    /// Shows the program's name and version
    /// </summary>
    public class AboutForm : Form
    {
        public AboutForm()
        {
            Label lblName = new Label();
            lblName.AutoSize = true;
            lblName.Location = new Point(20, 20);
            lblName.Text = "OfficeCryptor " + typeof(AboutForm).Assembly.GetName().Version;

            Button btnOk = new Button();
            btnOk.Name = "btnOk";
            btnOk.DialogResult = DialogResult.OK;
            btnOk.Location = new Point(20, 60);
            btnOk.Text = "OK";

            this.AcceptButton = btnOk;
            this.ClientSize = new Size(260, 100);
            this.Controls.Add(lblName);
            this.Controls.Add(btnOk);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Über OfficeCryptor";
        }
    }
}
