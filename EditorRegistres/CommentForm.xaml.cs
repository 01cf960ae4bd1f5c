/*
 * Dialog that collects a user, date, hours and text and saves them as a new Comment record. The
 * regex filters keystrokes into the hours box, and the save handler then requires every field and
 * a parseable hours value before calling Insert and closing.
 */
using Persistencia.Models;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace EditorRegistres
{
    /// <summary>
    /// Lógica de interacción para CommentForm.xaml
    /// </summary>
    public partial class CommentForm : Window
    {
        /// <summary>
        /// One or more characters outside digits, comma, dot and minus make it match, so "1.5"
        /// passes and "1h" fails.
        /// </summary>
        private static readonly Regex _regex = new Regex("[^0-9,.-]+"); //regex that matches disallowed text

        public ObservableCollection<User> UsersItemSource { get => User.GetCollection(); } //binded property

        private static bool IsTextAllowed(string text)
        {
            return !_regex.IsMatch(text);
        }

        public CommentForm()
        {
            InitializeComponent();

            // A user with Id 0 is added to the collection, and the save check treats that Id as no
            // selection.
            UsersItemSource.Add(new User(0, "", "", 1));
            cbUser.ItemsSource = UsersItemSource;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // Every field is required; a selected user with Id 0, or hours that are not a number,
            // count as empty.
            if (cbUser.SelectedItem == null || ((User)cbUser.SelectedItem).Id == 0 || dpDate.SelectedDate == null || tbHours.Text == "" || tbText.Text == "" || !float.TryParse(tbHours.Text, out float hours))
            {
                MessageBox.Show("Tots els camps son obligatoris.", "Crear observació", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            Comment comment = new Comment(0, ((User)cbUser.SelectedItem).Id, dpDate.SelectedDate.Value, hours, tbText.Text);
            comment.Insert();
            Close();
        }

        private void TbHours_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Handling the event drops the typed text before it reaches the box.
            e.Handled = !IsTextAllowed(e.Text);
        }
    }
}
