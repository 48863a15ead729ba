/*
 * Lets the user choose recipient certificates from the Windows certificate stores and encrypts one
 * or more documents for them. The constructor reads the configuration and licence and sets the
 * title. For PRO licences it may run an address book update; it then collects the files and fills
 * both lists. InitCertList loads the enabled stores into list groups and keeps a snapshot,
 * itemsBackup, which both the text filter and the autocomplete suggestions read. btnEncrypt_Click
 * takes the CertHolder tags of the selected rows, plus an optional certificate file. It passes
 * them to the Cryptor for each file and then closes the form.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using Zalritec.Officesigner.Baselib.Config;
using Zalritec.Officesigner.Baselib.License;
using Zalritec.Officesigner.Cryptlib;
using Zalritec.Officesigner.Gui;
using Zalritec.Officesigner.Gui.Encrypt;
using DE.Zalritec.CertDistribCommon;
using DE.Zalritec.CertDistribCommon.Certificates;
using log4net;

namespace OfficeCryptor
{
    /// <summary>
    /// Form for the encryption-process
    /// </summary>
    public class EncryptForm : Form
    {
        /// <summary>
        /// Indexes into lvCertstore.Groups; they must match the order of Groups.AddRange in
        /// InitializeComponent.
        /// </summary>
        private const int MY_CERT_GROUP = 0;
        private const int TRUSTED_PERSON_GROUP = 1;
        private const int OTHER_PERSON_GROUP = 2;

        /// <summary>
        /// Loaded in the constructor. It supplies which stores to show, the serial and issuer CN of
        /// the certificate to preselect, and the update URL, flag and date. SaveLastCertlistUpdate
        /// writes it back to the same file.
        /// </summary>
        Config cfg;
        private static readonly ILog logger = LogManager.GetLogger(typeof(EncryptForm).Name);
        /// <summary>
        /// Source of the three certificate lists that InitCertList places into the groups.
        /// </summary>
        private CertStore certstore;
        private Cryptor cryptor;
        /// <summary>
        /// Paths to encrypt, set in the constructor either from the single work file or from the
        /// parameter list. The label count and the encryption loop both read it.
        /// </summary>
        private ArrayList files;
        /// <summary>
        /// Holds the importer dialog most recently created by UpdateCerts; each call replaces it.
        /// </summary>
        private Certimport certImporter;
        /// <summary>
        /// Built only for PRO licences; UpdateCerts depends on it and is reached only from the PRO
        /// branch or the address book button hidden otherwise.
        /// </summary>
        CertInstallerSettings updateSettings;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnEncrypt;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ListView lvCertstore;
        private System.Windows.Forms.ColumnHeader chSubject;
        private System.Windows.Forms.ColumnHeader chIssuer;
        private System.Windows.Forms.ColumnHeader chSerial;
        private System.Windows.Forms.ColumnHeader chEmail;
        private System.Windows.Forms.ColumnHeader chNotafter;
        private System.Windows.Forms.Label lblFilter;
        private System.Windows.Forms.TextBox txtFilter;
        private System.Windows.Forms.Button btnLDAP;
        private Button btnAddressbook;
        private Button btnClearAddressbook;
        private ListView lvFiles;
        private ColumnHeader hdrName;
        private ColumnHeader hdrpath;
        private ColumnHeader hdrsize;
        private ColumnHeader hdlastchanged;
        private GroupBox grpFiles;
        private Label label_AnzGewDateien;
        private GroupBox grpCertificates;
        private ToolTip toolTip1;
        private CheckBox cb_extCert;
        private Button btnClearSelection;
        private Button btn_Info;

        /// <summary>
        /// An empty string for workFilename or paramFilename means that argument was not given.
        /// </summary>
        public EncryptForm(String workFilename, String paramFilename, License lic)
        {
            logger.Debug("Entering EncryptForm");
            // Must come before everything below, because the title, button visibility, event
            // wiring and list filling all touch controls created here.
            InitializeComponent();

            this.certstore = new CertStore();
            this.cryptor = new Cryptor();
            // Same path as in SaveLastCertlistUpdate; both must change together.
            this.cfg = new Config(Application.UserAppDataPath + "\\oc-cfg.xml");
            // Example: a PRO licence with owner "A" and organization "B" gives "OfficeCryptor PRO
            // (lizenziert für A, B) -= Verschlüsselung =-". An empty organization adds nothing
            // between the owner and the closing bracket.
            string title = "OfficeCryptor ";
            if (lic.IsPro) title += "PRO";
            title += " (lizenziert für " + lic.Owner;
            if (lic.Organization.Length > 0)
            {
                title += ", " + lic.Organization;
            }
            title += ")";
            title += " -= Verschlüsselung =-";

            this.Text = title;
            
            // Non-PRO users get no address book update or clear buttons.
            if (lic.IsPro)
            {
                // Points the importer dialog at the configured download URL and the current user's
                // AddressBook store. The last known update date is passed along with them.
                updateSettings = new CertInstallerSettings();
                updateSettings.BaseUrl = cfg.certUpdateUrl;
                updateSettings.StoreLocation = StoreLocation.CurrentUser;
                updateSettings.StoreName = StoreName.AddressBook;
                updateSettings.LastXmlFileDate = cfg.certUpdateLastDate;

                // Days counts whole days only, and Abs makes a last-update date in the future
                // count as well. Example: a last update 30 hours ago gives 1 and triggers the
                // update; one 20 hours ago gives 0 and skips it.
                int daysDiff = Math.Abs(DateTime.Now.Subtract(cfg.certUpdateLastDate).Days);
                if(cfg.certUpdateAutomatic && daysDiff > 0)
                {
                    // Runs before the form is shown and reloads the certificate list itself; the
                    // list is built again at the end of the constructor.
                    UpdateCerts();
                }
            }
            else
            {
                btnAddressbook.Visible = false;
                btnClearAddressbook.Visible = false;
            }
            // This branch builds a new one-element list from the single path.
            if(workFilename != "")
            {
                files = new ArrayList();
                files.Add(workFilename);
            }

            // This runs after the single-file branch, so a parameter list replaces workFilename
            // when both are given.
            if(paramFilename != "")
            {
                // The parser's filelist becomes the files field itself rather than being appended
                // to.
                ParamlistParser p = new ParamlistParser(paramFilename);
                files = p.filelist;
            }
            // Wired here, in addition to the handlers attached in InitializeComponent.
            this.lvCertstore.ColumnClick += new ColumnClickEventHandler(OnColumnClick); 
            this.lvCertstore.DoubleClick += new EventHandler(this.OnCertDoubleClick);

            // InitFileList reads files, so it must run after files is assigned above.
            this.InitCertList();
            this.InitFileList();
        }

        /// <summary>
        /// Is called by the sorting-process: event-handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnColumnClick (object sender, ColumnClickEventArgs e) 
        {
            // Reuses the sorter already installed, so its LastSort value survives from one click
            // to the next; the first click creates it.
            ListViewSorter sorter = lvCertstore.ListViewItemSorter as ListViewSorter ?? new ListViewSorter();
            lvCertstore.ListViewItemSorter = sorter;

            if (!(lvCertstore.ListViewItemSorter is ListViewSorter))
            {
                return;
            }
            // Determine if clicked column is already the column that is being sorted.
            if (sorter.LastSort == e.Column)
            {
                // Reverse the current sort direction for this column.
                if (lvCertstore.Sorting == SortOrder.Ascending)
                {
                    lvCertstore.Sorting = SortOrder.Descending;
                }
                else
                {
                    lvCertstore.Sorting = SortOrder.Ascending;
                }
            }
            else
            {
                // Other column: sort descending.
                lvCertstore.Sorting = SortOrder.Descending;
            }

            // Remember the clicked column and sort.
            sorter.ByColumn = e.Column;
            // LastSort starts at -1, so the first click on any column counts as a new column.
            // Example: clicking column 0 twice sorts descending, then ascending.
            sorter.LastSort = e.Column;
            // Sort calls ListViewSorter.Compare with the Sorting value just set.
            lvCertstore.Sort();
        }

        /// <summary>
        /// Cetificat-Doubleclick - detailinformation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCertDoubleClick(object sender, EventArgs e) {
            // Only lvCertstore is wired to this handler in the constructor.
            ListView lv = sender as ListView;
            if (lv != null) {
                if(lv.SelectedItems.Count > 0) {
                    // Tag holds the CertHolder set in AddCertsToListView; only the first selected
                    // item is shown.
                    CertHolder ch = lv.SelectedItems[0].Tag as CertHolder;
                    if (ch != null) {    
                        // X509Certificate2UI.DisplayCertificate opens the standard Windows
                        // certificate dialog modally.
                        X509Certificate2UI.DisplayCertificate(ch.X509Cert);
                    }
                }
            }

        }

        /// <summary>
        /// Stays installed as lvCertstore's item sorter once a column has been clicked, carrying
        /// the click state between clicks.
        /// </summary>
        public class ListViewSorter : IComparer
        {
            private int lastSort = -1;
            private int byColumn = -1;

            private int _columnIndex;

            public int ByColumn
            {
                get { return byColumn; }
                set { byColumn = value; }
            }


            public int LastSort
            {
                get { return lastSort; }
                set { lastSort = value; }
            }



            public ListViewSorter (int columnIndex)
            {
                _columnIndex = columnIndex;
            }

            public ListViewSorter()
            {

            }

            /// <summary>
            /// Compares only the item text, that is the cleaned subject name, whatever ByColumn
            /// holds, in the list's sort direction.
            /// </summary>
            public int Compare (object x, object y)
            {

                ListViewItem lvix = x as ListViewItem;
                ListViewItem lviy = y as ListViewItem;

                // String.CompareTo uses a culture-sensitive comparison. Example: "Anna" against
                // "Bernd" gives -1; in Descending order that becomes 1, so "Bernd" is listed
                // first.
                int result = lvix.Text.CompareTo(lviy.Text);
                return lvix.ListView.Sorting == SortOrder.Descending ? -result : result;
            }
        }

        private void lblFilter_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// EventHandler to filter 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtFilter_TextChanged(object sender, EventArgs e)
        {
            // Wired to txtFilter in InitializeComponent and runs on every text change.
            if (sender is TextBox) {
                TextBox filterBox = sender as TextBox;
                string filter = filterBox.Text;
                this.onFilter(filter);
            }
        }

        /// <summary>
        /// Shows only the certificates whose name contains the filter
        /// </summary>
        /// <param name="filter"></param>
        private void onFilter(string filter)
        {
            // Rebuilds from the snapshot rather than removing items, so narrowing and then
            // widening the filter never loses entries. The match is a case-insensitive substring;
            // an empty filter shows all.
            lvCertstore.Items.Clear();
            foreach (ListViewItem item in this.itemsBackup)
            { 
                // Example: the filter "SCHM" matches "Anna Schmidt", because both sides are
                // lower-cased first.
                if (item.Text.ToLower().Contains(filter.ToLower()))                
                    lvCertstore.Items.Add(item);
            }
        }

        private void btnLDAP_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Replaced, never appended to, on each InitCertList. onFilter and onUpdateAutocomplete
        /// both read it.
        /// </summary>
        private ListViewItem[] itemsBackup = new ListViewItem[] { };

        /// <summary>
        /// Initialize the certificate-list on the GUI
        /// </summary>
        private void InitCertList(){
            // Clearing first makes a reload replace the list instead of adding duplicate rows.
            this.lvCertstore.Items.Clear();
            // Each store is loaded only when its configuration flag is set; the group constant
            // decides which heading the rows appear under.
            if (this.cfg.showMyStore)
            {
                this.AddCertsToListView(certstore.GetPrivateCerts(), MY_CERT_GROUP);
            }
            if (this.cfg.showTrustedPersons)
            {
                this.AddCertsToListView(certstore.GetTrustedPersonCerts(), TRUSTED_PERSON_GROUP);
            }
            if (this.cfg.showAdressbook)
            {
                this.AddCertsToListView(certstore.GetRecipientCerts(), OTHER_PERSON_GROUP);
            }
            // Snapshot of every loaded item; onFilter rebuilds the view from it, so it must be
            // refreshed after each reload, which clearing the view above and copying here does.
            itemsBackup = new ListViewItem[lvCertstore.Items.Count];
            lvCertstore.Items.CopyTo(itemsBackup, 0);
            // Must come after the snapshot, because the suggestions are built from itemsBackup.
            this.onUpdateAutocomplete();
        }

        /// <summary>
        /// Onupdate auto complete
        /// </summary>
        private void onUpdateAutocomplete()
        {
            // A new collection on each call, so names gone after a reload no longer appear as
            // suggestions.
            AutoCompleteStringCollection autoCompleteStringCollection = new AutoCompleteStringCollection();
            foreach (ListViewItem item in itemsBackup)
            {
                // Offers the full name plus each word longer than four characters (commas ignored
                // for the length test), except words containing "dr." in any case. Example: "Anna
                // Schmidt" gives "Anna Schmidt" and "Schmidt"; "Anna" has only four characters.
                string[] words = item.Text.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                autoCompleteStringCollection.Add(item.Text);
                foreach (String word in words) {
                    // The comma-free copy is used only for the tests; the word added keeps its
                    // comma. Example: "Schmidt," is tested as "Schmidt" (7 characters) and added
                    // as "Schmidt,".
                    string newWord = word.Replace(",", "");

                    if (!newWord.ToLower().Contains("dr.") && newWord.Length > 4)
                        autoCompleteStringCollection.Add(word);
                }
            }

            this.txtFilter.AutoCompleteSource = AutoCompleteSource.CustomSource;
            this.txtFilter.AutoCompleteCustomSource = autoCompleteStringCollection;
        }

        /// <summary>
        /// Set certificates to the certificate-list on the GUI
        /// </summary>
        private void AddCertsToListView(ArrayList certs, int certgroup)
        {
            // The foreach casts each element to CertHolder, so an element of another type throws
            // InvalidCastException.
            foreach(CertHolder cert in certs)
            {
                ListViewItem lvi = new ListViewItem();
                
                // certgroup indexes into lvCertstore.Groups, so a value beyond the four groups
                // throws.
                lvi.Group = this.lvCertstore.Groups[certgroup];
                // The display text is what filtering, sorting and autocomplete work on.
                lvi.Text = this.cleanCertName(cert.Subject.Cn);

                // The sub-item order must match the column order: issuer, serial, e-mail and
                // expiry date.
                lvi.SubItems.Add(cert.Issuer.Cn);
                lvi.SubItems.Add(cert.Serial);
                lvi.SubItems.Add(cert.Subject.Email);
                lvi.SubItems.Add(cert.Notafter.ToShortDateString());

                // OnCertDoubleClick and btnEncrypt_Click read the certificate back from Tag.
                lvi.Tag = cert;
                this.lvCertstore.Items.Add(lvi);

                // Preselects the certificate whose serial and issuer CN match the configuration;
                // the same certificate found in several stores is selected in each group.
                if(this.cfg.certserial.CompareTo(cert.Serial) == 0
                    && this.cfg.certca.CompareTo(cert.Issuer.Cn) == 0)
                {
                    // Because HideSelection is false, the preselection stays visible even when the
                    // list has no focus.
                    lvi.Selected = true;
                }
            }
        }

        /// <summary>
        /// Strips one leading and one trailing double quote and upper-cases the first character.
        /// Example: "\"anna\"" becomes "Anna". A single character is left as it is, and null stays
        /// null.
        /// </summary>
        private string cleanCertName(string certname)
        {
            if (certname == null) return null;
            if (certname.StartsWith("\"")) certname = certname.Substring(1);
            // Example: a name made only of two quotes becomes one quote after the first strip and
            // empty after the second. The Length test below then returns it unchanged.
            if (certname.EndsWith("\"")) certname = certname.Substring(0, certname.Length-1);
            if (certname.Length > 1) {
                var otherPart = certname.Substring(1);
                var oneChar = certname.Substring(0,1).ToUpperInvariant();
                certname = oneChar+otherPart;
            }
            return certname;
        }

        /// <summary>
        /// commit the specified fileList to the GUI-component
        /// </summary>
        private void InitFileList()
        {
            // A file that FileInfo cannot read is left out of this list only; it stays in files
            // and is still passed to the cryptor on encrypt.
            foreach(string file in this.files)
            {
                try
                {
                    // The FileInfo constructor reads nothing from disk; the file is first touched
                    // when Length is read below.
                    FileInfo fi = new FileInfo(file);

                    ListViewItem lvi = new ListViewItem();
                    lvi.Text = fi.Name;
                    lvi.SubItems.Add(fi.DirectoryName);
                    // Length throws for a missing file before the row is added, so no half-filled
                    // row appears.
                    lvi.SubItems.Add(fi.Length + " bytes");
                    lvi.SubItems.Add(fi.LastWriteTime.ToShortDateString());

                    this.lvFiles.Items.Add(lvi);
                }
                catch (Exception)
                {
                    //ignore
                }
            }
            // Counts files, not rows, so a file left out above still counts here.
            this.label_AnzGewDateien.Text = this.files.Count + " ausgewählte Dateien";
        }
        /// <summary>
        /// Handle event "cancel"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Handle event "encrypt"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnEncrypt_Click(object sender, EventArgs e)
        {
            // Stays empty when the box is unchecked or the file dialog is cancelled; only the
            // selected certificates are used then.
            string certFilePath = "";
            if (cb_extCert.Checked == true) 
            {
                OpenFileDialog openFileDialog1 = new OpenFileDialog();
                openFileDialog1.InitialDirectory = "c:\\";
                // Only one filter entry is defined here.
                openFileDialog1.Filter = "cert files (*.cert)|*.cer";
                openFileDialog1.FilterIndex = 2;
                openFileDialog1.RestoreDirectory = true;
                openFileDialog1.Multiselect = false;
                // Modal; the form waits here until the dialog closes.
                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    certFilePath = openFileDialog1.FileName;
                }
            }
            
            // handle cursor
            Cursor cur = Cursor.Current;
            // Set before loading the certificate file and encrypting, which can take noticeable
            // time.
            Cursor.Current = Cursors.WaitCursor;
            // Process files
            int certSelectionCount = lvCertstore.SelectedItems.Count;
            int extCertCount = 0;
            ArrayList certsExtCert = new ArrayList();
            if (cb_extCert.Checked == true && certFilePath != "")
            {
                try
                {
                    // Loading the file can throw, for example when the file is unreadable or not a
                    // certificate; the catch below handles that. extCertCount then stays 0.
                    X509Certificate2 extCert = new X509Certificate2(certFilePath);
                    certsExtCert.Add(new CertHolder(extCert));
                    extCertCount++;
                }
                catch
                {
                    // The wording follows the same rule as the check below: with other
                    // certificates selected, encryption still goes ahead.
                    string strMsgBoxText = "Die Zertifikatsdatei konnte nicht geöffnet werden.";
                    if (certSelectionCount > 0)
                        strMsgBoxText += Environment.NewLine + "Es wird mit dem/den anderen ausgesuchten Zertifikat/en verschlüsselt.";
                    else
                        strMsgBoxText += Environment.NewLine + "Es wird nicht verschlüsselt.";

                    MessageBox.Show(strMsgBoxText);
                }
            }
            // With no recipient at all, the click does nothing and the form stays open.
            if (certSelectionCount > 0 || extCertCount > 0)
            {
                int fileCount = 0;
                int errors = 0;
                // Selected certificates come first, the external one last. Example: 2 selected
                // plus 1 external give a length of 3 with the external at index 2.
                CertHolder[] authorizedList = new CertHolder[certSelectionCount + extCertCount];
                for (int i = 0; i < certSelectionCount; i++)
                {
                    // Recipients follow the order of SelectedItems; each row's Tag holds the
                    // CertHolder from AddCertsToListView.
                    authorizedList[i] = (CertHolder)this.lvCertstore.SelectedItems[i].Tag;
                }
                for (int i = 0; i < extCertCount; i++)
                {
                    authorizedList[certSelectionCount+i] = (CertHolder)certsExtCert[i];
                }

                foreach (string file in this.files)
                {
                    fileCount ++;
                    // Each document is written next to the source with ".encrypted" appended; a
                    // failure is only counted and the remaining files are still processed.
                    if(!this.cryptor.encrypt(authorizedList, file, file + ".encrypted"))
                    {
                        errors ++;
                    }
                }
                // Example: three files with one failure give "1 von 3 Dokumenten".
                if(errors == 0)
                {
                    MessageBox.Show("Die Verschlüsselung von "+ fileCount +" Dokumenten verlief erfolgreich.", "Erfolgreich", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show("Die Verschlüsselung war nicht erfolgreich. " + errors + " von " + fileCount + " Dokumenten konnten nicht verschlüsselt werden", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }

                // The form closes after every encryption attempt, whether or not documents failed.
                this.Close();
            }
        }

        /// <summary>
        /// Uses updateSettings, which the constructor creates only for PRO licences. It is called
        /// from the constructor and from the address book button.
        /// </summary>
        private void UpdateCerts()
        {
            try
            {
                // A new importer dialog is created for each update and shown modally.
                certImporter = new Certimport(updateSettings);
                certImporter.ShowDialog();
                // The date is stored whenever the importer dialog returns, so the automatic update
                // waits a day even after a cancelled import. If anything throws, the date stays
                // unchanged and the next start tries again.
                this.SaveLastCertlistUpdate();
                // Reloads the list, which also rebuilds the snapshot and the autocomplete
                // suggestions.
                this.InitCertList();
            }
            catch (Exception e)
            {
                MessageBox.Show("Fehler beim Aktualisieren des Adressbuchs ("+e.Message+")");
            }
        }

        private void SaveLastCertlistUpdate() {
            // Local time, matching the DateTime.Now comparison in the constructor.
            this.cfg.certUpdateLastDate = DateTime.Now;
            // Writes the whole configuration back, not only the date.
            this.cfg.Save(Application.UserAppDataPath + "\\oc-cfg.xml");
        }

        private void btnClearAddressbook_Click(object sender, EventArgs e)
        {
            this.OnClearAddresses();
        }

        /// <summary>
        /// Clears the address book after confirmation
        /// </summary>
        private void OnClearAddresses()
        {
            // Only a Yes answer clears the store; No or closing the box leaves it untouched.
            if (DialogResult.Yes == MessageBox.Show("Dies bereinigt die Adressliste und entfernt alle Zertifikate aus dem entsprechenden Speicher. Bitte führen Sie nach dem löschen eine Aktualisierung durch. \r\n\r\nSoll das Addressbuch geleert werden?", "Adressbuch leeren", MessageBoxButtons.YesNo))
            {
                try {
                    // Certhandler.clearAddressbook is a static call; it does not use
                    // updateSettings or the form's CertStore.
                    Certhandler.clearAddressbook();
                    // Reloads only after a successful clear; on failure the old list stays
                    // visible.
                    this.InitCertList();
                } catch (Exception ex) {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        private void btnAddressbook_Click(object sender, EventArgs e)
        {
            this.UpdateCerts();
        }

        private void btnClearSelection_Click(object sender, EventArgs e)
        {
            // Clears only the selection; the filter and the listed items stay unchanged.
            lvCertstore.SelectedIndices.Clear();
        }

        private void btn_Info_Click(object sender, EventArgs e)
        {
            // Shown modally, so the encryption form waits until the about box closes.
            AboutForm about = new AboutForm();
            about.ShowDialog();
        }

        protected override void Dispose(bool disposing)
        {
            // components holds toolTip1, which is released here along with it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out every control and attaches most event handlers. The order of
        /// Groups.AddRange below fixes the group indexes used by the constants at the top of the
        /// class.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.ListViewGroup listViewGroup1 = new System.Windows.Forms.ListViewGroup("Eigene Zertifikate", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup2 = new System.Windows.Forms.ListViewGroup("Vertrauenswürdige Personen", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup3 = new System.Windows.Forms.ListViewGroup("Andere Personen", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup4 = new System.Windows.Forms.ListViewGroup("lvgExternFiles", System.Windows.Forms.HorizontalAlignment.Left);
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EncryptForm));
            this.btnEncrypt = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lvCertstore = new System.Windows.Forms.ListView();
            this.chSubject = new System.Windows.Forms.ColumnHeader();
            this.chIssuer = new System.Windows.Forms.ColumnHeader();
            this.chSerial = new System.Windows.Forms.ColumnHeader();
            this.chEmail = new System.Windows.Forms.ColumnHeader();
            this.chNotafter = new System.Windows.Forms.ColumnHeader();
            this.lblFilter = new System.Windows.Forms.Label();
            this.txtFilter = new System.Windows.Forms.TextBox();
            this.btnLDAP = new System.Windows.Forms.Button();
            this.btnAddressbook = new System.Windows.Forms.Button();
            this.lvFiles = new System.Windows.Forms.ListView();
            this.hdrName = new System.Windows.Forms.ColumnHeader();
            this.hdrpath = new System.Windows.Forms.ColumnHeader();
            this.hdrsize = new System.Windows.Forms.ColumnHeader();
            this.hdlastchanged = new System.Windows.Forms.ColumnHeader();
            this.grpFiles = new System.Windows.Forms.GroupBox();
            this.label_AnzGewDateien = new System.Windows.Forms.Label();
            this.grpCertificates = new System.Windows.Forms.GroupBox();
            this.btnClearSelection = new System.Windows.Forms.Button();
            this.btnClearAddressbook = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.cb_extCert = new System.Windows.Forms.CheckBox();
            this.btn_Info = new System.Windows.Forms.Button();
            this.grpFiles.SuspendLayout();
            this.grpCertificates.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnEncrypt
            // 
            this.btnEncrypt.Image = global::OfficeCryptor.Properties.Resources._24x24_encrypt;
            this.btnEncrypt.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnEncrypt.Location = new System.Drawing.Point(262, 628);
            this.btnEncrypt.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnEncrypt.Name = "btnEncrypt";
            this.btnEncrypt.Size = new System.Drawing.Size(158, 45);
            this.btnEncrypt.TabIndex = 6;
            this.btnEncrypt.Text = "Verschlüsseln";
            this.btnEncrypt.UseVisualStyleBackColor = true;
            this.btnEncrypt.Click += new System.EventHandler(this.btnEncrypt_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnCancel.Location = new System.Drawing.Point(426, 628);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(145, 45);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "Abbruch";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lvCertstore
            // 
            this.lvCertstore.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvCertstore.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chSubject,
            this.chIssuer,
            this.chSerial,
            this.chEmail,
            this.chNotafter});
            this.lvCertstore.FullRowSelect = true;
            this.lvCertstore.GridLines = true;
            listViewGroup1.Header = "Eigene Zertifikate";
            listViewGroup1.Name = "lvgMyCerts";
            listViewGroup2.Header = "Vertrauenswürdige Personen";
            listViewGroup2.Name = "lvgTrustedPersons";
            listViewGroup3.Header = "Andere Personen";
            listViewGroup3.Name = "lvgOtherPersons";
            listViewGroup4.Header = "lvgExternFiles";
            listViewGroup4.Name = "externe Dateien";
            this.lvCertstore.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            listViewGroup1,
            listViewGroup2,
            listViewGroup3,
            listViewGroup4});
            this.lvCertstore.HideSelection = false;
            this.lvCertstore.Location = new System.Drawing.Point(16, 65);
            this.lvCertstore.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.lvCertstore.Name = "lvCertstore";
            this.lvCertstore.Size = new System.Drawing.Size(790, 224);
            this.lvCertstore.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.lvCertstore.TabIndex = 1;
            this.lvCertstore.UseCompatibleStateImageBehavior = false;
            this.lvCertstore.View = System.Windows.Forms.View.Details;
            // 
            // chSubject
            // 
            this.chSubject.Text = "Inhaber";
            this.chSubject.Width = 227;
            // 
            // chIssuer
            // 
            this.chIssuer.Text = "Herausgeber";
            this.chIssuer.Width = 192;
            // 
            // chSerial
            // 
            this.chSerial.Text = "Seriennr.";
            this.chSerial.Width = 100;
            // 
            // chEmail
            // 
            this.chEmail.Text = "E-Mail-Adresse";
            this.chEmail.Width = 144;
            // 
            // chNotafter
            // 
            this.chNotafter.Text = "gültig bis";
            this.chNotafter.Width = 101;
            // 
            // lblFilter
            // 
            this.lblFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblFilter.AutoSize = true;
            this.lblFilter.Location = new System.Drawing.Point(172, 30);
            this.lblFilter.Name = "lblFilter";
            this.lblFilter.Size = new System.Drawing.Size(82, 20);
            this.lblFilter.TabIndex = 8;
            this.lblFilter.Text = "Liste filtern";
            this.lblFilter.Click += new System.EventHandler(this.lblFilter_Click);
            // 
            // txtFilter
            // 
            this.txtFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFilter.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.txtFilter.Location = new System.Drawing.Point(255, 26);
            this.txtFilter.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.txtFilter.Name = "txtFilter";
            this.txtFilter.Size = new System.Drawing.Size(304, 27);
            this.txtFilter.TabIndex = 7;
            this.txtFilter.TextChanged += new System.EventHandler(this.txtFilter_TextChanged);
            // 
            // btnLDAP
            // 
            this.btnLDAP.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnLDAP.Location = new System.Drawing.Point(347, 297);
            this.btnLDAP.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnLDAP.Name = "btnLDAP";
            this.btnLDAP.Size = new System.Drawing.Size(108, 46);
            this.btnLDAP.TabIndex = 5;
            this.btnLDAP.Text = "LDAP Zugriff";
            this.btnLDAP.UseVisualStyleBackColor = true;
            this.btnLDAP.Visible = false;
            this.btnLDAP.Click += new System.EventHandler(this.btnLDAP_Click);
            // 
            // btnAddressbook
            // 
            this.btnAddressbook.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnAddressbook.AutoSize = true;
            this.btnAddressbook.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnAddressbook.Location = new System.Drawing.Point(21, 297);
            this.btnAddressbook.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnAddressbook.Name = "btnAddressbook";
            this.btnAddressbook.Size = new System.Drawing.Size(132, 46);
            this.btnAddressbook.TabIndex = 3;
            this.btnAddressbook.Text = "Adressbuch";
            this.toolTip1.SetToolTip(this.btnAddressbook, "Manuelle Aktualisierung des Adressbuches");
            this.btnAddressbook.UseVisualStyleBackColor = true;
            this.btnAddressbook.Click += new System.EventHandler(this.btnAddressbook_Click);
            // 
            // lvFiles
            // 
            this.lvFiles.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvFiles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.hdrName,
            this.hdrpath,
            this.hdrsize,
            this.hdlastchanged});
            this.lvFiles.FullRowSelect = true;
            this.lvFiles.GridLines = true;
            this.lvFiles.Location = new System.Drawing.Point(16, 28);
            this.lvFiles.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.lvFiles.MultiSelect = false;
            this.lvFiles.Name = "lvFiles";
            this.lvFiles.Size = new System.Drawing.Size(790, 160);
            this.lvFiles.TabIndex = 1;
            this.lvFiles.UseCompatibleStateImageBehavior = false;
            this.lvFiles.View = System.Windows.Forms.View.Details;
            // 
            // hdrName
            // 
            this.hdrName.Text = "Name";
            this.hdrName.Width = 189;
            // 
            // hdrpath
            // 
            this.hdrpath.Text = "Pfad";
            this.hdrpath.Width = 320;
            // 
            // hdrsize
            // 
            this.hdrsize.Text = "Größe";
            this.hdrsize.Width = 133;
            // 
            // hdlastchanged
            // 
            this.hdlastchanged.Text = "Zuletzt geändert";
            this.hdlastchanged.Width = 101;
            // 
            // grpFiles
            // 
            this.grpFiles.Controls.Add(this.label_AnzGewDateien);
            this.grpFiles.Controls.Add(this.lvFiles);
            this.grpFiles.Location = new System.Drawing.Point(12, 15);
            this.grpFiles.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.grpFiles.Name = "grpFiles";
            this.grpFiles.Padding = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.grpFiles.Size = new System.Drawing.Size(825, 216);
            this.grpFiles.TabIndex = 9;
            this.grpFiles.TabStop = false;
            this.grpFiles.Text = "Datei(en) für die Verschlüsselung";
            // 
            // label_AnzGewDateien
            // 
            this.label_AnzGewDateien.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label_AnzGewDateien.AutoSize = true;
            this.label_AnzGewDateien.Location = new System.Drawing.Point(12, 193);
            this.label_AnzGewDateien.Name = "label_AnzGewDateien";
            this.label_AnzGewDateien.Size = new System.Drawing.Size(161, 20);
            this.label_AnzGewDateien.TabIndex = 10;
            this.label_AnzGewDateien.Text = "X ausgewählte Dateien";
            // 
            // grpCertificates
            // 
            this.grpCertificates.Controls.Add(this.btnClearSelection);
            this.grpCertificates.Controls.Add(this.txtFilter);
            this.grpCertificates.Controls.Add(this.btnClearAddressbook);
            this.grpCertificates.Controls.Add(this.lvCertstore);
            this.grpCertificates.Controls.Add(this.btnAddressbook);
            this.grpCertificates.Controls.Add(this.lblFilter);
            this.grpCertificates.Controls.Add(this.btnLDAP);
            this.grpCertificates.Location = new System.Drawing.Point(12, 239);
            this.grpCertificates.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.grpCertificates.Name = "grpCertificates";
            this.grpCertificates.Padding = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.grpCertificates.Size = new System.Drawing.Size(825, 351);
            this.grpCertificates.TabIndex = 10;
            this.grpCertificates.TabStop = false;
            this.grpCertificates.Text = "Verschlüsselungszertifikat(e)";
            // 
            // btnClearSelection
            // 
            this.btnClearSelection.Location = new System.Drawing.Point(196, 297);
            this.btnClearSelection.Name = "btnClearSelection";
            this.btnClearSelection.Size = new System.Drawing.Size(145, 46);
            this.btnClearSelection.TabIndex = 9;
            this.btnClearSelection.Text = "Auswahl aufheben";
            this.toolTip1.SetToolTip(this.btnClearSelection, "Die Auswahl der angewählten Zertifikate aufheben.");
            this.btnClearSelection.UseVisualStyleBackColor = true;
            this.btnClearSelection.Click += new System.EventHandler(this.btnClearSelection_Click);
            // 
            // btnClearAddressbook
            // 
            this.btnClearAddressbook.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnClearAddressbook.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnClearAddressbook.Image = global::OfficeCryptor.Properties.Resources.icon_clear_2424;
            this.btnClearAddressbook.Location = new System.Drawing.Point(156, 297);
            this.btnClearAddressbook.Margin = new System.Windows.Forms.Padding(0);
            this.btnClearAddressbook.Name = "btnClearAddressbook";
            this.btnClearAddressbook.Size = new System.Drawing.Size(37, 46);
            this.btnClearAddressbook.TabIndex = 4;
            this.toolTip1.SetToolTip(this.btnClearAddressbook, "Manuelles Leeren des Adressbuches");
            this.btnClearAddressbook.UseVisualStyleBackColor = false;
            this.btnClearAddressbook.Click += new System.EventHandler(this.btnClearAddressbook_Click);
            // 
            // cb_extCert
            // 
            this.cb_extCert.AutoSize = true;
            this.cb_extCert.Location = new System.Drawing.Point(284, 597);
            this.cb_extCert.Name = "cb_extCert";
            this.cb_extCert.Size = new System.Drawing.Size(270, 24);
            this.cb_extCert.TabIndex = 11;
            this.cb_extCert.Text = "Verschlüsselung f. externes Zertifikat";
            this.toolTip1.SetToolTip(this.cb_extCert, "Soll die Verschlüsselung für ein externes Zertifikat erfolgen, muss dies hier ausgewählt werden\r\nVor dem Verschlüsseln erfolgt eine Abfrage zum Ort der Zertifikatsdatei.\r\n");
            this.cb_extCert.UseVisualStyleBackColor = true;
            // 
            // btn_Info
            // 
            this.btn_Info.Image = global::OfficeCryptor.Properties.Resources._16x16_info1;
            this.btn_Info.Location = new System.Drawing.Point(12, 628);
            this.btn_Info.Name = "btn_Info";
            this.btn_Info.Size = new System.Drawing.Size(42, 45);
            this.btn_Info.TabIndex = 12;
            this.toolTip1.SetToolTip(this.btn_Info, "Infos über den OfficeCryptor");
            this.btn_Info.UseVisualStyleBackColor = true;
            this.btn_Info.Click += new System.EventHandler(this.btn_Info_Click);
            // 
            // EncryptForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(855, 686);
            this.Controls.Add(this.btn_Info);
            this.Controls.Add(this.cb_extCert);
            this.Controls.Add(this.grpCertificates);
            this.Controls.Add(this.grpFiles);
            this.Controls.Add(this.btnEncrypt);
            this.Controls.Add(this.btnCancel);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "EncryptForm";
            this.Text = "EncryptForm";
            this.grpFiles.ResumeLayout(false);
            this.grpFiles.PerformLayout();
            this.grpCertificates.ResumeLayout(false);
            this.grpCertificates.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
