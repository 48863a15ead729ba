/*
 * Drives EncryptForm as a shown, non-modal window, finds its controls by name and answers its
 * modal dialogs through TestBase.OnDialog. Each test puts certificates into the My, TrustedPeople
 * and AddressBook stores and writes the config file before opening the form, because the form
 * reads both while it opens. The licence flag given to Open decides whether the address book
 * buttons and the daily update at start are active. The tests cover the grouped certificate list,
 * preselection from the config, document lists, encryption, filtering and sorting, the about
 * dialog, and updating and clearing the address book.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using OfficeCryptor;
using Xunit;
using Zalritec.Officesigner.Baselib.License;
using Zalritec.Officesigner.Cryptlib;

namespace Security.Tests
{
    public class EncryptFormTests : TestBase
    {
        /// <summary>
        /// Writes a small text document into the test folder and returns its full path. The form
        /// lists only the file name.
        /// </summary>
        private string Doc(string name)
        {
            string path = Path.Combine(Dir, name);
            File.WriteAllText(path, "content of " + name);
            return path;
        }

        private EncryptForm Open(string doc, string list, bool pro)
        {
            // Show runs the form's loading, so lists are filled and start-up dialogs are raised
            // inside Open. That is why the daily update test sets OnDialog before calling it.
            EncryptForm form = new EncryptForm(doc, list, new License(pro));
            form.Show();
            return form;
        }

        [Fact]
        public void Opens_for_a_document_with_the_three_stores_in_their_groups()
        {
            AddCert(StoreName.My, "alice");
            AddCert(StoreName.TrustedPeople, "bob");
            AddCert(StoreName.AddressBook, "carol");
            Config cfg = new Config(ConfigFile);
            // The saved serial and CA name preselect the matching certificate when the form opens.
            // The single selected item checked below is that certificate.
            cfg.certserial = "008A01";
            cfg.certca = "Test CA";
            cfg.Save(ConfigFile);

            EncryptForm form = Open(Doc("a.txt"), "", false);
            ListView lv = (ListView)Find(form, "lvCertstore");

            // Each item lands in the group of its store: group 0 is My, group 1 TrustedPeople,
            // group 2 AddressBook. An item shows name, issuing CA, serial, e-mail and expiry date,
            // in the order the next assertion lists.
            Assert.Equal(3, lv.Items.Count);
            ListViewItem alice = lv.Groups[0].Items[0];
            Assert.Equal(new[] { "Alice Meyer", "Test CA", "008A01", "alice@example.org", Cert("alice").NotAfter.ToShortDateString() },
                new[] { alice.Text, alice.SubItems[1].Text, alice.SubItems[2].Text, alice.SubItems[3].Text, alice.SubItems[4].Text });
            Assert.Equal("Bob Schmidt", lv.Groups[1].Items[0].Text);
            Assert.Equal("Carol Weber", lv.Groups[2].Items[0].Text);
            Assert.Single(lv.SelectedItems);
            Assert.Same(alice, lv.SelectedItems[0]);
            Assert.Equal("a.txt", ((ListView)Find(form, "lvFiles")).Items[0].Text);
            Assert.Equal("1 ausgewählte Dateien", Find(form, "label_AnzGewDateien").Text);
            form.Dispose();
        }

        [Fact]
        public void Encrypts_the_documents_for_the_selected_certificates_and_counts_an_unreadable_one_as_failed()
        {
            AddCert(StoreName.My, "alice");
            AddCert(StoreName.AddressBook, "carol");
            AddCert(StoreName.TrustedPeople, "bob");
            string doc = Doc("a.txt");
            string list = Path.Combine(Dir, "list.txt");
            // The list file holds a real document, a blank line and a path that doesn't exist. The
            // blank line is skipped, and the missing path fails.
            File.WriteAllLines(list, new[] { doc, "", Path.Combine(Dir, "missing.txt") });
            EncryptForm form = Open("", list, false);
            ListView lv = (ListView)Find(form, "lvCertstore");
            // Selects the My and the AddressBook certificates. The TrustedPeople one stays
            // unselected and must not become a recipient.
            lv.Groups[0].Items[0].Selected = true;
            lv.Groups[2].Items[0].Selected = true;

            string caption = null;
            // The missing document makes the form show one message box captioned Fehler. The
            // handler records its caption and closes it with OK.
            OnDialog(delegate (Form box) { caption = box.Text; box.DialogResult = DialogResult.OK; });
            ((Button)Find(form, "btnEncrypt")).PerformClick();

            Assert.Equal("Fehler", caption);
            // The missing document gets no encrypted file. The real one is encrypted for exactly
            // the two selected serials, and the form closes itself after encrypting.
            Assert.False(File.Exists(Path.Combine(Dir, "missing.txt.encrypted")));
            var recipients = new Cryptor().getRecipients(doc + ".encrypted");
            Assert.Equal(new[] { "008A01", "1C03" }, recipients.Cast<Recipient>().Select(r => r.Serial).OrderBy(x => x));
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void Opens_with_a_list_file_for_all_listed_documents()
        {
            string list = Path.Combine(Dir, "list.txt");
            File.WriteAllLines(list, new[] { Doc("a.txt"), "", Doc("b.txt") });
            EncryptForm form = Open("", list, false);

            // The blank line between the two documents is skipped, which gives two files and a
            // count of 2.
            Assert.Equal(new[] { "a.txt", "b.txt" }, ((ListView)Find(form, "lvFiles")).Items.Cast<ListViewItem>().Select(i => i.Text));
            Assert.Equal("2 ausgewählte Dateien", Find(form, "label_AnzGewDateien").Text);
            form.Dispose();
        }

        [Fact]
        public void Filter_narrows_and_widens_the_list_column_click_sorts_by_name_and_the_selection_clears()
        {
            AddCert(StoreName.AddressBook, "carol");
            AddCert(StoreName.AddressBook, "bob");
            AddCert(StoreName.AddressBook, "erin");
            EncryptForm form = Open(Doc("a.txt"), "", false);
            ListView lv = (ListView)Find(form, "lvCertstore");
            TextBox filter = (TextBox)Find(form, "txtFilter");
            // Surnames are offered as entries of their own in the filter's autocomplete source.
            Assert.Contains("Schmidt", filter.AutoCompleteCustomSource.Cast<string>());

            // The upper-case filter text leaves the one certificate whose name contains it, so
            // matching ignores case. An empty filter brings all three back.
            filter.Text = "WEB";
            Assert.Equal("Carol Weber", lv.Items.Cast<ListViewItem>().Single().Text);
            filter.Text = "";
            Assert.Equal(3, lv.Items.Count);

            // OnColumnClick is protected, so it is invoked through reflection to raise ColumnClick
            // for column 2, the serial column. The form then installs a ListViewSorter, and for
            // these three certificates the result is reverse alphabetical order by name.
            typeof(ListView).GetMethod("OnColumnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(lv, new object[] { new ColumnClickEventArgs(2) });
            Assert.IsType<EncryptForm.ListViewSorter>(lv.ListViewItemSorter);
            Assert.Equal(new[] { "Erin Gross", "Carol Weber", "Bob Schmidt" }, lv.Items.Cast<ListViewItem>().Select(i => i.Text));

            lv.Items[0].Selected = true;
            lv.Items[2].Selected = true;
            ((Button)Find(form, "btnClearSelection")).PerformClick();
            // After the clear button, no items remain selected, although two were selected just
            // before.
            Assert.Empty(lv.SelectedItems);
            form.Dispose();
        }

        [Fact]
        public void Double_click_hands_the_selected_certificate_to_the_Windows_certificate_dialog()
        {
            AddCert(StoreName.My, "alice");
            EncryptForm form = Open(Doc("a.txt"), "", false);
            ListView lv = (ListView)Find(form, "lvCertstore");
            MethodInfo doubleClick = typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance);

            // With nothing selected, a double click does nothing. Once an item is selected, the
            // handler reaches the certificate dialog, which throws NotImplementedException in this
            // environment. Reflection wraps that exception in TargetInvocationException.
            doubleClick.Invoke(lv, new object[] { EventArgs.Empty });
            lv.Items[0].Selected = true;
            Exception e = Assert.Throws<TargetInvocationException>(() => doubleClick.Invoke(lv, new object[] { EventArgs.Empty }));
            Assert.IsType<NotImplementedException>(e.InnerException);
            form.Dispose();
        }

        [Fact]
        public void About_shows_name_and_version_and_cancel_closes_the_window()
        {
            EncryptForm form = Open(Doc("a.txt"), "", false);
            string about = null;
            // The about dialog's first control is its label. The handler reads the label and
            // presses OK, after which the main form must still be open; Cancel then disposes it.
            OnDialog(delegate (Form dialog) { about = dialog.Controls[0].Text; ((Button)Find(dialog, "btnOk")).PerformClick(); });
            ((Button)Find(form, "btn_Info")).PerformClick();
            Assert.Equal("OfficeCryptor " + typeof(EncryptForm).Assembly.GetName().Version, about);
            Assert.False(form.IsDisposed);

            ((Button)Find(form, "btnCancel")).PerformClick();
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void The_standard_licence_hides_the_address_book_buttons()
        {
            EncryptForm form = Open(Doc("a.txt"), "", false);
            Assert.False(Find(form, "btnAddressbook").Visible);
            Assert.False(Find(form, "btnClearAddressbook").Visible);
            // The title carries the current user name after two spaces. StartsWith leaves whatever
            // follows unchecked.
            Assert.StartsWith("OfficeCryptor  (lizenziert für " + Environment.UserName + ")", form.Text);
            form.Dispose();
        }

        [Fact]
        public void Pro_updates_the_address_book_from_the_web_folder_and_saves_the_date()
        {
            using (WebFolder web = new WebFolder(Path.Combine(Dir, "web"), "dave", "erin"))
            {
                Config cfg = new Config(ConfigFile);
                cfg.certUpdateUrl = web.Url;
                // The automatic update is turned off, so only the button press contacts the web
                // folder.
                cfg.certUpdateAutomatic = false;
                cfg.Save(ConfigFile);
                EncryptForm form = Open(Doc("a.txt"), "", true);
                Assert.True(Find(form, "btnAddressbook").Visible);

                // The handler presses Aktualisieren in the Certimport dialog and then closes it.
                // Afterwards both served certificates must be in the AddressBook group, and the
                // config must hold today as the last update date.
                OnDialog(delegate (Form dialog) { ((Button)Find(dialog, "btnInstall")).PerformClick(); dialog.Close(); });
                ((Button)Find(form, "btnAddressbook")).PerformClick();

                Assert.Equal(2, StoreCount(StoreName.AddressBook));
                ListView lv = (ListView)Find(form, "lvCertstore");
                Assert.Equal(new[] { "Dave Ott", "Erin Gross" }, lv.Groups[2].Items.Cast<ListViewItem>().Select(i => i.Text).OrderBy(t => t));
                Assert.Equal(DateTime.Today, new Config(ConfigFile).certUpdateLastDate);
                form.Dispose();
            }
        }

        [Fact]
        public void Pro_daily_update_at_start_reports_an_unreachable_list_and_keeps_the_last_date()
        {
            Config cfg = new Config(ConfigFile);
            cfg.certUpdateUrl = "http://127.0.0.1:1/";
            cfg.certUpdateAutomatic = true;
            // With automatic update on and the last date two days back, opening the form tries the
            // daily update against an unreachable address.
            cfg.certUpdateLastDate = DateTime.Today.AddDays(-2);
            cfg.Save(ConfigFile);

            bool reported = false;
            // Any modal dialog other than Certimport counts as the report, so an error box is
            // expected instead of the update dialog. The saved date must stay two days back
            // because nothing was installed.
            OnDialog(delegate (Form box) { reported = !(box is Zalritec.Officesigner.Gui.Encrypt.Certimport); box.DialogResult = DialogResult.OK; });
            EncryptForm form = Open(Doc("a.txt"), "", true);

            Assert.True(reported);
            Assert.Equal(DateTime.Today.AddDays(-2), new Config(ConfigFile).certUpdateLastDate);
            form.Dispose();
        }

        [Fact]
        public void Pro_clears_the_address_book_only_after_confirmation()
        {
            AddCert(StoreName.AddressBook, "carol");
            AddCert(StoreName.AddressBook, "bob");
            Config cfg = new Config(ConfigFile);
            cfg.certUpdateAutomatic = false;
            cfg.Save(ConfigFile);
            EncryptForm form = Open(Doc("a.txt"), "", true);
            ListView lv = (ListView)Find(form, "lvCertstore");

            // Answering No keeps both certificates. Answering Yes empties both the store and the
            // form's AddressBook group.
            OnDialog(delegate (Form box) { box.DialogResult = DialogResult.No; });
            ((Button)Find(form, "btnClearAddressbook")).PerformClick();
            Assert.Equal(2, StoreCount(StoreName.AddressBook));

            OnDialog(delegate (Form box) { box.DialogResult = DialogResult.Yes; });
            ((Button)Find(form, "btnClearAddressbook")).PerformClick();
            Assert.Equal(0, StoreCount(StoreName.AddressBook));
            Assert.Empty(lv.Groups[2].Items);
            form.Dispose();
        }
    }
}
