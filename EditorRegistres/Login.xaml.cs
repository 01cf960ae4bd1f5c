using EditorPresencia;
using Persistencia.Database;
using System;
using System.Windows;

namespace EditorRegistres
{
    /// <summary>
    /// Lógica de interacción para Login.xaml
    /// </summary>
    public partial class Login : Window
    {
        public Login()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A stored key signs in without asking; with none stored, Initialize returns false.
            try
            {
                if (Connection.Initialize())
                    OpenMainWindow();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Entrar", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void BtnLogin_Click(object sender, RoutedEventArgs e)
        {
            // A key that no company holds throws "Clau incorrecta".
            try
            {
                Connection.Initialize(pbKey.Password);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Entrar", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            Connection.StoreKey(pbKey.Password);
            OpenMainWindow();
        }

        private void OpenMainWindow()
        {
            new MainWindow().Show();
            Close();
        }
    }
}
