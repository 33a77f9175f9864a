using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace converge
{
    /// <summary>
    /// The app's page: taps on views, and the folder panel.
    /// </summary>
    public class base_page : ContentPage
    {
        /// <summary>
        /// Attaches to the view a tap recogniser for that many taps that calls the handler.
        /// </summary>
        public void tapped(View view, EventHandler handler, int taps)
        {
            var recogniser = new TapGestureRecognizer { NumberOfTapsRequired = taps };
            recogniser.Tapped += handler;
            view.GestureRecognizers.Add(recogniser);
        }

        /// <summary>
        /// Opens the folder panel and waits for the chosen folder's path; "" when the panel was
        /// cancelled.
        /// </summary>
        public async Task<string> folder_picker()
        {
            var directory = DependencyService.Get<directory_interface>();
            directory.open_folder("");
            string path;
            while ((path = directory.open_folder_path()) == null)
            {
                await Task.Delay(15);
            }
            return path;
        }
    }

    /// <summary>
    /// The host's folders: the app group container and the folder panel.
    /// </summary>
    public interface directory_interface
    {
        string app_group_container();
        string open_folder(string path);
        string open_folder_path();
    }
}

namespace noob
{
    /// <summary>
    /// The host's file access, fetched by MainPage from DependencyService.
    /// </summary>
    public interface files_i
    {
    }
}
