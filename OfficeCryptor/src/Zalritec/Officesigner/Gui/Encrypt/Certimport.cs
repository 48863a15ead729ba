/*
 * Shows the date and certificate count of the distributed list next to the date of the last update
 * kept in the settings, and installs the new certificates when the button is pressed. The
 * Certinstaller is built once in the constructor and reads the list there. A bad URL or an
 * unreadable list therefore throws before the dialog exists. The click handler reuses that
 * installer and writes the three counts into lblResult. btnClose is also the CancelButton, so
 * Escape closes the dialog with OK as its result.
 */
using System.Drawing;
using System.Windows.Forms;
using DE.Zalritec.CertDistribCommon;

namespace Zalritec.Officesigner.Gui.Encrypt
{
    /// <summary>
    /// Dialog for updating the address book from the certificate list on the web
    /// </summary>
    public class Certimport : Form
    {
        /// <summary>
        /// Kept from the constructor so that the click installs from the same list the labels
        /// describe.
        /// </summary>
        private Certinstaller installer;
        /// <summary>
        /// A field because the click handler fills it. It stays empty until the first install.
        /// </summary>
        private Label lblResult = new Label();

        /// <summary>
        /// Throws when the URL is invalid or the list can't be read.
        /// </summary>
        public Certimport(CertInstallerSettings settings)
        {
            installer = new Certinstaller(settings);

            Label lblList = new Label();
            lblList.AutoSize = true;
            lblList.Location = new Point(20, 20);
            lblList.Text = "Stand der Zertifikatsliste: " + installer.GetChangeDate()
                + "\r\nZertifikate in der Liste: " + installer.GetCertCount()
                + "\r\nLetzte Aktualisierung: " + settings.LastXmlFileDate;

            lblResult.AutoSize = true;
            lblResult.Location = new Point(20, 90);

            Button btnInstall = new Button();
            btnInstall.Name = "btnInstall";
            btnInstall.Location = new Point(20, 130);
            btnInstall.Size = new Size(150, 30);
            btnInstall.Text = "Aktualisieren";
            btnInstall.Click += new System.EventHandler(this.btnInstall_Click);

            Button btnClose = new Button();
            btnClose.Name = "btnClose";
            btnClose.DialogResult = DialogResult.OK;
            btnClose.Location = new Point(190, 130);
            btnClose.Size = new Size(150, 30);
            btnClose.Text = "Schließen";

            this.CancelButton = btnClose;
            this.ClientSize = new Size(380, 180);
            this.Controls.Add(lblList);
            this.Controls.Add(lblResult);
            this.Controls.Add(btnInstall);
            this.Controls.Add(btnClose);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Adressbuch aktualisieren";
        }

        private void btnInstall_Click(object sender, System.EventArgs e)
        {
            int total, newCerts, errors;
            // Every click runs the install again with the same list and replaces the previous
            // counts.
            installer.InstallNewCerts(out total, out newCerts, out errors);
            lblResult.Text = total + " Zertifikate in der Liste, " + newCerts + " neu, " + errors + " fehlerhaft";
        }
    }
}
