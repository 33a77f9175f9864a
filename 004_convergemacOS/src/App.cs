using Xamarin.Forms;

namespace News
{
    /// <summary>
    /// The app: its one screen is MainPage.
    /// </summary>
    public class App : Application
    {
        public App()
        {
            // The name of the icon font that MainPage.xaml asks for as {StaticResource icon}.
            Resources = new ResourceDictionary { { "icon", "icofont" } };
            MainPage = new converge.MainPage();
        }
    }
}
