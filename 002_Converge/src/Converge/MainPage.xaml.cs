/*
 * Hosts an HTML front end in a web view and links it to native code. After the first load, a loop
 * pulls queued messages from the page script, passes them to init_base, and sends each reply back
 * into the page. Two delegates are registered on init_base by name: one shows the settings overlay
 * and one writes an .m3u playlist. In the settings overlay the user picks a movies folder, and
 * confirming it saves the folder to local_data and runs index_files. index_files brings the movies
 * table in line with the video files under that folder. Stored file paths are relative to the
 * saved movies location, so index_files and generate_playlist both depend on that same root.
 */
using System;
using Xamarin.Forms;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using noob;
using System.Collections;
using Newtonsoft.Json;
using Microsoft.Data.Sqlite;
namespace converge{
    [Xamarin.Forms.Xaml.XamlCompilation (Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class MainPage : base_page
    {
        /// <summary>
        /// Takes a JSON array of relative paths, appends them as an .m3u playlist and returns true.
        /// </summary>
        private Func<string, bool> generate_playlist;
        /// <summary>
        /// Folder chosen in the picker but not yet saved. Null or empty means nothing is pending,
        /// and the save and confirm handlers check this before acting.
        /// </summary>
        private string picked_folder;
        private string app_container_path;
        private directory_interface directory;
        private Func<bool> settings_callback;
        private CubicBezierEasings.easings easings;
        private Easing results_easing;
        private Easing ease_in_out;
        private Easing fade_in_ease;
        private Easing fade_out_ease;
        private Easing ease_out_x;
        private Easing ease_out_x_2;
        private local_data_instance local_data;
        private construct.init_base init_base;
        private files_i files;
        /// <summary>
        /// Ends both the poll loop and the test loop when true; each loop checks it on every pass.
        /// </summary>
        private bool stop = false;
        /// <summary>
        /// Keeps later Navigated events, such as a reload, from starting a second poll loop.
        /// </summary>
        private bool polling = false;
        public MainPage()
        {
            InitializeComponent ();
            files = DependencyService.Get<files_i>();
            directory = DependencyService.Get<directory_interface>();
            app_container_path = directory.app_group_container();
            // File.Create below fails if this folder is missing, so the folder is created first.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
            // File.Create truncates any existing file, so the file always holds only the latest
            // container path.
            using (var writer = new StreamWriter(File.Create(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "app_container_path.txt"))))
            {
                writer.Write(app_container_path);
            }
            
            init_base = new construct.init_base();
            local_data = new local_data_instance();
            // Loads movies_location, which init_settings and index_files read later.
            local_data.get_preferences();
            var source = new HtmlWebViewSource();
            source.Html = File.ReadAllText("movies_output.html");
            // Polling starts only after the page has first loaded, since app.get_messages exists
            // only in the page; a reload keeps the one loop.
            web.Navigated += (s, e) =>
            {
                if (!polling)
                {
                    polling = true;
                    poll();
                }
            };
            web.Source = source;
            easings = new CubicBezierEasings.easings();
            // Each easing is a cubic Bézier curve built from four control values. The FadeTo calls
            // use these curves.
            results_easing = easings.bezier(0.79, 0.25, 0, 0.93);
            ease_in_out = easings.bezier(1, 0.3, 0.31, 0.55);
            fade_in_ease = easings.bezier(0.24, 0.82, 0.26, 0.84);
            fade_out_ease = easings.bezier(0.46, 0.64, 0.04, 0.84);
            ease_out_x = easings.bezier(0.73, 0.79, 0.06, 0.76);
            ease_out_x_2 = easings.bezier(0.47, 0.53, 0.31, 0.96);
            // create the generate playlist function here
            generate_playlist =  s => {
                // The name holds only the date, so every playlist made on the same day goes to one
                // file. AppendAllText then adds to that file instead of replacing it.
                var playlist_file_name = "NoobCinema-playlist-"+DateTime.Now.ToString("yyyy-MM-dd")+".m3u";
                string folder_path = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Movies"), "Noob Cinema");
                Directory.CreateDirectory(folder_path);
                folder_path = Path.Combine(folder_path, playlist_file_name);
                // s must be a JSON array of paths relative to the movies location; each entry is
                // joined back onto that location, with any separator that it starts with dropped.
                var playlist_files = JsonConvert.DeserializeObject<List<string>>(s);
                string playlist_content = "";
                foreach(var file in playlist_files)
                {
                    // Each entry gets the same fixed EXTINF line before its path.
                    playlist_content += "#EXTINF:1448,0\n";
                    // Example: with movies_location "/m" and entry "/a/b.mp4", trimming gives
                    // "a/b.mp4" and the result is "/m/a/b.mp4". Without the trim, Path.Combine
                    // would return the rooted second part on its own.
                    playlist_content += Path.Combine(local_data.movies_location, file.TrimStart(Path.DirectorySeparatorChar))+"\n";
                }
                File.AppendAllText(folder_path, playlist_content);
                return true;
            };
            // Must run after get_preferences, because it shows movies_location.
            init_settings();
            black_overlay.BackgroundColor = Color.FromRgba(0,0,0,.8);
            settings_callback = () => {
                display_settings();
                return true;
            };
            init_base.set_callback(settings_callback, "display_settings");
            init_base.set_callback(generate_playlist, "generate_playlist");
            // A reload fires Navigated again, but the polling flag keeps a single loop running.
            tapped(reload_button, (s, e) => {
                
                web.Reload();
                
            }, 1);
            
        }
        /// <summary>
        /// Sets up the settings flow. The picker sets picked_folder. Save shows a warning if the
        /// pick differs from the stored location. Yes stores the pick and re-indexes, and No
        /// discards it.
        /// </summary>
        public void init_settings()
        {
            warning_message.BackgroundColor = Color.FromRgba(255,255,255,.05);
            source_location_value.Text = local_data.movies_location;
            tapped(yes_button, async (s, e) => {
                warning_message.IsVisible = false;
                // The index is rebuilt only if the picked folder still exists.
                if (Directory.Exists(picked_folder))
                {
                    local_data.set_preferences(picked_folder);
                    local_data.get_preferences();
                    await this.index_files(local_data.movies_location);
                    // The overlay hides only after indexing finishes, so the library click then
                    // sees the updated table.
                    await black_overlay.FadeTo(0, 650, this.ease_out_x_2);
                    black_overlay.IsVisible = false;
                    web.EvaluateJavaScriptAsync("app.menu_sidebar.trigger_library_click()");
                    picked_folder = null;
                }
            }, 1);

            // Cancel leaves picked_folder as it is, so a later save still acts on the earlier
            // pick.
            tapped(cancel_and_exit, async (s, e) => {
                warning_message.IsVisible = false;
                await black_overlay.FadeTo(0, 650, this.ease_out_x_2);
                black_overlay.IsVisible = false;
            }, 1);

            tapped(no_button, (s, e) => {
                warning_message.IsVisible = false;
                picked_folder = null;
                source_location_value.Text = local_data.movies_location;
            }, 1);
            tapped(save_and_exit, async (s, e) => {
                // need to check that the values have changed
                if(picked_folder != null && picked_folder.Length > 0)
                {
                    if (picked_folder != local_data.movies_location)
                    {
                        warning_message.IsVisible = true;
                    } else
                    {
                        // When the pick matches the stored folder, the library is re-indexed
                        // without asking.
                        await this.index_files(local_data.movies_location);
                        await black_overlay.FadeTo(0, 650, this.ease_out_x_2);
                        black_overlay.IsVisible = false;
                        web.EvaluateJavaScriptAsync("app.menu_sidebar.trigger_library_click()");
                    }
                }
            }, 1);

            tapped(source_location, async (s, e) => {
                var file = await folder_picker();
                if (file != null && file.Length > 0)
                {
                    picked_folder = file;
                    source_location_value.Text = file;
                }
            }, 1);
        }
        /// <summary>
        /// Deletes database rows whose file is gone, then inserts a row for each file not yet
        /// stored. It returns true whether or not an error occurred.
        /// </summary>
        async public Task<bool> index_files(string root, string type = "0")
        {
            try
            {
                // grab all movies from app database
                var movies = local_data.get_movies();

                // load all files from folder
                // Scans every subfolder, so one library run covers the whole tree below root.
                var files = get_files(root, @"\.m4v|\.mp4|\.mkv|\.avi|\.wmv|\.mov|\.flv|\.3gp|\.mpg|\.ts|\.rm", System.IO.SearchOption.AllDirectories).ToList();
                var files_new = new List<string>();
                foreach (var file in files)
                {
                    // Removes the root prefix. With root "/m", "/m/a/b.mp4" becomes "/a/b.mp4" and
                    // keeps its leading separator, which generate_playlist trims off later. If
                    // root ends in a separator, the result is "a/b.mp4".
                    files_new.Add(file.Substring(root.Length));
                }
                var found = new List<string>();
                // Stored paths must exactly match these stripped paths, so a change in root form,
                // such as adding a trailing separator, makes every row look missing.
                foreach (Dictionary<string,object> movie in movies)
                {
                    //check for index
                    var location = movie["filepath"].ToString();
                    var index = files_new.IndexOf(location);
                    // if index is -1,   then that file does not exist, so delete it from the app database
                    if (index == -1)
                    {
                        local_data.delete_movie(Convert.ToInt32(movie["id"]));
                    } else
                    {
                        found.Add(movie["filepath"].ToString());
                    }
                }
                // insert new located files that doesn't exist in app databse
                foreach (var file in files_new)
                {
                    // Paths found in the table are skipped. Every other file on disk becomes a new
                    // row.
                    var found_index = found.IndexOf(file);
                    if(found_index == -1)
                    {
                        var new_movie = new Dictionary<string, object>();
                        new_movie.Add("filepath", file);
                        if (file.IndexOf(System.IO.Path.DirectorySeparatorChar) != -1)
                        {
                            // The filename is the last segment. "/a/b.mp4" splits into "", "a" and
                            // "b.mp4", giving "b.mp4".
                            var filepath_parts = new List<string>(file.Split(System.IO.Path.DirectorySeparatorChar));
                            var filename = filepath_parts[filepath_parts.Count-1];
                            new_movie.Add("filename", filename);
                        } else
                        {
                            new_movie.Add("filename", file);
                        }
                        local_data.insert(new_movie, "movies");
                    }
                }
            } catch (Exception)
            {
                // Any exception ends indexing here, including a missing root folder. Deletions or
                // inserts already made before the exception stay in place.
                error_message("Movies Folder location incorrect");
            }
            
            return true;
        }
        /* This displays an error message on the top of the window in red */
        async public void error_message(string message)
        {
            // The label stays visible for 1.5 seconds. If a second call starts before then, the
            // first call's delay hides the label early.
            error_message_value.Text = message;
            error_message_value.BackgroundColor = Color.FromRgba(.9, .02, .01,.8);
            error_message_value.IsVisible = true;
            await Task.Delay(1500);
            error_message_value.IsVisible = false;
        } 
        // provide a function to get files from a folder which accepts a search option and a regular expression to match extensions against
        public IEnumerable<string> get_files(string path, string searchPatternExpression = "",
        System.IO.SearchOption searchOption = System.IO.SearchOption.AllDirectories)
        {
            // The pattern is matched against the extension including its dot, ignoring case, so
            // ".MP4" matches. IsMatch finds the pattern anywhere in the extension, and an empty
            // pattern matches every file.
            var reSearchPattern = new System.Text.RegularExpressions.Regex(searchPatternExpression, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            return Directory.EnumerateFiles(path, "*", searchOption)
                .Where(file =>
                reSearchPattern.IsMatch(System.IO.Path.GetExtension(file)));
        }
        /* This is used to display the settings page with a fade in */
        async public void display_settings()
        {
            
            // Opacity is reset to 0 before the overlay is shown, so each fade starts from
            // transparent.
            black_overlay.Opacity = 0;
            black_overlay.IsVisible = true;
            await black_overlay.FadeTo(1, 750, ease_in_out);
        }  
        /// <summary>
        /// Runs as async void until stop is set, pausing between rounds. An exception here ends the
        /// loop.
        /// </summary>
        async public void poll()
        {
            while (!stop)
            {
                // grab the js messages
                var message = await web.EvaluateJavaScriptAsync("app.get_messages()");
                // "[]" and "" mean the page has no queued messages, so no reply is sent.
                if (message != "[]" && message != "")
                {
                    // Whatever init_base returns is turned into text with ToString and sent back
                    // as the reply.
                    var response = init_base.receive_messages(message);
                    var response_converted = response.ToString();
                    // Single quotes become &apos; and the text is then JSON-encoded, so it reaches
                    // the page as one string literal argument.
                    await web.EvaluateJavaScriptAsync("app.receive_messages("+JsonConvert.SerializeObject(response_converted.Replace("'", "&apos;"))+")");
                }
                
                // pause here for 15ms
                await Task.Delay(15);
            }
        }
        /// <summary>
        /// Starts a task that calls test_2 over and over until stop is set.
        /// </summary>
        public void test()
        {
            var taskFactory = new TaskFactory();
            taskFactory.StartNew(async () => {
                while (!stop)
                {
                   await test_2();
                }
            } , TaskCreationOptions.RunContinuationsAsynchronously);
        }
        async public Task<bool>  test_2()
        {
            // Lists one fixed folder and joins the file names into a string that is then dropped.
            // The method always returns true.
            var files = Directory.EnumerateFiles("/Users/user/Downloads").ToList();
            string f = "";
            foreach(var file in files)
            {
                f += file;
            }
            return true;
        }
        
    }
}
