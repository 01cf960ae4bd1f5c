using System.Windows.Controls;

namespace EditorPresencia.Views
{
    /// <summary>
    /// Lógica de interacción para Cell.xaml
    /// </summary>
    public partial class Cell : UserControl
    {
        /// <summary>
        /// The control has no logic; all of its layout lives in the markup.
        /// </summary>
        public Cell()
        {
            InitializeComponent();
        }
    }
}
