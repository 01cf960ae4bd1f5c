/*
 * Dialog that collects a user, shift, date, entry time and optional departure time and inserts
 * them as a new Entry record. Each property fetches its collection through GetCollection, and the
 * constructor binds the lists once.
 */
using Persistencia.Models;
using System.Collections.ObjectModel;
using System.Windows;

namespace EditorRegistres
{
    /// <summary>
    /// Lógica de interacción para EntryForm.xaml
    /// </summary>
    public partial class EntryForm : Window
    {
        public ObservableCollection<User> UsersItemSource { get => User.GetCollection(); } //binded property
        public ObservableCollection<Shift> ShiftsItemSource { get => Shift.GetCollection(); } //binded property

        public EntryForm()
        {
            InitializeComponent();

            cbUser.ItemsSource = UsersItemSource;
            cbShift.ItemsSource = ShiftsItemSource;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // Departure time is left out of this check, so it may stay blank; a user or shift with
            // Id 0 counts as missing.
            if (cbUser.SelectedItem == null || ((User)cbUser.SelectedItem).Id == 0 || cbShift.SelectedItem == null || ((Shift)cbShift.SelectedItem).Id == 0 || dpDate.SelectedDate == null || string.IsNullOrEmpty(tpEntryTime.Text))
            {
                MessageBox.Show("Tots els camps son obligatoris.", "Crear entrada", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // Both times are parsed from the pickers' text, and an empty departure becomes null
            // rather than a parsed time.
            Entry entry = new Entry(0, ((User)cbUser.SelectedItem).Id, ((Shift)cbShift.SelectedItem).Id, null, dpDate.SelectedDate.Value, System.DateTime.Parse(tpEntryTime.Text), !string.IsNullOrEmpty(tpDepartureTime.Text) ? (System.DateTime?)System.DateTime.Parse(tpDepartureTime.Text) : null);
            entry.Insert();
            Close();
        }
    }
}
