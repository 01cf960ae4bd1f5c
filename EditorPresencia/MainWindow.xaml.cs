/*
 * Runs a two-panel WPF window for reviewing attendance entries and comments ("observacions"). Each
 * grid shows a CollectionView over an in-memory collection, filtered by user and date range, and
 * for entries also by shift. Each filter change stores the choice in a field and rebuilds the
 * view, which drops the grid's selection. Selecting a row copies it into an edit form. The save,
 * delete, regularise and export buttons act on that selection, on the checked entries or on the
 * visible rows, then call the model's Update or Delete and redraw. A user or shift with Id 0,
 * labelled "Tots", stands for no filter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using EditorRegistres;
using Microsoft.Win32;
using Persistencia.Models;

namespace EditorPresencia
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Rejects any run of characters other than digits, comma, dot and minus; the Hours box
        /// still accepts "1.2.3" or "--", which the save check refuses.
        /// </summary>
        private static readonly Regex _regex = new Regex("[^0-9,.-]+");

        /// <summary>
        /// Replaced after a delete or refresh; because Redraw builds a new view over whatever this
        /// field holds, the grid follows the new instance.
        /// </summary>
        private ObservableCollection<Entry> entries;
        private ObservableCollection<Comment> comments;

        /// <summary>
        /// Entry filter state, kept apart from the comment filter fields below so that each panel
        /// keeps its own filters; a null user or shift, or one with Id 0, matches everything, and
        /// the date bounds default to the widest DateTime range.
        /// </summary>
        private User _user;
        private DateTime _minDate;
        private DateTime _maxDate;
        private Shift _shift;
        private User _userComments;
        private DateTime _minDateComments;
        private DateTime _maxDateComments;

        /// <summary>
        /// Row last selected in each grid; the save, update and delete handlers act on it, and it
        /// turns null when the grid loses its selection.
        /// </summary>
        private Entry _selEntry;
        private Comment _selComment;

        /// <summary>
        /// Every read calls User.GetCollection again rather than keeping a reference in this class.
        /// </summary>
        public ObservableCollection<User> UsersItemSource => User.GetCollection();

        public ObservableCollection<Shift> ShiftsItemSource => Shift.GetCollection();

        private static bool IsTextAllowed(string text)
        {
            // Returns true when the text holds no forbidden character, so an empty string is
            // allowed.
            return !_regex.IsMatch(text);
        }

        public MainWindow()
        {
            InitializeComponent();
            entries = Entry.GetCollection();
            comments = Comment.GetCollection();

            _user = null;
            _minDate = DateTime.MinValue; 
            _maxDate = DateTime.MaxValue;
            _shift = null;
            _userComments = null;
            _minDateComments = DateTime.MinValue;
            _maxDateComments = DateTime.MaxValue;

            // These first views carry no filter, so the grids show every row until a filter
            // handler calls Redraw or RedrawComments.
            CollectionViewSource viewSource = new CollectionViewSource { Source = entries };
            ICollectionView viewDgEntries = viewSource.View;

            CollectionViewSource viewSourceComments = new CollectionViewSource { Source = comments };
            ICollectionView viewDgComments = viewSourceComments.View;

            // The placeholder's dates are never looked at by the filters, which only test the Id.
            ShiftsItemSource.Add(new Shift(0, "Tots", DateTime.Today, DateTime.Today));
            UsersItemSource.Add(new User(0, "Tots", "", 1));

            dgEntries.ItemsSource = viewDgEntries;
            dgComments.ItemsSource = viewDgComments;
            cbUsers.ItemsSource = UsersItemSource;
            cbUsersComments.ItemsSource = UsersItemSource;
            cbUsersCommentForm.ItemsSource = UsersItemSource;
            cbShifts.ItemsSource = ShiftsItemSource;
            cbShiftsForm.ItemsSource = ShiftsItemSource;
            // Selection starts on the last item; when that is the "Tots" placeholder added above,
            // the Id 0 test in Filter lets every user or shift through.
            cbUsers.SelectedIndex = cbUsers.Items.Count - 1;
            cbShifts.SelectedIndex = cbShifts.Items.Count - 1;
        }

        private void Redraw()
        {
            // A fresh view is built each time, rather than refreshing the old one, so a grid bound
            // earlier to another collection instance picks up the current one.
            CollectionViewSource viewSource = new CollectionViewSource { Source = entries };
            ICollectionView viewDgEntries = viewSource.View;
            viewDgEntries.Filter = Filter();
            dgEntries.ItemsSource = viewDgEntries;
        }

        private void ForceRedraw()
        {
            // Takes the collection that Entry.RefreshCollection returns, instead of the one
            // already held, before rebuilding the view.
            entries = Entry.RefreshCollection();
            Redraw();
        }

        private void RedrawComments()
        {
            CollectionViewSource viewSource = new CollectionViewSource { Source = comments };
            ICollectionView viewDgComments = viewSource.View;
            viewDgComments.Filter = FilterComments();
            dgComments.ItemsSource = viewDgComments;
        }

        private Predicate<object> Filter()
        {
            // Both date bounds are inclusive; an entry passes only if it matches the user, the
            // date range and the shift together, and with all filters at their defaults every
            // entry passes.
            return item => ((_user == null || _user.Id == 0) || ((Entry)item).User == _user) && ((Entry)item).Date >= _minDate && ((Entry)item).Date <= _maxDate && ((_shift == null || _shift.Id == 0) || ((Entry)item).Shift == _shift);
        }

        private Predicate<object> FilterComments()
        {
            return item => ((_userComments == null || _userComments.Id == 0) || ((Comment)item).User == _userComments) && ((Comment)item).Date >= _minDateComments && ((Comment)item).Date <= _maxDateComments;
        }

        private void CbUsers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _user = (User)cbUsers.SelectedItem;
            Redraw();
        }
        private void DpMinDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dpMinDate.SelectedDate.HasValue)
            {
                _minDate = dpMinDate.SelectedDate.Value;
            }
            else
            {
                _minDate = DateTime.MinValue;
            }
            // Keeps the end picker's calendar from showing days before the chosen start; clearing
            // the start sets DateTime.MinValue, which leaves the calendar open.
            dpMaxDate.DisplayDateStart = _minDate;
            Redraw();
        }
        private void DpMaxDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dpMaxDate.SelectedDate.HasValue)
            {
                _maxDate = dpMaxDate.SelectedDate.Value;
            }
            else
            {
                _maxDate = DateTime.MaxValue;
            }
            // Mirror of the start picker: the start calendar cannot show days after the chosen
            // end.
            dpMinDate.DisplayDateEnd = _maxDate;
            Redraw();
        }
        private void CbShifts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _shift = (Shift)cbShifts.SelectedItem;
            Redraw();
        }
        private void DgEntries_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With no row selected, as after a Redraw, the form is cleared.
            _selEntry = dgEntries.SelectedIndex < 0 ? null : (Entry)dgEntries.SelectedItems[0];
            if (_selEntry != null)
            {
                tpEntryTime.Value = _selEntry.EntryTime;
                tpDepartureTime.Value = _selEntry.DepartureTime;
                cbShiftsForm.SelectedItem = _selEntry.Shift;
                dpDate.SelectedDate = _selEntry.Date;
            }
            else
            {
                tpEntryTime.Value = null;
                tpDepartureTime.Value = null;
                cbShiftsForm.SelectedItem = null;
                dpDate.SelectedDate = null;
            }
        }
        private void CbCheckAll_Changed(object sender, RoutedEventArgs e)
        {
            foreach (Entry i in dgEntries.Items)
            {
                // Walks only the rows the grid shows, so entries hidden by the filters keep their
                // check state; each row is matched back to the held collection by Id.
                entries.Where(en => en.Id == i.Id).First().IsSelected = cbCheckAll.IsChecked == true;
            }
            // Rebuilding the view makes the grid re-read IsSelected for every row.
            Redraw();
        }
        private void CbCheckOne_Changed(object sender, RoutedEventArgs e)
        {
            var checkbox = (CheckBox)sender;
            ((Entry)checkbox.DataContext).IsSelected = checkbox.IsChecked == true;
        }
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            if (_selEntry == null)
            {
                MessageBox.Show("Selecciona una entrada.", "Modificar entrada", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Departure time may stay empty, and the shift combo may be empty too; only entry time
            // and date are required.
            if (!tpEntryTime.Value.HasValue || !dpDate.SelectedDate.HasValue)
            {
                MessageBox.Show("La data d'entrada és obligatoria.", "Modificar entrada", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            } 
            
            // The values are written onto the selected object before Update, so they stay on it
            // whether Update returns true or false.
            _selEntry.EntryTime = tpEntryTime.Value.Value;
            _selEntry.DepartureTime = tpDepartureTime.Value;
            _selEntry.Shift = (Shift)cbShiftsForm.SelectedItem;
            _selEntry.Date = dpDate.SelectedDate.Value;

            var updated = _selEntry.Update();

            // Redraw drops the grid selection, which clears the form through
            // DgEntries_SelectionChanged.
            Redraw();
            if (updated)
            {
                MessageBox.Show("Entrada modificada correctament", "Modificar entrada", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show("Error al modificar l'entrada", "Modificar entrada", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void BtnRegularitzar_Click(object sender, RoutedEventArgs e)
        {
            var rand = new Random();
            var modEntries = new List<bool>();
            foreach (Entry en in entries.Where(en => en.IsSelected))
            {
                // Only entries whose DepartureReason is exactly the empty string get new times; a
                // null or non-empty reason leaves the times as they were, but the entry is still
                // unchecked and saved below.
                if (en.DepartureReason == string.Empty)
                {
                    //entrada
                    int h = en.Shift.EntryTime.Hour;
                    // Minutes fall in 0–9 and seconds in 0–58, since Next excludes its upper
                    // bound.
                    int m = rand.Next(0, 10);
                    int s = rand.Next(0, 59);
                    // Each part is padded to two digits; for a shift starting at hour 8 with m = 3
                    // and s = 7 this gives "08:03:07".
                    var time = (h > 9 ? string.Format("{0}", h) : string.Format("0{0}", h))
                        + ":"
                        + (m > 9 ? string.Format("{0}", m) : string.Format("0{0}", m))
                        + ":"
                        + (s > 9 ? string.Format("{0}", s) : string.Format("0{0}", s));
                    // With no date in the format, ParseExact fills in the current date, so the new
                    // time is stamped with today's date.
                    en.EntryTime = DateTime.ParseExact(time, "H:mm:ss", null);
                    //sortida
                    h = en.Shift.DepartureTime.Hour;
                    m = rand.Next(0, 10);
                    s = rand.Next(0, 59);
                    time = (h > 9 ? string.Format("{0}", h) : string.Format("0{0}", h))
                        + ":"
                        + (m > 9 ? string.Format("{0}", m) : string.Format("0{0}", m))
                        + ":"
                        + (s > 9 ? string.Format("{0}", s) : string.Format("0{0}", s));
                    en.DepartureTime = DateTime.ParseExact(time, "H:mm:ss", null);
                }
                // Unchecking every processed entry means a second click does nothing until rows
                // are checked again.
                en.IsSelected = false;
                modEntries.Add(en.Update());
            }
            Redraw();
            // Reports successes over attempts; if three of four Update calls return true, the text
            // reads "3/4", and with nothing checked it reads "0/0".
            MessageBox.Show(
            string.Format(
                "Entrades modificades correctament: {0}/{1}",
                modEntries.Where(r => r == true).Count(),
                modEntries.Count()
                ),
            "Modificar entrada", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        
        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (_selEntry == null)
            {
                MessageBox.Show("Selecciona una entrada.", "Esborrar entrada", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var response = MessageBox.Show("Estas segur/a?", "Esborrar entrada", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            if (response == MessageBoxResult.Yes)
            {
                // After Delete the list comes from Entry.GetCollection, not RefreshCollection as
                // in ForceRedraw.
                _selEntry.Delete();
                entries = Entry.GetCollection();
                Redraw();
            }
        }
        private void BtnOpenObs_Click(object sender, RoutedEventArgs e)
        {
            // Hidden, unlike Collapsed, keeps the panel's layout space while it is not shown.
            editorContainer.Visibility = Visibility.Hidden;
            obsContainer.Visibility = Visibility.Visible;
        }
        private void BtnOpenEditor_Click(object sender, RoutedEventArgs e)
        {
            obsContainer.Visibility = Visibility.Hidden;
            editorContainer.Visibility = Visibility.Visible;
        }
        private void DgComments_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _selComment = dgComments.SelectedIndex < 0 ? null : (Comment)dgComments.SelectedItems[0];
            if (_selComment != null)
            {
                cbUsersCommentForm.SelectedItem = _selComment.User;
                dpDateCommentForm.SelectedDate = _selComment.Date;
                // ToString uses the current culture, the same one float.TryParse uses when saving,
                // so the shown text parses back on the same machine.
                tbHoursCommentForm.Text = _selComment.Hours.ToString();
                tbTextCommentForm.Text = _selComment.Text;
            }
            else
            {
                cbUsersCommentForm.SelectedItem = null;
                dpDateCommentForm.SelectedDate = null;
                tbHoursCommentForm.Text = null;
                tbTextCommentForm.Text = null;
            }

        }
        private void CbUsersComments_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _userComments = (User)cbUsersComments.SelectedItem;
            RedrawComments();
        }
        private void DpMinDateComments_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dpMinDateComments.SelectedDate.HasValue)
            {
                _minDateComments = dpMinDateComments.SelectedDate.Value;
            }
            else
            {
                _minDateComments = DateTime.MinValue;
            }
            // Same linking of the two calendars as on the entries panel, applied to the comment
            // date pickers.
            dpMaxDateComments.DisplayDateStart = _minDateComments;
            RedrawComments();
        }
        private void DpMaxDateComments_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dpMaxDateComments.SelectedDate.HasValue)
            {
                _maxDateComments = dpMaxDateComments.SelectedDate.Value;
            }
            else
            {
                _maxDateComments = DateTime.MaxValue;
            }
            dpMinDateComments.DisplayDateEnd = _maxDateComments;
            RedrawComments();
        }
        private void BtnDeleteComment_Click(object sender, RoutedEventArgs e)
        {
            if (_selComment == null)
            {
                MessageBox.Show("Selecciona una observació.", "Esborrar observació", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var response = MessageBox.Show("Estas segur/a?", "Esborrar observació", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            if (response == MessageBoxResult.Yes)
            {
                _selComment.Delete();
                comments = Comment.GetCollection();
                RedrawComments();
            }
        }
        private void BtnUpdateComment_Click(object sender, RoutedEventArgs e)
        {
            if (_selComment == null)
            {
                MessageBox.Show("Selecciona una observació.", "Modificar observació", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Id 0 is the "Tots" placeholder and is rejected as a comment owner; hours that are not a
            // number count as empty.
            if (cbUsersCommentForm.SelectedItem == null || ((User)cbUsersCommentForm.SelectedItem).Id == 0 || !dpDateCommentForm.SelectedDate.HasValue || tbHoursCommentForm.Text == "" || tbTextCommentForm.Text == "" || !float.TryParse(tbHoursCommentForm.Text, out float hours))
            {
                MessageBox.Show("Tots els camps son obligatoris.", "Modificar observació", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // UserId and User are both set from the same combo item so they cannot disagree on the
            // object.
            _selComment.UserId = ((User)cbUsersCommentForm.SelectedItem).Id;
            _selComment.User = (User)cbUsersCommentForm.SelectedItem;
            _selComment.Date = dpDateCommentForm.SelectedDate.Value;
            // float.TryParse follows the current culture, so whether "," or "." counts as the decimal
            // mark depends on the machine.
            _selComment.Hours = hours;
            _selComment.Text = tbTextCommentForm.Text;

            var updated = _selComment.Update();

            // Rebuilding the view drops the selection, which empties the comment form through
            // DgComments_SelectionChanged.
            RedrawComments();

            if (updated)
            {
                MessageBox.Show("Observació modificada correctament", "Modificar observació", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show("Error al modificar l'observació", "Modificar observació", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private void BtnCreateComment_Click(object sender, RoutedEventArgs e)
        {
            CommentForm commentForm = new CommentForm();
            // ShowDialog blocks until the form closes; the reload below runs whether or not a
            // comment was created.
            commentForm.ShowDialog();
            comments = Comment.GetCollection();
            RedrawComments();
        }
        private void BtnExportComment_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog { Filter = "CSV (*.csv)|*.csv", FileName = "observacions.csv" };
            // ShowDialog returns a nullable bool, so a cancel and a null result both stop here.
            if (saveFileDialog.ShowDialog() != true)
                return;

            // The grid's items are the comments that pass the user and date filters; the text is
            // quoted so that its line breaks and separators survive.
            var lines = new List<string> { "Usuari;Data;Hores;Observació" };
            foreach (Comment comment in dgComments.Items)
            {
                // Fields are separated by ";", so a comma used as the decimal mark in Hours does
                // not split the field; doubling each quote inside the text keeps the quoted field
                // intact, so a text of He said "ok" is written as "He said ""ok""".
                lines.Add(string.Format("{0};{1};{2};\"{3}\"", comment.User.Name, comment.DateString, comment.Hours, comment.Text.Replace("\"", "\"\"")));
            }
            // WriteAllLines replaces any file of that name, and Encoding.UTF8 writes a byte-order
            // mark ahead of the text.
            File.WriteAllLines(saveFileDialog.FileName, lines, Encoding.UTF8);

            MessageBox.Show("Observacions exportades correctament", "Exportar observacions", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        private void TbHoursCommentForm_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled stops the typed text from reaching the box, so the whole
            // typed text is rejected if it contains any forbidden character.
            e.Handled = !IsTextAllowed(e.Text);
        }
        private void BtnRefrescar_Click(object sender, RoutedEventArgs e)
        {
            ForceRedraw();
        }
        private void BtnCreateEntry_Click(object sender, RoutedEventArgs e)
        {
            EntryForm entryForm = new EntryForm();
            entryForm.ShowDialog();
            // Reloads the entries once the dialog closes so that a newly created entry shows up in
            // the grid.
            ForceRedraw();
        }
    }
}
