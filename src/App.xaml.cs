using System.Windows;

namespace UI
{
    public partial class App : Application
    {
    }
}
