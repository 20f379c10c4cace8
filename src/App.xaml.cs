using System.Windows;

namespace Trakker
{
    public partial class App : Application
    {
    }
}
