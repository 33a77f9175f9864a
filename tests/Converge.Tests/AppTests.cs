using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using converge;
using converge.macOS;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace Converge.Tests
{
    /// <summary>
    /// Starts the app through MainClass on the stand-in host, with a temporary home folder; standard
    /// input plays the person at the page.
    /// </summary>
    public class AppTests : DataFolder
    {
        /// <summary>
        /// A Films folder with two videos, one inside Drama, and a notes.txt; the indexing tests
        /// expect only the two videos back, as paths relative to this folder.
        /// </summary>
        readonly string movies;

        public AppTests()
        {
            movies = Path.Combine(folder, "Films");
            Directory.CreateDirectory(Path.Combine(movies, "Drama"));
            File.WriteAllText(Path.Combine(movies, "Alien 1979.mkv"), "");
            File.WriteAllText(Path.Combine(movies, "Drama", "Heat.mp4"), "");
            File.WriteAllText(Path.Combine(movies, "notes.txt"), "");
        }

        /// <summary>
        /// Answer finds the get_movies reply by its counter 2, while show_settings runs the
        /// display_settings callback under counter 1.
        /// </summary>
        const string show_settings = "[{\"action\":\"run_callback\",\"name\":\"display_settings\",\"message_counter\":1}]";
        const string get_movies = "[{\"action\":\"get_movies\",\"message_counter\":2}]";

        string Run(params string[] lines)
        {
            Environment.SetEnvironmentVariable("HOME", folder);
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            var output = new StringWriter();
            var input = Console.In;
            var standard = Console.Out;
            // The last line is terminated too, so the app reads every line whole.
            Console.SetIn(new StringReader(string.Join("\n", lines) + "\n"));
            Console.SetOut(output);
            // The finally puts the console back even when the app throws, so later tests neither
            // read this input nor write into this output.
            try
            {
                typeof(AppDelegate).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                Console.SetIn(input);
                Console.SetOut(standard);
            }
            return output.ToString();
        }

        /// <summary>Runs the app in a process of its own, whose documents folder is the temporary home.</summary>
        string RunProcess(params string[] lines)
        {
            // Input is closed after writing so the app sees its end, and output is read to the end
            // before WaitForExit, since waiting first could block once the pipe's buffer fills.
            var start = new ProcessStartInfo("mono", "convergemacOS.exe")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
            };
            start.EnvironmentVariables["HOME"] = folder;
            using (var app = Process.Start(start))
            {
                app.StandardInput.Write(string.Join("\n", lines) + "\n");
                app.StandardInput.Close();
                string output = app.StandardOutput.ReadToEnd();
                app.WaitForExit();
                return output;
            }
        }

        static T View<T>(string name) where T : Element => ((MainPage)Application.Current.MainPage).FindByName<T>(name);

        /// <summary>The answer to the message with that counter, from the scripts the app ran in its page.</summary>
        static JToken Answer(string output, int counter)
        {
            // Each such line holds a JSON string literal: 21 is the prefix's length and Length -
            // 22 also drops the closing parenthesis, so app.receive_messages("[...]") yields
            // "[...]", which is then parsed as the array of answers.
            var scripts = output.Split('\n').Where(line => line.StartsWith("app.receive_messages("));
            var answers = scripts.SelectMany(script => JArray.Parse(JsonConvert.DeserializeObject<string>(script.Substring(21, script.Length - 22))));
            // Single fails the test when no answer, or more than one, carries that counter.
            return answers.Single(answer => (int)answer["message_counter"] == counter)["message"];
        }

        string[] Indexed() => Answer(Run(get_movies), 2).Select(movie => (string)movie["filepath"]).ToArray();

        [Fact]
        public void The_app_starts_shows_MainPage_and_answers_a_message()
        {
            string output = Run(get_movies);
            Assert.IsType<MainPage>(Application.Current.MainPage);
            Assert.Empty(Answer(output, 2));
        }

        [Fact]
        public void Display_settings_shows_the_overlay_and_cancel_closes_it()
        {
            Run(show_settings);
            Assert.True(View<StackLayout>("black_overlay").IsVisible);
            Assert.Equal(1, View<StackLayout>("black_overlay").Opacity);

            Run(show_settings, "tap cancel_and_exit");
            Assert.False(View<StackLayout>("black_overlay").IsVisible);
        }

        [Fact]
        public void A_new_folder_is_confirmed_with_yes_then_indexed_and_the_library_reloads()
        {
            // Stopping at save_and_exit leaves the confirmation warning up, with the chosen folder
            // shown ending in a slash.
            Run(show_settings, "tap source_location", movies, "tap save_and_exit");
            Assert.True(View<StackLayout>("warning_message").IsVisible);
            Assert.Equal(movies + "/", View<Label>("source_location_value").Text);

            string output = Run(show_settings, "tap source_location", movies, "tap save_and_exit", "tap yes_button");
            Assert.Contains("app.menu_sidebar.trigger_library_click()", output);
            Assert.False(View<StackLayout>("black_overlay").IsVisible);
            Assert.Equal(new[] { "Alien 1979.mkv", "Drama/Heat.mp4" }, Indexed());
        }

        [Fact]
        public void No_drops_the_new_folder_and_the_same_folder_reindexes_without_asking()
        {
            Run(show_settings, "tap source_location", movies, "tap save_and_exit", "tap yes_button");
            string other = Path.Combine(folder, "Other");
            Directory.CreateDirectory(other);
            // After no_button, a second save_and_exit keeps the earlier folder and shows no
            // warning.
            Run(show_settings, "tap source_location", other, "tap save_and_exit", "tap no_button", "tap save_and_exit");
            Assert.False(View<StackLayout>("warning_message").IsVisible);
            Assert.Equal(movies + "/", View<Label>("source_location_value").Text);

            File.Delete(Path.Combine(movies, "Alien 1979.mkv"));
            File.WriteAllText(Path.Combine(movies, "Ran 1985.avi"), "");
            // Saving the same folder again skips the warning and reindexes: the deleted Alien
            // drops out and Ran appears, listed in path order.
            string output = Run(show_settings, "tap source_location", movies, "tap save_and_exit");
            Assert.False(View<StackLayout>("warning_message").IsVisible);
            Assert.Contains("app.menu_sidebar.trigger_library_click()", output);
            Assert.Equal(new[] { "Drama/Heat.mp4", "Ran 1985.avi" }, Indexed());
        }

        [Fact]
        public void A_folder_that_is_gone_shows_the_error_message()
        {
            Run(show_settings, "tap source_location", movies, "tap save_and_exit", "tap yes_button");
            Directory.Delete(movies, true);
            // The stored location no longer exists on disk, so saving it gives the error text.
            Run(show_settings, "tap source_location", movies, "tap save_and_exit");
            Assert.Equal("Movies Folder location incorrect", View<Label>("error_message_value").Text);
        }

        [Fact]
        public void Generate_playlist_queue_writes_the_days_playlist_with_full_paths()
        {
            Run(show_settings, "tap source_location", movies, "tap save_and_exit", "tap yes_button");
            // A stored path may start with a separator; it stays under the movies location.
            RunProcess("[{\"action\":\"_movie\",\"path\":\"/Ran 1985.avi\",\"message_counter\":2},{\"action\":\"add_to_queue\",\"movie_id\":2,\"message_counter\":3},{\"action\":\"add_to_queue\",\"movie_id\":1,\"message_counter\":4},{\"action\":\"add_to_queue\",\"movie_id\":3,\"message_counter\":5}]",
                "[{\"action\":\"generate_playlist_queue\",\"message_counter\":6}]");
            string playlist = Path.Combine(folder, "Movies", "Noob Cinema", "NoobCinema-playlist-" + DateTime.Now.ToString("yyyy-MM-dd") + ".m3u");
            // Indexing gave Alien id 1 and Drama/Heat.mp4 id 2, and _movie added Ran as id 3, so
            // the queue 2, 1, 3 lists Heat, Alien, Ran, each under one #EXTINF line and prefixed
            // with the movies location.
            Assert.Equal("#EXTINF:1448,0\n" + movies + "/Drama/Heat.mp4\n#EXTINF:1448,0\n" + movies + "/Alien 1979.mkv\n#EXTINF:1448,0\n" + movies + "/Ran 1985.avi\n", File.ReadAllText(playlist));
        }

        [Fact]
        public void Reload_button_reloads_the_page_and_one_loop_goes_on_polling()
        {
            // Reloading prints a second page loaded line after the first load.
            string output = Run("tap reload_button");
            Assert.Equal(2, output.Split('\n').Count(line => line == "page loaded"));

            // Each loop asks the page once and then waits for an answer that never comes.
            var web = new MainPage().FindByName<WebView>("web");
            // The handler returns a task that never completes, so each loop stops at its first
            // script and each poll stands for one loop.
            int polls = 0;
            ((IWebViewController)web).EvaluateJavaScriptRequested += script => { polls++; return new TaskCompletionSource<string>().Task; };
            for (int loads = 0; loads < 2; loads++)
            {
                ((IWebViewController)web).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, web.Source, "", WebNavigationResult.Success));
            }
            // Two Navigated events but one poll: a second load does not start a second loop.
            Assert.Equal(1, polls);
        }
    }
}
