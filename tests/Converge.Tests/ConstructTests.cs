/*
 * Tests the message layer on its own, with no page: Send wraps one message as the page would,
 * passes it through init_base.receive_messages and returns the single answer. rows, a local_data
 * on the same database, sets up or reads what the messages do not reach, such as watch_log entries
 * and creation dates. The database sits in the temporary folder from DataFolder, so each test
 * starts from empty tables. Callbacks the host would register are replaced by delegates given to
 * set_callback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using construct;
using Newtonsoft.Json.Linq;
using noob_base_sharp;
using Pchp.Core;
using Xunit;

namespace Converge.Tests
{
    public class ConstructTests : DataFolder
    {
        readonly init_base app;
        readonly local_data rows = new local_data();

        public ConstructTests()
        {
            app = new init_base();
            rows.init(null);
        }

        /// <summary>Sends one message through receive_messages as the page does and returns its answer.</summary>
        JToken Send(string action, object fields = null)
        {
            // action and the counter are set after the fields are copied, so they override any
            // field of the same name.
            var message = fields == null ? new JObject() : JObject.FromObject(fields);
            message["action"] = action;
            message["message_counter"] = 7;
            // Wrapped in a one-element array like the page's batches; the reply must hold exactly
            // one answer echoing counter 7.
            var answers = JArray.Parse(app.receive_messages(new JArray(message).ToString()).ToString());
            Assert.Equal(7, (int)answers.Single()["message_counter"]);
            return answers[0]["message"];
        }

        long AddMovie(string path) => (long)Send("_movie", new { path });

        static List<string> Paths(JToken movies) => movies.Select(movie => (string)movie["filepath"]).ToList();

        /// <summary>
        /// Rows come back as column-to-value dictionaries with integer columns as long, hence 1979L
        /// below.
        /// </summary>
        List<Dictionary<string, object>> Table(string sql) => rows.query_(sql);

        [Fact]
        public void Receive_messages_answers_each_message_with_its_counter()
        {
            // Answers keep the order of the batch, each with its own counter, and an empty
            // database gives empty lists.
            string answer = app.receive_messages("[{\"action\":\"get_movies\",\"message_counter\":3},{\"action\":\"get_trash\",\"message_counter\":4}]").ToString();
            Assert.Equal("[{\"message\":[],\"message_counter\":3},{\"message\":[],\"message_counter\":4}]", answer);
        }

        [Fact]
        public void Listings_filter_trash_favorites_and_watch_history()
        {
            long kept = AddMovie("/a.mkv"), trashed = AddMovie("/b.mkv"), favorite = AddMovie("/c.mkv");
            // deleted = 1 moves b to the trash, which keeps it out of every list below except
            // get_trash.
            Send("update_movie", new { id = trashed, deleted = 1 });
            Send("favorite_movie", new { id = favorite, favorite = 1 });
            // Only a gets a watch_log row, so only a counts as watched.
            rows.execute("INSERT INTO watch_log (movie_id) VALUES (" + kept + ")");

            Assert.Equal(new[] { "/a.mkv", "/c.mkv" }, Paths(Send("get_movies")));
            Assert.Equal(new[] { "/b.mkv" }, Paths(Send("get_trash")));
            Assert.Equal(new[] { "/c.mkv" }, Paths(Send("get_favorites")));
            Assert.Equal(new[] { "/a.mkv", "/c.mkv" }, Paths(Send("get_recently_added")));
            Assert.Equal(new[] { "/a.mkv" }, Paths(Send("get_recently_watched")));
            // A movie watched within the year leaves the not-watched list.
            Assert.Equal(new[] { "/c.mkv" }, Paths(Send("get_recently_not_watched")));

            // Backdating every movie and watch to 2000 puts them all outside the recent windows,
            // so a counts as not watched again.
            rows.execute("UPDATE movies SET created = '2000-01-01 00:00:00'");
            rows.execute("UPDATE watch_log SET created = '2000-01-01 00:00:00'");
            Assert.Empty(Send("get_recently_added"));
            Assert.Empty(Send("get_recently_watched"));
            Assert.Equal(new[] { "/a.mkv", "/c.mkv" }, Paths(Send("get_recently_not_watched")));
        }

        [Fact]
        public void Movie_messages_add_find_update_and_remove_movies()
        {
            long id = AddMovie("/Films/Alien (1979)/alien.mkv");
            // Adding the same path again returns the first id rather than making a second row.
            Assert.Equal(id, AddMovie("/Films/Alien (1979)/alien.mkv"));
            Assert.Equal(1979L, Table("SELECT year FROM movies").Single()["year"]);

            // @checked because checked is a C# keyword; the field sent is still named checked.
            Send("toggle_movie", new { id, @checked = 0 });
            Send("update_movie", new { id, movie_title = "Alien's" });
            var movie = Table("SELECT * FROM movies").Single();
            Assert.Equal(new object[] { 0L, "Alien's" }, new[] { movie["checked"], movie["movie_title"] });

            rows.execute("UPDATE movies SET year = NULL");
            // reset_years fills the cleared year back in from the path, here 1979.
            Send("reset_years");
            Assert.Equal(1979L, Table("SELECT year FROM movies").Single()["year"]);

            Send("delete_movie", new { id });
            Assert.Empty(Table("SELECT * FROM movies"));

            AddMovie("/x.mkv");
            // add_to_queue and folder put rows in queue and folders so reset has something to
            // empty.
            Send("add_to_queue", new { movie_id = 1 });
            Send("folder", new { name = "Kept" });
            Send("reset");
            // UNION ALL over the three tables is empty only when movies, queue and folders all
            // are.
            Assert.Empty(Table("SELECT id FROM movies UNION ALL SELECT id FROM queue UNION ALL SELECT id FROM folders"));
        }

        [Fact]
        public void An_id_of_minus_one_inserts_instead_of_updating()
        {
            long first = AddMovie("/a.mkv");
            // The id goes as the string -1; the reply is the new row's id, not the first movie's.
            long inserted = (long)Send("update_movie", new { id = "-1", filepath = "/b.mkv" });
            Assert.NotEqual(first, inserted);
            Assert.Equal(new[] { "/a.mkv", "/b.mkv" }, Paths(Send("get_movies")));
        }

        [Fact]
        public void Queue_messages_add_remove_randomise_and_clear()
        {
            var ids = new[] { AddMovie("/a.mkv"), AddMovie("/b.mkv"), AddMovie("/c.mkv"), AddMovie("/d.mkv") };
            foreach (var id in ids) Send("add_to_queue", new { movie_id = id });
            // Adding a queued movie again moves it to the end instead of listing it twice, hence
            // b, c, d, a.
            Send("add_to_queue", new { movie_id = ids[0] });
            Assert.Equal(new[] { "/b.mkv", "/c.mkv", "/d.mkv", "/a.mkv" }, Paths(Send("queue")));

            Send("remove_from_queue", new { movie_id = ids[2] });
            Send("randomise_queue");
            // Randomising keeps every queued movie, once each.
            Assert.Equal(new[] { "/a.mkv", "/b.mkv", "/d.mkv" }, Paths(Send("queue")).OrderBy(p => p));

            Send("clear_queue");
            Assert.Empty(Send("queue"));

            // Asks for 3 values from a list of 5, so each must be an index from 0 to 4.
            var values = Send("random_list_values", new { list_count = 5, select_count = 3 }).Select(v => (long)v).ToList();
            Assert.Equal(3, values.Count);
            Assert.All(values, v => Assert.InRange(v, 0, 4));
        }

        [Fact]
        public void Generate_playlist_queue_hands_the_paths_to_the_callback_and_empties_the_queue()
        {
            string handed = null;
            bool shown = false;
            // The casts give each lambda a delegate type: generate_playlist receives the queued
            // paths as one JSON array string, and display_settings takes no argument.
            app.set_callback((Func<string, bool>)(paths => { handed = paths; return true; }), "generate_playlist");
            app.set_callback((Func<bool>)(() => shown = true), "display_settings");
            Send("add_to_queue", new { movie_id = AddMovie("/b/film.mkv") });
            Send("add_to_queue", new { movie_id = AddMovie("/a/other.mkv") });

            Send("generate_playlist_queue");
            // The paths arrive in queue order, not sorted, and the queue table is emptied
            // afterwards.
            Assert.Equal(new[] { "/b/film.mkv", "/a/other.mkv" }, JArray.Parse(handed).Select(p => (string)p));
            Assert.Empty(Table("SELECT * FROM queue"));

            Send("run_callback", new { name = "display_settings" });
            Assert.True(shown);
        }

        [Fact]
        public void Folder_messages_keep_folders_and_their_movies()
        {
            long folder = (long)Send("folder", new { name = "Drama" });
            // With an id the folder message renames that folder; without one it makes a new folder
            // and returns its id.
            Send("folder", new { id = folder, name = "Dramas" });
            Send("folder", new { name = "Other" });
            Assert.Equal(new[] { "Dramas", "Other" }, Send("get_folders").Select(f => (string)f["name"]));
            Assert.Equal("Dramas", (string)Send("get_folder", new { id = folder })["name"]);

            long movie = AddMovie("/a.mkv");
            Send("add_movie_to_folder", new { movie_id = movie, folder_id = folder });
            // A second identical add still leaves a single movie_folder row.
            Send("add_movie_to_folder", new { movie_id = movie, folder_id = folder });
            Assert.Single(Table("SELECT * FROM movie_folder"));
            Assert.Equal(new[] { "/a.mkv" }, Paths(Send("get_folder_movies", new { id = folder })));

            Send("remove_movie_from_folder", new { movie_id = movie, folder_id = folder });
            Assert.Empty(Send("get_folder_movies", new { id = folder }));
            Send("delete_folder", new { id = folder });
            Assert.Equal(new[] { "Other" }, Send("get_folders").Select(f => (string)f["name"]));
        }

        [Fact]
        public void Genre_messages_save_list_and_delete_genres()
        {
            Send("update_genre", new { name = "Horror" });
            long genre = (long)Send("get_genres").Single()["id"];
            long movie = AddMovie("/a.mkv");
            // genre holds the genre's id; deleting the genre sets that column back to null.
            Send("update_movie", new { id = movie, genre });

            Send("delete_genre", new { id = genre });
            Assert.Empty(Send("get_genres"));
            Assert.Null(Table("SELECT genre FROM movies").Single()["genre"]);
        }

        [Fact]
        public void Settings_and_preferences_are_saved_and_read()
        {
            Send("save_setting", new { property = "view", value = "grid" });
            // Saving the same property twice keeps one row holding the latest value.
            Send("save_setting", new { property = "view", value = "list" });
            var setting = Send("get_settings").Single();
            Assert.Equal(new[] { "view", "list" }, new[] { (string)setting["property"], (string)setting["value"] });

            // One preferences message stores both locations, read back by get_preferences.
            Send("preferences", new { tv_shows_location = "/shows", movies_location = "/movies" });
            var preferences = Send("get_preferences");
            Assert.Equal(new[] { "/shows", "/movies" }, new[] { (string)preferences["tv_shows_location"], (string)preferences["movies_location"] });
        }

        [Fact]
        public void A_statement_made_with_values_and_a_table_generates_for_that_table()
        {
            // statement gets the column values as a PhpArray, a null second argument and the table
            // name; its output carries that table under the key table.
            var made = new statement(new PhpArray { { "filepath", "/a.mkv" } }, PhpValue.Null, "movies");
            Assert.Equal("movies", made.GetOutput().Array["table"].ToString());
        }

        [Fact]
        public void Play_movie_opens_the_file_from_the_preferred_location_and_logs_it()
        {
            string movies = Path.Combine(folder, "movies");
            string marker = Path.Combine(folder, "played");
            Directory.CreateDirectory(movies);
            // The film is a shell script that touches a marker file, so the test can tell it was
            // opened; chmod makes it executable.
            File.WriteAllText(Path.Combine(movies, "film.sh"), "#!/bin/sh\ntouch '" + marker + "'\n");
            Process.Start("chmod", "+x " + Path.Combine(movies, "film.sh")).WaitForExit();
            Send("preferences", new { tv_shows_location = Path.Combine(folder, "shows"), movies_location = movies });
            long id = AddMovie("/film.sh");

            Send("play_movie", new { id });
            // Opening runs apart from the message, so the test waits up to 100 times 50 ms, five
            // seconds, for the marker.
            for (int i = 0; i < 100 && !File.Exists(marker); i++) Thread.Sleep(50);
            Assert.True(File.Exists(marker));
            // Playing also logs one watch_log row for that movie.
            Assert.Equal(id, Table("SELECT movie_id FROM watch_log").Single()["movie_id"]);
        }
    }
}
