using System.Windows;

namespace EditorRegistres
{
    /// <summary>
    /// Lógica de interacción para App.xaml
    /// </summary>
    public partial class App : Application
    {

    }
}
